/*
 * Drives a page that greets the family member by name and, on a tap, requests a questionnaire URL
 * for the selected NafCDC entry. The result either opens a NAFWebViewPage or hands off to
 * BusinessLogic.SkipNAF. The name is read from Settings once, in the constructor. The hosting page
 * is expected to call LoadDataOnPage before the tap; otherwise SelectedNafCDC is still the empty
 * NafCDC created at construction. The tap disables its own command, passes
 * GetRequestGenerateURLQuestionNAF as the request and OnRequestGenerateURLQuestionNAFSuccess as
 * the handler to AppPostAndGetApiRequestUtils.GetDataObj behind a loading message, and then
 * re-enables the command.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan.Common;
using SollaRia.Models.Zenvivan.Common.NAF;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views;
using SollaRia.Views.Popups;
using SollaRia.Views.NAFViews;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;

namespace SollaRia.ViewModels.NAF
{
    public class NAFInfoViewModel : BaseViewModel
    {
        public string Name
        {
            get => _name;
            set
            {
                SetProperty(ref _name, value);
            }
        }
        public ObservableCollection<NafCDC> NafCDCs
        {
            get => nafCDCs;
            set
            {
                SetProperty(ref nafCDCs, value);
            }
        }

        public NafCDC SelectedNafCDC
        {
            get => selectedCDC;
            set
            {
                SetProperty(ref selectedCDC, value);
            }
        }

        public bool ShowNAFDropdown
        {
            get => showNafDropDown;
            set
            {
                SetProperty(ref showNafDropDown, value);
            }
        }

        public ICommand OnTapNeedAssessmentCommand { get; }
        /// <summary>
        /// Stores the flag read by the command's can-execute delegate and raises ChangeCanExecute
        /// so bound controls query it again. The cast with ?. skips the call while the command is
        /// still null.
        /// </summary>
        private void CanInitiateOnTapNeedAssessment(bool value)
        {
            _canTapNeedAssessmentCommand = value;
            ((Command)OnTapNeedAssessmentCommand)?.ChangeCanExecute();
        }

        private string _name = string.Empty;
        private ObservableCollection<NafCDC> nafCDCs = new ObservableCollection<NafCDC>();
        /// <summary>
        /// Starts as an empty NafCDC rather than null, so SelectedNafCDC.Idcdc can still be read if
        /// LoadDataOnPage never picked an entry.
        /// </summary>
        private NafCDC selectedCDC = new NafCDC();

        private bool showNafDropDown = false;
        private bool _canTapNeedAssessmentCommand = true;

        private IApiService _apiService;

        public NAFInfoViewModel(
            INavigation navigation,
            IUserDialogs dialogs,
            IPopupNavigation popupNavigation,
            IApiService apiService) : base()
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            // The can-execute delegate reads _canTapNeedAssessmentCommand, which
            // OnTapNeedAssessment clears while its request is running, so a second tap is ignored.
            OnTapNeedAssessmentCommand = new Command(async () => await OnTapNeedAssessment(), () => _canTapNeedAssessmentCommand);
            GetData();
        }

        private void GetData()
        {
            Name = Settings.FamChFirstName;
        }

        private async Task OnTapNeedAssessment()
        {
            CanInitiateOnTapNeedAssessment(false);
            AppCenterUtils.TrackTriggerEvent(this);
            await AppPostAndGetApiRequestUtils.GetDataObj(
                PopupNavigation,
                true,
                Dialogs,
                AppResource.LOADING_MSG,
                GetRequestGenerateURLQuestionNAF,
                OnRequestGenerateURLQuestionNAFSuccess);

            CanInitiateOnTapNeedAssessment(true);
        }

        /// <summary>
        /// Takes the caller's list as the bound collection, even when it is null. The first entry
        /// is selected when there is one. With two or more entries the dropdown is shown;
        /// ShowNAFDropdown is only ever set to true here.
        /// </summary>
        public void LoadDataOnPage(ObservableCollection<NafCDC> listOfnafCDCs)
        {
            NafCDCs = listOfnafCDCs;
            if (listOfnafCDCs != null && listOfnafCDCs.Count > 0)
            {
                SelectedNafCDC = NafCDCs[0];
                if (NafCDCs.Count > 1)
                {
                    ShowNAFDropdown = true;
                }
            }
        }

        public async Task<ApiResponseBase<URLNAF>> GetRequestGenerateURLQuestionNAF()
        {
            return await _apiService.GenerateURLQuestionNAF(SelectedNafCDC.Idcdc);
        }

        /// <summary>
        /// Expects data.Result to be set. A null Url sends the flow to BusinessLogic.SkipNAF. Any
        /// other Url is pushed as a new NAFWebViewPage. The method returns 0 in both cases.
        /// </summary>
        public async Task<double> OnRequestGenerateURLQuestionNAFSuccess(ApiResponseBase<URLNAF> data)
        {
            string nafQuizinitialized = data.Result.Url;
            if (nafQuizinitialized == null)
            {
                await BusinessLogic.SharedInstance().SkipNAF(Navigation);
            }
            else
            {
                await Navigation?.PushAsync(new NAFWebViewPage(nafQuizinitialized), true);
            }
            return 0;
        }
    }
}
