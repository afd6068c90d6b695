/*
 * View model for a travellers list screen. GetData hands GetListTravellersAsync to
 * AppPostAndGetApiRequestUtils.GetData along with the loading message. GetListTravellersAsync then
 * replaces AllTravellers with the returned travellers, or shows an alert popup when the response
 * carries an error. Three commands handle going back, opening TravellerDetailsPage in "CREATE"
 * mode with a fresh TravelTraveller, and opening it in "UPDATE" mode with the tapped traveller.
 * Each command's handler clears its own flag before awaiting navigation and restores it
 * afterwards, so that command reports it cannot execute while its navigation is in progress.
 */
using Acr.UserDialogs;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan.ServiceTravel.Traveller;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views.Popups;
using SollaRia.Views.ServiceTravel;
using Rg.Plugins.Popup.Contracts;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels.ServiceTravel.Traveller
{
    public class TravellersViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the bound list; a load replaces it with a new collection through the setter rather
        /// than editing it in place.
        /// </summary>
        ObservableCollection<TravelTraveller> _travellersList = new ObservableCollection<TravelTraveller>();
        public ObservableCollection<TravelTraveller> AllTravellers
        {
            get => _travellersList;
            set => SetProperty(ref _travellersList, value);
        }

        public ICommand OnTapBackCommand { get; }
        bool _canTapBackCommand = true;
        /// <summary>
        /// Updates the flag read by the command's CanExecute, then calls ChangeCanExecute so bound
        /// controls query it again; the cast holds because the constructor assigns a Command.
        /// </summary>
        void CanInitiateOnTapBack(bool value)
        {
            _canTapBackCommand = value;
            ((Command)OnTapBackCommand).ChangeCanExecute();
        }

        public ICommand OnTapAddNewTravellerCommand { get; }
        bool _canTapAddNewTravellerCommand = true;
        void CanInitiateOnTapAddNewTraveller(bool value)
        {
            _canTapAddNewTravellerCommand = value;
            ((Command)OnTapAddNewTravellerCommand).ChangeCanExecute();
        }

        public ICommand OnTapTravellerCommand { get; }
        bool _canTapTravellerCommand = true;
        void CanInitiateOnTapTraveller(bool value)
        {
            _canTapTravellerCommand = value;
            ((Command)OnTapTravellerCommand).ChangeCanExecute();
        }

        IApiService _apiService;

        public TravellersViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            _apiService = apiService;

            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            // Each CanExecute only reads its flag, so a second tap is refused until the running
            // handler sets the flag back to true.
            OnTapBackCommand = new Command(async () => { await OnTapBack(); }, () => { return _canTapBackCommand; });
            OnTapAddNewTravellerCommand = new Command(() => { OnTapAddNewTraveller(); }, () => { return _canTapAddNewTravellerCommand; });
            // The generic command passes the tapped TravelTraveller as the command parameter to
            // OnTapTraveller.
            OnTapTravellerCommand = new Command<TravelTraveller>((TravelTraveller selectedTraveller) => { OnTapTraveller(selectedTraveller); }, (TravelTraveller selectedTraveller) => { return _canTapTravellerCommand; });
        }

        public void GetData()
        {
            AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, new GetRequest(GetListTravellersAsync));
        }

        async Task OnTapBack()
        {
            CanInitiateOnTapBack(false);
            await Navigation?.PopAsync(false);
            CanInitiateOnTapBack(true);
        }

        async void OnTapAddNewTraveller()
        {
            CanInitiateOnTapAddNewTraveller(false);

            AppCenterUtils.TrackEvent("TravellersViewModel.OnTapAddNewTraveller");
            await Navigation?.PushAsync(new TravellerDetailsPage("CREATE", new TravelTraveller()));

            CanInitiateOnTapAddNewTraveller(true);
        }

        async void OnTapTraveller(TravelTraveller selectedTraveller)
        {
            CanInitiateOnTapTraveller(false);

            
            // Both IDs are sent as strings; if selectedTraveller is null, both values are null.
            AppCenterUtils.TrackEvent("TravellersViewModel.OnTapTraveller", new Dictionary<string, string>
            {
                { "selectedTraveller?.FAMC_N_ID", selectedTraveller?.FAMC_N_ID.ToString() },
                { "selectedTraveller?.FAME_N_ID", selectedTraveller?.FAME_N_ID.ToString() }
            });
            await Navigation?.PushAsync(new TravellerDetailsPage("UPDATE", selectedTraveller));

            CanInitiateOnTapTraveller(true);
        }

        /// <summary>
        /// Returns 0 on every path; the value carries no result, and the outcome is shown through
        /// AllTravellers or a popup.
        /// </summary>
        async Task<double> GetListTravellersAsync()
        {
            var apiResponse = await _apiService.GetListTravellers();
            if (apiResponse != null)
            {
                string error_msg = AppPostAndGetApiRequestUtils.GetErrorMsg(apiResponse.ReferenceErrorCode);

                // An empty message from GetErrorMsg for the response's ReferenceErrorCode counts
                // as success; any other text is shown in the alert.
                if (error_msg == "")
                    AllTravellers = new ObservableCollection<TravelTraveller>(apiResponse.Result);
                else
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(error_msg, "CLOSE"));
            }
            else
                await SollaRia.Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();


            return 0;
        }
    }
}
