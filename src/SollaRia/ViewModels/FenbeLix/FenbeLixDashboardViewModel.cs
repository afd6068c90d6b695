/*
 * Drives the tracking dashboard. GetData loads the client's files, selects the first one and
 * stores its survey number in Settings. Changing the file selection then requests that file's
 * details, which come back through onReturnTrackingGetFileDetailsModel because this instance is
 * passed as the listener. It then loads the quality-survey details, whose first entry decides
 * which menu blocks PopulateCustomBlocks shows. Tapping a block runs BusinessLogic's
 * OnTapFenbelixMenu with the tap command disabled until it finishes, and the block list sits in a
 * static field shared by every instance.
 */
using Acr.UserDialogs;
using SollaRia.Exceptions;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.FenbeLix;
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views;
using SollaRia.Views.Popups;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Contracts;
using Syncfusion.SfRating.XForms;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels.FenbeLix
{
    public class FenbeLixDashboardViewModel : BaseViewModel, TrackingGetFileDetailsModel.GetTrackingGetFileDetailsModelListener

    {
        private IApiService _apiService;
        private ObservableCollection<TrackingGetFilesPerClientItem> _allFiles = new ObservableCollection<TrackingGetFilesPerClientItem>();
        private TrackingGetFilesPerClientItem _selectedFile = new TrackingGetFilesPerClientItem();
        private TrackingGetFileDetailsModel _trackingFileDetails = new TrackingGetFileDetailsModel();
        private QQModel _qualitySurvey = new QQModel();

        /// <summary>
        /// Set to true once the first file list has been received; nothing in this class sets it
        /// back.
        /// </summary>
        public bool isDataLoaded;

        public ObservableCollection<TrackingGetFilesPerClientItem> AllFiles
        {
            get { return _allFiles; }
            set { SetProperty(ref _allFiles, value); }
        }

        public TrackingGetFilesPerClientItem SelectedFile
        {
            get { return _selectedFile; }
            set { SetProperty(ref _selectedFile, value); }
        }
        
        /// <summary>
        /// Backed by the static _allCustomBlocks, so setting it on any instance changes what
        /// GetAllCustomBlocks and every other instance return.
        /// </summary>
        public ObservableCollection<Service> AllCustomBlocks
        {
            get { return _allCustomBlocks; }
            set { SetProperty(ref _allCustomBlocks, value); }
        }

        public TrackingGetFileDetailsModel TrackingFileDetails
        {
            get { return _trackingFileDetails; }
            set { SetProperty(ref _trackingFileDetails, value); }
        }

        public QQModel QualitySurvey
        {
            get { return _qualitySurvey; }
            set { SetProperty(ref _qualitySurvey, value); }
        }

        public ICommand OnTapCustomBlockCommand { get; }
        /// <summary>
        /// Can-execute flag for OnTapCustomBlockCommand. It is false while a tap is being handled,
        /// so further taps are not executed.
        /// </summary>
        bool _canTapCustomBlockCommand = true;

        public FenbeLixDashboardViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            try
            {
                // The login email is wrapped in brackets both for the App Center user id and
                // inside the event name.
                AppCenter.SetUserId("[" + Helpers.Settings.LoginEmail + "]");
                Analytics.TrackEvent("Settings.FamsNId [" + Helpers.Settings.LoginEmail + "]");
                _apiService = apiService;
                Navigation = navigation;
                Dialogs = dialogs;
                PopupNavigation = popupNavigation;

                OnTapCustomBlockCommand = new Command<Service>(
                async (Service selectedCustomBlock) => { await OnTapCustomBlock(selectedCustomBlock); },
                (Service selectedCustomBlock) => { return _canTapCustomBlockCommand; });

            }
            catch (Exception ex)
            {
                Utils.Utils.HandleError(ex);
            }
        }

        /// <summary>
        /// Disables the command, awaits the menu navigation, then re-enables it.
        /// CanInitiateOnTapCustomBlock raises ChangeCanExecute so bound views refresh their enabled
        /// state.
        /// </summary>
        private async Task OnTapCustomBlock(Service selectedCustomBlock)
        {
            CanInitiateOnTapCustomBlock(false);
            await BusinessLogic.SharedInstance().OnTapFenbelixMenu(Navigation, selectedCustomBlock);
            CanInitiateOnTapCustomBlock(true);
        }

        private void CanInitiateOnTapCustomBlock(bool value)
        {
            _canTapCustomBlockCommand = value;
            ((Command)OnTapCustomBlockCommand).ChangeCanExecute();
        }

        /// <summary>
        /// Static, so there is one list for all instances of this view model, readable without an
        /// instance through GetAllCustomBlocks.
        /// </summary>
        static ObservableCollection<Service> _allCustomBlocks = new ObservableCollection<Service>();

        /// <summary>
        /// The infos and move blocks are always present. A departure survey block is appended only
        /// when EmailSentOS is non-null, and a destination survey block only when EmailSentDS is,
        /// giving two to four blocks. Example: with only EmailSentDS set the list is infos, move,
        /// destination survey.
        /// </summary>
        private void PopulateCustomBlocks()
        {
            List<Service> allCustomBlocks = new List<Service>()
            {
                new Service() { TPAB_CH_LIBELLE = AppResource.FENBELIX_DASHBOARD_INFOS,  PAB_CH_IMAGE_SVG = "assignees.svg" },
                new Service() { TPAB_CH_LIBELLE = AppResource.FENBELIX_DASHBOARD_MOVE, PAB_CH_IMAGE_SVG = "mobile_tracking.svg" }
            };

            if (QualitySurvey.EmailSentOS != null)
            {
                allCustomBlocks.Add(new Service() { TPAB_CH_LIBELLE = AppResource.FENBELIX_DASHBOARD_QUALITY_SURVEY_DEPARTURE, PAB_CH_IMAGE_SVG = "mobile_survey_quality_tracking.svg" });
            }

            if (QualitySurvey.EmailSentDS != null)
            {
                allCustomBlocks.Add(new Service() { TPAB_CH_LIBELLE = AppResource.FENBELIX_DASHBOARD_QUALITY_SURVEY_DESTINATION, PAB_CH_IMAGE_SVG = "mobile_survey_quality_tracking.svg" });
            }

            // Replaces the shared static collection with a new one rather than editing the
            // existing one.
            AllCustomBlocks = new ObservableCollection<Service>(allCustomBlocks);
        }

        public static ObservableCollection<Service> GetAllCustomBlocks()
        {
            return _allCustomBlocks;
        }

        /// <summary>
        /// This is async void, so callers cannot await it, and the file list arrives after GetData
        /// returns, through OnRequestGetGetFilesPerClientSuccess.
        /// </summary>
        public async void GetData()
        {
            AppCenterUtils.TrackTriggerEvent(this);

            await AppPostAndGetApiRequestUtils.GetDataList(
           PopupNavigation,
           true,
           Dialogs,
           AppResource.LOADING_MSG,
           GetRequestGetGetFilesPerClient,
           OnRequestGetGetFilesPerClientSuccess,
           true
           );
        }

        public async Task<ApiResponseBase<List<TrackingGetFilesPerClientItem>>> GetRequestGetGetFilesPerClient()
        {
            return await _apiService.FenbeLixGetFilesPerClient();
        }

        /// <summary>
        /// Returns the file count as the result. Example: three files gives 3 with the first file
        /// selected. With zero files, SelectedFile and the stored survey number keep their previous
        /// values.
        /// </summary>
        public async Task<double> OnRequestGetGetFilesPerClientSuccess(ApiResponseBase<List<TrackingGetFilesPerClientItem>> data)
        {
            int trackingFilesCount = data.Result.Count;
            AllFiles = new ObservableCollection<TrackingGetFilesPerClientItem>(data.Result);
            if (trackingFilesCount > 0)
            {
                SelectedFile = AllFiles.FirstOrDefault();
                Settings.SeletedFenbeLixSurveyNo = SelectedFile.survey_number;
            }

            isDataLoaded = true;

            return trackingFilesCount;
        }

        public async Task<List<QQModel>> GetRequestGetAllQQGetDetails()
        {
            return await _apiService.FenbeLixQQGetDetails(null);
        }

        /// <summary>
        /// A fresh QQModel is used when the list is empty or its first entry is null, so
        /// PopulateCustomBlocks can always read EmailSentOS and EmailSentDS. Only the first survey
        /// in the list is considered.
        /// </summary>
        public async Task<double> OnRequestGetAllQQGetDetailsSuccess(List<QQModel> data)
        {
            QualitySurvey = new QQModel();
            if (data.Count != 0)
            {
                QualitySurvey = data.FirstOrDefault();
                if (QualitySurvey == null) {
                    QualitySurvey = new QQModel();
                }
            }

            PopulateCustomBlocks();
            return 1;
        }

        /// <summary>
        /// Does nothing when SelectedFile is null. The survey number is written to Settings before
        /// either request, and the details request is awaited before the survey request starts, so
        /// the blocks are rebuilt last.
        /// </summary>
        public async void OnFileSelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (SelectedFile != null)
            {
                Settings.SeletedFenbeLixSurveyNo = SelectedFile.survey_number;
                await BusinessLogic.SharedInstance().GetFenbelixGetDetailsBySurveyNo(PopupNavigation, Dialogs, this);

                await AppPostAndGetApiRequestUtils.GetDataList(
                    PopupNavigation,
                    true,
                    Dialogs,
                    AppResource.LOADING_MSG,
                    GetRequestGetAllQQGetDetails,
                    OnRequestGetAllQQGetDetailsSuccess,
                    false
                    );
            }
        }

        /// <summary>
        /// Listener callback that receives the file details requested with this instance as the
        /// listener.
        /// </summary>
        public void onReturnTrackingGetFileDetailsModel(TrackingGetFileDetailsModel data)
        {
            TrackingFileDetails = data;
        }
    }
}
