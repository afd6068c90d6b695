/*
 * Drives a schedule screen with a row of service tabs and a list of visits filtered by the
 * selected service. SelectedDprNId is the shared state: it decides which tab is drawn highlighted
 * and which visits the API returns, and 0 stands for the synthetic "all services" tab. GetData
 * resets that id, then builds the "all" tab, loads the services and loads the visits, in that
 * order. Tapping a tab stores its id, reloads the visits, then restyles and scrolls the tabs on
 * the main thread. Each command turns itself off while its work runs, so repeated taps are
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Services;
using SollaRia.Utils;
using Rg.Plugins.Popup.Contracts;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Forms;

namespace SollaRia.ViewModels
{
    /// <summary>
    /// Implements its own nested IHasSfListViewModel, so a page can set View and let this view
    /// model scroll the tab list.
    /// </summary>
    public class ScheduleViewModel : BaseViewModel, ScheduleViewModel.IHasSfListViewModel
    {
        private IApiService _apiService;

        /// <summary>
        /// The value 0 matches the DPR_N_ID of AllServiceTab, and GetListSchedule sends this id to
        /// the API.
        /// </summary>
        public long SelectedDprNId { get => _selectedDprNId; set => SetProperty(ref _selectedDprNId, value); }
        private long _selectedDprNId;

        //For ListView All Service Filter
        public ObservableCollection<Service> AllServices
        {
            get => _allServices;
            set => SetProperty(ref _allServices, value);
        }

        /// <summary>
        /// A tab that is not from the API; GetCommonListServices inserts it at index 0 of
        /// AllServices.
        /// </summary>
        public Service AllServiceTab { get => allServiceTab; set => SetProperty(ref allServiceTab, value); }

        //Visit List
        public ObservableCollection<Models.Zenvivan.Visit> AllVisit
        {
            get => _allVisit;
            set => SetProperty(ref _allVisit, value);
        }

        //User Interactions
        public ICommand OnTapServiceCommand { get; }
        /// <summary>
        /// Storing the flag and then calling ChangeCanExecute makes bound controls query CanExecute
        /// again; the three other CanInitiate methods follow the same pattern.
        /// </summary>
        private void CanInitiateOnTapService(bool value)
        {
            _canTapServiceCommand = value;
            ((Command)OnTapServiceCommand).ChangeCanExecute();
        }

        public ICommand OnTapFilterCommand { get; }
        private void CanInitiateOnTapFilter(bool value)
        {
            _canTapFilterCommand = value;
            ((Command)OnTapFilterCommand).ChangeCanExecute();
        }

        public ICommand OnTapYourJourneyGotItCommand { get; }
        private void CanInitiateOnTapYourJourneyGotIt(bool value)
        {
            _canTapYourJourneyGotItCommand = value;
            ((Command)OnTapYourJourneyGotItCommand).ChangeCanExecute();
        }

        public ICommand OnTapYourPlanningGotItCommand { get; }
        private void CanInitiateOnTapYourPlanningGotIt(bool value)
        {
            _canTapYourPlanningGotItCommand = value;
            ((Command)OnTapYourPlanningGotItCommand).ChangeCanExecute();
        }

        private ObservableCollection<Service> _allServices = new ObservableCollection<Service>();
        private Service allServiceTab = new Service();
        private ObservableCollection<Models.Zenvivan.Visit> _allVisit = new ObservableCollection<Models.Zenvivan.Visit>();

        /// <summary>
        /// All flags start true, so every command can run before its first use.
        /// </summary>
        private bool _canTapServiceCommand = true;
        private bool _canTapFilterCommand = true;
        private bool _canTapYourJourneyGotItCommand = true;
        private bool _canTapYourPlanningGotItCommand = true;

        public ScheduleViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            this._apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            // The command parameter is the tapped Service, and CanExecute only reads the flag, not
            // the parameter.
            OnTapServiceCommand = new Command<Service>(async (selectedService) =>
            {
                await OnTapService(selectedService);

            }, (selectedService) => _canTapServiceCommand);

            OnTapFilterCommand = new Command(async () =>
            {
                await OnTapFilter();

            }, () => _canTapFilterCommand);
        }

        // tap on change service
        private async Task OnTapService(Service selectedService)
        {
            // Turned off for the whole reload and turned back on at the end, so a second tap
            // cannot start a parallel load.
            CanInitiateOnTapService(false);

            AppCenterUtils.TrackEvent(nameof(ScheduleViewModel) + "." + nameof(OnTapService), new Dictionary<string, string>
             {{ "selectedService?.DPR_N_ID" , selectedService?.DPR_N_ID.ToString() },
              { "selectedService?.TPAB_CH_LIBELLE", selectedService?.TPAB_CH_LIBELLE.ToString()},
             });

            // Set before the reload because GetListSchedule reads SelectedDprNId to choose which
            // visits to fetch.
            SelectedDprNId = selectedService.DPR_N_ID;
            await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetListSchedule);
            await changeCurrentService(selectedService);

            CanInitiateOnTapService(true);
        }

        private async Task changeCurrentService(Service selectedService)
        {
            // Runs on the UI thread because it changes bound items and replaces the bound
            // collection.
            Device.BeginInvokeOnMainThread(() =>
            {
                //deselect previous item
                AllServices.Where(s => s.DPR_N_ID != selectedService.DPR_N_ID).Select(s =>
                {
                    s.TextColor = "#1A1A1A";
                    s.BackgroundColor = "#FFFFFF";

                    return s;
                }).ToList();

                //select new service
                AllServices.Where(s => s.DPR_N_ID == selectedService.DPR_N_ID).Select(s =>
                {
                    s.TextColor = "#FFFFFF";
                    s.BackgroundColor = "#1A1A1A";

                    return s;
                }).ToList();

                // Assigning a new collection with the same items goes through SetProperty, which
                // notifies the bound list so it redraws with the new colours.
                AllServices = new ObservableCollection<Service>(AllServices);

                var indexService = AllServices.IndexOf(selectedService);

                ScrollToItem(selectedService);
            });
        }

        private async Task OnTapFilter()
        {
            CanInitiateOnTapFilter(false);
            // The filter command stays disabled until the calendar popup push completes.
            await PopupNavigationUtils.PushPopupPage(new Views.Popups.CalendarPopup(), false);
            CanInitiateOnTapFilter(true);
        }

        //Get schedule list data
        public void GetData()
        {

            
            AppCenterUtils.TrackTriggerEvent(this, null, null);
            // Resetting to 0 selects the "all" tab and asks the API for visits without a service
            // filter.
            SelectedDprNId = 0;


            // Not awaited, so GetData returns before the loading finishes.
            AppPostAndGetApiRequestUtils.GetData(UserDialogs.Instance, AppResource.LOADING_MSG, GetDataAsync);
        }

        private async Task<double> GetDataAsync()
        {
            // The "all" tab has to exist before GetCommonListServices inserts it, and the visits
            // load last.
            await this.BuildAllServiceTab();
            var resultGetCommonListServices = await this.GetCommonListServices();
            AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string> { { "await GetCommonListServices()", resultGetCommonListServices.ToString() } });

            var resultGetListSchedule = await this.GetListSchedule();
            AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string> { { "await GetListSchedule()", resultGetListSchedule.ToString() } });

            // Both loaders return 0 on every path, so the sum is 0.
            return resultGetCommonListServices + resultGetListSchedule;
        }

        public async Task<double> GetCommonListServices()
        {
            try
            {
                var DashboardAllServices = await Helpers.BusinessLogic.SharedInstance().GetCommonListServices(true);

                // If the helper returns null, the ObservableCollection constructor throws and the
                // catch below handles the error, so AllServices keeps its old list.
                AllServices = new ObservableCollection<Service>(DashboardAllServices);

                if (AllServices != null)
                {
                    if (AllServices.Count > 0)
                    {
                        foreach (var s in AllServices)
                        {
                            //Set image URL from Resources folder
                            s.ImageIcon = "resource://SollaRia.Resources." + s.PAB_CH_IMAGE_SVG;
                            // Only the tab whose id equals SelectedDprNId gets the dark
                            // background; for example, after GetData every API tab is white.
                            s.TextColor = s.DPR_N_ID == SelectedDprNId ? "#FFFFFF" : "#1A1A1A";
                            s.BackgroundColor = s.DPR_N_ID == SelectedDprNId ? "#1A1A1A" : "#FFFFFF";

                        }

                        AllServices = new ObservableCollection<Service>(AllServices);
                    }

                    //always add this
                    AllServices.Insert(0, AllServiceTab);
                }
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }

            return 0;
        }
        public async Task<double> BuildAllServiceTab()
        {
            try
            {
                AllServiceTab = new Service()
                {
                    WidthSize = 100,
                    DPR_N_ID = 0,
                    TPAB_CH_LIBELLE = AppResource.COMMON_SERVICE_ALL,
                    CachedImageSrc = "schedule",
                    BackgroundColor = "#1A1A1A",
                    TextColor = "#FFFFFF",
                    Avancement = 100,
                    PAB_CH_PROGRESS_BAR = false
                };

                // Recomputed against SelectedDprNId, so the "all" tab is highlighted only while
                // the selected id is 0.
                AllServiceTab.BackgroundColor = AllServiceTab.DPR_N_ID == SelectedDprNId ? "#1A1A1A" : "#FFFFFF";
                AllServiceTab.TextColor = AllServiceTab.DPR_N_ID == SelectedDprNId ? "#FFFFFF" : "#1A1A1A";
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }

            return 0;
        }

        //Get Visit List
        public async Task<double> GetListSchedule()
        {
            var result = await _apiService.GetListSchedule(SelectedDprNId);

            // A null response is passed to the shared handler and leaves AllVisit unchanged.
            if (result == null) { await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL(); return 0; }

            string ERROR_MSG = AppPostAndGetApiRequestUtils.GetErrorMsg(result.ReferenceErrorCode);

            // An empty error message from the error-code lookup means the call succeeded.
            if (ERROR_MSG == "")
            {
                AllVisit = new ObservableCollection<Models.Zenvivan.Visit>(result.Result);

                SetDateVisible();

                // Show No data 
                HasNoMsg = result?.Result.Count == 0;
            }
            else
            {
                // On an error code the alert popup is shown and the previous visit list stays on
                // screen.
                await PopupNavigationUtils.PushPopupPage(new Views.Popups.AlertPopup(ERROR_MSG, "CLOSE", this, ""), false);
                return 0;
            }

            return 0;
        }

        //Set if date in header should be visible
        private void SetDateVisible()
        {
            // Shows the date header only on the first visit of each run of equal dates. For
            // example, dates Mon, Mon, Tue give true, false, true. Two visits with null dates
            // compare equal, so the second one is hidden.
            foreach (var item in AllVisit)
            {
                int index = AllVisit.IndexOf(item) - 1;
                if (index >= 0)
                {
                    var itemPrevious = AllVisit[index];
                    if (itemPrevious.dt_debut_dtoffset?.Date == item.dt_debut_dtoffset?.Date)
                        item.IsDateVisible = false;
                    else
                        item.IsDateVisible = true;
                }
                else
                {
                    item.IsDateVisible = true;
                }
            }
        }

        /// <summary>
        /// Lets a page expose its SfListView without this view model depending on the page type.
        /// </summary>
        public interface IHasSfListView
        {
            Syncfusion.ListView.XForms.SfListView SfListview { get; }
        }

        public interface IHasSfListViewModel
        {
            IHasSfListView View { get; set; }
        }

        public IHasSfListView View { get; set; }
        private void ScrollToItem(Service selService)
        {
            // Scrolling is skipped while no page has set View or while its list is null.
            if (View != null && View.SfListview != null)
            {
                //to be able to get the scrollview from SfListView
                var scrollview = SfListViewHelper.GetScrollView(View.SfListview);

                // Brings the chosen tab to the start of the list without animation.
                View.SfListview?.ScrollTo(selService, Syncfusion.ListView.XForms.ScrollToPosition.Start, false);
            }
        }
    }
}
