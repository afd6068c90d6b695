/*
 * Shows the user's earlier travel requests and the popup used to filter them. The constructor
 * wires the commands and starts GetData without awaiting it. GetData hands a request delegate and
 * a success callback to AppPostAndGetApiRequestUtils, and the callback fills AllPrevDemands and
 * sets per-trip display flags. Each tap handler turns its own command off while its navigation or
 * popup call runs and turns it back on afterwards. Both the close and apply handlers pop the popup
 * through PopupNavigationUtils.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using SollaRia.Models.Zenvivan.ServiceTravel;
using SollaRia.Models;
using SollaRia.Services;
using SollaRia.Views;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using SollaRia.Utils;
using SollaRia.Views.Popups;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Contracts;
using SollaRia.i18n;
namespace SollaRia.ViewModels.ServiceTravel
{
    public class PreviousDemandsViewModel : BaseViewModel
    {
        #region Services
        IApiService _apiService;
        #endregion
        #region Properties

        /// <summary>
        /// Starts as an empty collection, so the bound list has a value before the first load
        /// finishes; it is replaced rather than changed in place when data arrives.
        /// </summary>
        private ObservableCollection<Travel> _allPrevDemands = new ObservableCollection<Travel>();
        public ObservableCollection<Travel> AllPrevDemands
        {
            get => _allPrevDemands;
            set => SetProperty(ref _allPrevDemands, value);
        }


        private ObservableCollection<FlyoutPageItem> _allTripReasons = new ObservableCollection<FlyoutPageItem>();
        public ObservableCollection<FlyoutPageItem> AllTripReasons
        {
            get => _allTripReasons;
            set => SetProperty(ref _allTripReasons, value);
        }
                
        #endregion

        #region Commands
        public ICommand OnTapBackCommand { get; }
        bool _canTapBackCommand = true;
        /// <summary>
        /// Stores the flag that the command's can-execute delegate reads, then calls
        /// ChangeCanExecute so bound controls pick up the new state at once.
        /// </summary>
        private void CanInitiateOnTapBack(bool value)
        {
            _canTapBackCommand = value;
            ((Command)OnTapBackCommand).ChangeCanExecute();
        }

        public ICommand OnTapFilterCommand { get; }
        bool _canTapFilterCommand = true;
        private void CanInitiateOnTapFilter(bool value)
        {
            _canTapFilterCommand = value;
            ((Command)OnTapFilterCommand).ChangeCanExecute();
        }

        public ICommand OnTapMoreInfoCommand { get; }
        bool _canTapMoreInfoCommand = true;
        private void CanInitiateOnTapMoreInfo(bool value)
        {
            _canTapMoreInfoCommand = value;
            ((Command)OnTapMoreInfoCommand).ChangeCanExecute();
        }

        public ICommand OnTapCloseCommand { get; }
        bool _canTapCloseCommand = true;
        private void CanInitiateOnClose(bool value)
        {
            _canTapCloseCommand = value;
            ((Command)OnTapCloseCommand).ChangeCanExecute();
        }

        public ICommand OnTapApplyCommand { get; }
        bool _canTapApplyCommand = true;

        private void CanInitiateOnApply(bool value)
        {
            _canTapApplyCommand = value;
            ((Command)OnTapApplyCommand).ChangeCanExecute();
        }



        #endregion
        public PreviousDemandsViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            // Each command's can-execute delegate reads its own flag field, so disabling one
            // command leaves the others tappable.
            OnTapBackCommand = new Command(async () => await OnTapBack(), () => _canTapBackCommand);
            OnTapFilterCommand = new Command(async () => await OnTapFilter(), () => _canTapFilterCommand);
            // The parameter is typed Travel, so the binding must pass the tapped list item as
            // CommandParameter.
            OnTapMoreInfoCommand = new Command<Travel>(async (Travel selectedDemand) => await OnTapMoreInfo(selectedDemand),
                (Travel selectedDemand) => _canTapMoreInfoCommand);
            OnTapCloseCommand = new Command(async () => await OnTapClose(), () => _canTapCloseCommand);
            OnTapApplyCommand = new Command(async () => await OnTapApply(), () => _canTapApplyCommand);
            // Runs as fire-and-forget, so the constructor returns before the list is loaded and
            // the page shows the empty collection until the callback replaces it.
            GetData();
          
        }
        #region Helpers

        async Task OnTapBack()
        {
            // Disabling first keeps a second tap from starting another pop while the first is
            // still running.
            CanInitiateOnTapBack(false);

            await Navigation?.PopAsync(false);

            CanInitiateOnTapBack(true);
        }
        async Task OnTapFilter()
        {
            CanInitiateOnTapFilter(false);

            // The popup receives this view model, so it can bind to AllTripReasons and to the
            // close and apply commands on the same instance.
            await PopupNavigationUtils.PushPopupPage(
                    new Views.Popups.PreviousDemandsFilterPopup(this),
                     false);

            CanInitiateOnTapFilter(true);
        }
        async Task OnTapMoreInfo(Travel selectedDemand)
        {
            CanInitiateOnTapMoreInfo(false);
            // The value is null when the tapped item is null, because of the null-conditional
            // access.
            AppCenterUtils.TrackEvent(
                $"{nameof(PreviousDemandsViewModel)}.{nameof(OnTapMoreInfo)}",
                new Dictionary<string, string>
                {
                    { "selectedDemand?.TRA_N_ID", selectedDemand?.TRA_N_ID.ToString() }
                });

            // The page-name string is passed to NewTripPage with the existing trip;
            // TravelViewModel opens the same page with a new Travel and a different name.
            await Navigation?.PushAsync(new NewTripPage(selectedDemand, "PAGE_PREVIOUS_DEMANDS"), false);

            CanInitiateOnTapMoreInfo(true);
        }


        async Task OnTapClose()
        {
            CanInitiateOnClose(false);

            await PopupNavigationUtils.PopWhenContainsPg(false);

            CanInitiateOnClose(true);
        }

        private async void GetData()
        {
            // Resets the list before the request, so a reload does not show stale trips while it
            // waits.
            AllPrevDemands = new ObservableCollection<Travel>();

            await GetListTravels();

            // The reasons list is filled only after the travel request has been awaited.
            AllTripReasons = new ObservableCollection<FlyoutPageItem>();
            AllTripReasons.Add(new FlyoutPageItem { Title = "Reason 1" });
            AllTripReasons.Add(new FlyoutPageItem { Title = "Reason 2" });
            AllTripReasons.Add(new FlyoutPageItem { Title = "Reason 3" });
            AllTripReasons.Add(new FlyoutPageItem { Title = "Reason 4" });
            AllTripReasons.Add(new FlyoutPageItem { Title = "Reason 5" });
            AllTripReasons.Add(new FlyoutPageItem { Title = "Reason 6" });
        }

        async Task OnTapApply()
        {
            CanInitiateOnApply(false);

            await PopupNavigationUtils.PopWhenContainsPg(false);

            CanInitiateOnApply(true);
        }


        private async Task<double> GetListTravels()
        {
            // The loading message and the dialog and popup services go to the helper together with
            // the two delegates below, which split fetching from handling the result.
            AppCenterUtils.TrackTriggerEvent(this);

            await AppPostAndGetApiRequestUtils.GetDataList(PopupNavigation, true, Dialogs, i18n.AppResource.LOADING_MSG, GetRequestGetListTravels, OnRequestGetListTravelsSuccess);
            
            return 0;
        }

        /// <summary>
        /// Public so the helper can call it as the fetch delegate; it only forwards to the API
        /// service.
        /// </summary>
        public async Task<ApiResponseBase<List<Travel>>> GetRequestGetListTravels()
        {
            return await _apiService.GetListTravels();
        }

        /// <summary>
        /// Receives the API response once the helper has accepted it. An empty result sets HasNoMsg
        /// and leaves AllPrevDemands as the empty collection. For example, 3 trips give HasNoMsg
        /// false and a new collection of those 3 objects, each annotated in the loop. The count is
        /// returned as a double.
        /// </summary>
        public async Task<double> OnRequestGetListTravelsSuccess(ApiResponseBase<List<Travel>> data)
        {
            int count = data.Result.Count;
            HasNoMsg = count == 0;

            if (count > 0)
            {
                AllPrevDemands = new ObservableCollection<Travel>(data.Result);

                foreach (Travel PrevDemand in AllPrevDemands)
                {
                    SetModeTransportTrans(PrevDemand);
                    // The default date-picker date marks a trip without a return date, so the card
                    // shows the N/A label instead of that placeholder date.
                    if (Constants.DEFAULT_DATE_PICKER_DATE.Equals(PrevDemand.TRA_DT_RETOUR))
                    {
                        PrevDemand.Is_NA_Visible = true;
                        PrevDemand.Is_TRA_DT_RETOUR_Visible = false;
                    }
                }
            }
            return count;
        }


        private async Task<double> GetListTravelsAsync()
        {
            ApiResponseBase<List<Travel>> data = await _apiService.GetListTravels();


            if (data?.Result.Count > 0)
            {
                AllPrevDemands = new ObservableCollection<Travel>(data.Result);

                foreach (Travel PrevDemand in AllPrevDemands)
                {
                    SetModeTransportTrans(PrevDemand);
                    if (Constants.DEFAULT_DATE_PICKER_DATE.Equals(PrevDemand.TRA_DT_RETOUR))
                    {
                        PrevDemand.Is_NA_Visible = true;
                        PrevDemand.Is_TRA_DT_RETOUR_Visible = false;
                    }
                }
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Matches the raw transport code against the enum member names with case-sensitive string
        /// equality. For example, "avion" gets the airplane text and "train" gets the train text.
        /// Any other code, or null, leaves ModeTransportTranslation unchanged.
        /// </summary>
        private void SetModeTransportTrans(Travel PrevDemand)
        {
            if (Enum.TransportMode.avion.ToString().Equals(PrevDemand.TRA_CH_MODE_TRANSPORT))
            {
                PrevDemand.ModeTransportTranslation = i18n.AppResource.TRANSPORT_MODE_AIRPLANE;
            }
            if (Enum.TransportMode.train.ToString().Equals(PrevDemand.TRA_CH_MODE_TRANSPORT))
            {
                PrevDemand.ModeTransportTranslation = i18n.AppResource.TRANSPORT_MODE_TRAIN;
            }
        }
        #endregion


    }
}
