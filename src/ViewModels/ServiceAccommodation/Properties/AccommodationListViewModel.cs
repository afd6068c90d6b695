/*
 * Drives an accommodation list screen with three tabs (scheduled accommodations, a preselection
 * list and a checklist of documents) and a strip of service filters above them. The constructor
 * wires each tap command to a handler and starts GetData, which builds the synthetic "all" service
 * entry and then loads services, properties and checklist documents in that order. SelectedDprNId
 * is the shared filter: every list request sends it to the API, and 0 stands for the "all" entry.
 * Switching tabs reloads the service strip and resets the filter to 0. Tapping a service sets the
 * filter and reloads only the list of the current tab, which is identified by its localized title.
 * The owning page must set SfTabViewAccommodation, View and CurrentPage before the handlers that
 * read them run.
 */
using Acr.UserDialogs;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Common;
using SollaRia.Models.Zenvivan.ServiceAccommodation.Properties;
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views.ServiceAccommodation.Properties;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using SollaRia.Helpers;
using static SollaRia.Models.Common.Document;

namespace SollaRia.ViewModels.ServiceAccommodation.Properties
{
    /// <summary>
    /// Implements GetDocumentListListener so that BusinessLogic.GetCheckList can hand its result
    /// back through onReturnCheckList.
    /// </summary>
    public class AccommodationListViewModel : BaseViewModel, GetDocumentListListener
    {
        /// <summary>
        /// Holds the file returned by the picker between OnSuccessPickFile and the upload in
        /// OnSuccessPickChecklistFileAsync.
        /// </summary>
        public object FileToUpload;
        private bool _numIsSelectedAccommodationVisible;
        private int _numSelectedAccommodation;
        private int _accommodationListCount;
        /// <summary>
        /// Id of the selected service filter; 0 matches the DPR_N_ID of the "all" entry built in
        /// BuildAllServiceTab.
        /// </summary>
        private long _selectedDprNId;
        private bool _isCheckListVisible;
        private IApiService _apiService;
        /// <summary>
        /// Assigned from outside and handed to the checklist upload call in
        /// OnSuccessPickChecklistFileAsync.
        /// </summary>
        public Page CurrentPage;
        private ObservableCollection<Accommodation> _allAccommodations = new ObservableCollection<Accommodation>();
        private ObservableCollection<FlyoutPageItem> _selectedAccommodations = new ObservableCollection<FlyoutPageItem>();
        private ObservableCollection<Service> _allServices = new ObservableCollection<Service>();
        /// <summary>
        /// Synthetic "all services" entry placed at index 0 of AllServices; BuildAllServiceTab
        /// replaces this default instance.
        /// </summary>
        private Service allServiceTab = new Service();
        private ObservableCollection<Accommodation> _allAccommodationPreselected = new ObservableCollection<Accommodation>();
        private ObservableCollection<Accommodation> _allScheduled = new ObservableCollection<Accommodation>();
        private ObservableCollection<Document> _docsList = new ObservableCollection<Document>();
        /// <summary>
        /// Each _canTap flag backs the CanExecute of one command. Its handler sets the flag false
        /// while it runs and true afterwards, so a second tap is ignored until the first one ends.
        /// </summary>
        private bool _canTapMoreInfoCommand = true;
        private bool _canTapCloseNumSelectedAccommodationCommand = true;
        private bool _canTapValidateCommand = true;
        private bool _canTapGetDirectionsCommand = true;
        private bool _canTapServiceCommand = true;
        private bool _canTapChecklistInfoCommand = true;
        private bool _canTapViewDocCommand = true;
        private bool _canTapChecklistCommentsCommand = true;
        private bool _canTapOnTapAttachPhotoCommand = true;
        public ObservableCollection<Accommodation> AllAccommodations
        {
            get
            {
                return _allAccommodations;
            }
            set
            {
                SetProperty(ref _allAccommodations, value);
            }
        }

        public bool NumIsSelectedAccommodationVisible
        {
            get
            {
                return _numIsSelectedAccommodationVisible;
            }
            set
            {
                SetProperty(ref _numIsSelectedAccommodationVisible, value);
            }
        }

        public int NumSelectedAccommodation
        {
            get
            {
                return _numSelectedAccommodation;
            }
            set
            {
                SetProperty(ref _numSelectedAccommodation, value);
            }
        }

        public int AccommodationListCount
        {
            get
            {
                return _accommodationListCount;
            }
            set
            {
                SetProperty(ref _accommodationListCount, value);
            }
        }

        public ObservableCollection<FlyoutPageItem> SelectedAccommodations
        {
            get
            {
                return _selectedAccommodations;
            }
            set
            {
                SetProperty(ref _selectedAccommodations, value);
            }
        }

        public ObservableCollection<Service> AllServices
        {
            get
            {
                return _allServices;
            }
            set
            {
                SetProperty(ref _allServices, value);
            }
        }

        public Service AllServiceTab
        {
            get
            {
                return allServiceTab;
            }
            set
            {
                SetProperty(ref allServiceTab, value);
            }
        }

        /// <summary>
        /// Tab control assigned by the page. It is read to find the current tab title and written
        /// to switch tabs, so it must be set before any tab or validate action.
        /// </summary>
        public SfTabView SfTabViewAccommodation;

        public ObservableCollection<Accommodation> AllAccommodationPreselected
        {
            get
            {
                return _allAccommodationPreselected;
            }
            set
            {
                SetProperty(ref _allAccommodationPreselected, value);
            }
        }

        public ObservableCollection<Accommodation> AllScheduled
        {
            get
            {
                return _allScheduled;
            }
            set
            {
                SetProperty(ref _allScheduled, value);
            }
        }

        public long SelectedDprNId
        {
            get
            {
                return _selectedDprNId;
            }
            set
            {
                SetProperty(ref _selectedDprNId, value);
            }
        }

        /// <summary>
        /// Checklist document chosen by the last attach tap; it is uploaded together with
        /// FileToUpload.
        /// </summary>
        public Document DocToUpload = new Document();

        public ObservableCollection<Document> AllDocs
        {
            get
            {
                return _docsList;
            }
            set
            {
                SetProperty(ref _docsList, value);
            }
        }
        /// <summary>
        /// Updated only while SelectedDprNId is 0, so choosing a specific service that has no
        /// documents leaves the checklist visibility as it was.
        /// </summary>
        public bool IsCheckListVisible
        {
            get
            {
                return _isCheckListVisible;
            }
            set
            {
                SetProperty(ref _isCheckListVisible, value);
            }
        }

        public ICommand OnTapMoreInfoCommand { get; }

        /// <summary>
        /// Stores the flag and calls ChangeCanExecute so bound controls query CanExecute again and
        /// enable or disable themselves.
        /// </summary>
        private void CanInitiateOnTapMoreInfo(bool value)
        {
            _canTapMoreInfoCommand = value;
            ((Command)OnTapMoreInfoCommand).ChangeCanExecute();
        }

        public ICommand OnTapCloseNumSelectedAccommodationCommand { get; }

        private void CanInitiateOnTapCloseNumSelectedAccommodation(bool value)
        {
            _canTapCloseNumSelectedAccommodationCommand = value;
            ((Command)OnTapCloseNumSelectedAccommodationCommand).ChangeCanExecute();
        }

        public ICommand OnTapValidateCommand { get; }

        private void CanInitiateOnTapValidate(bool value)
        {
            _canTapValidateCommand = value;
            ((Command)OnTapValidateCommand).ChangeCanExecute();
        }

        public ICommand OnTapGetDirectionsCommand { get; }

        private void CanInitiateOnTapGetDirections(bool value)
        {
            _canTapGetDirectionsCommand = value;
            ((Command)OnTapGetDirectionsCommand).ChangeCanExecute();
        }

        public ICommand OnTapServiceCommand { get; }

        private void CanInitiateOnTapService(bool value)
        {
            _canTapServiceCommand = value;
            ((Command)OnTapServiceCommand).ChangeCanExecute();
        }

        public ICommand OnTapChecklistInfoCommand { get; }

        private void CanInitiateOnTapChecklistInfo(bool value)
        {
            _canTapChecklistInfoCommand = value;
            ((Command)OnTapChecklistInfoCommand).ChangeCanExecute();
        }
        public ICommand OnTapViewDocCommand { get; }

        private void CanInitiateOnTapViewDoc(bool value)
        {
            _canTapViewDocCommand = value;
            ((Command)OnTapViewDocCommand).ChangeCanExecute();
        }

        public ICommand OnTapChecklistCommentsCommand { get; }
        private void CanInitiateOnTapChecklistComments(bool value)
        {
            _canTapChecklistCommentsCommand = value;
            ((Command)OnTapChecklistCommentsCommand).ChangeCanExecute();
        }

        public ICommand OnTapAttachPhotoCommand { get; }

        private void CanInitiateOnTapChecklistAttachPhoto(bool value)
        {
            _canTapOnTapAttachPhotoCommand = value;
            ((Command)OnTapAttachPhotoCommand).ChangeCanExecute();
        }


        /// <summary>
        /// Typed commands receive the tapped item as their parameter. GetData is called last, after
        /// every command exists, and is not awaited, so loading continues after the constructor
        /// returns.
        /// </summary>
        public AccommodationListViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            OnTapMoreInfoCommand = new Command<Accommodation>(
            async (Accommodation selectedAccommodation) =>
            {
                await OnTapMoreInfo(selectedAccommodation);
            },
            (Accommodation selectedAccommodation) => _canTapMoreInfoCommand);

            OnTapCloseNumSelectedAccommodationCommand = new Command(
            () =>
            {
                OnTapCloseNumSelectedAccommodation();
            },
            () => _canTapCloseNumSelectedAccommodationCommand);

            OnTapValidateCommand = new Command(
            async () =>
            {
                await OnTapValidate();
            },
            () => _canTapValidateCommand);

            OnTapGetDirectionsCommand = new Command<Accommodation>(
            async (Accommodation selectedAccommodation) =>
            {
                await OnTapGetDirections(selectedAccommodation);
            },
            (Accommodation selectedAccommodation) => _canTapGetDirectionsCommand);

            OnTapServiceCommand = new Command<Service>(
            async (Service selectedService) =>
            {
                await OnTapService(selectedService);
            },
            (Service selectedService) => _canTapServiceCommand);

            OnTapChecklistInfoCommand = new Command<Document>(
            async (Document selectedChecklist) =>
            {
                await OnTapChecklistInfo(selectedChecklist);
            },
            (Document selectedChecklist) => _canTapChecklistInfoCommand);

            OnTapViewDocCommand = new Command<Document>(
            async (Document selectedChecklist) =>
            {
                await OnTapViewDoc(selectedChecklist);
            },
            (Document selectedChecklist) => _canTapViewDocCommand);

            OnTapChecklistCommentsCommand = new Command<Document>(
            async (Document selectedChecklist) =>
            {
                await OnTapChecklistComments(selectedChecklist);
            },
            (Document selectedChecklist) => _canTapChecklistCommentsCommand);

            OnTapAttachPhotoCommand = new Command<Document>(
            async (Document selectedChecklist) =>
            {
                await OnTapChecklistOpenFilePopup(selectedChecklist);
            },
            (Document selectedChecklist) => _canTapOnTapAttachPhotoCommand);

            GetData();
        }

        /// <summary>
        /// Returns the tab control to the first tab, index 0.
        /// </summary>
        public void OnTapUndo()
        {
            SfTabViewAccommodation.SelectedIndex = 0;
        }

        private void OnTapCloseNumSelectedAccommodation()
        {
            // The close command is blocked while the selection counter is hidden and reset to 0,
            // then enabled again.
            CanInitiateOnTapCloseNumSelectedAccommodation(false);
            NumIsSelectedAccommodationVisible = false;
            NumSelectedAccommodation = 0;
            CanInitiateOnTapCloseNumSelectedAccommodation(true);
        }

        private async Task OnTapValidate()
        {
            CanInitiateOnTapValidate(false);
            // Moves to the second tab, index 1; no asynchronous work happens between disabling and
            // re-enabling the command.
            SfTabViewAccommodation.SelectedIndex = 1;
            CanInitiateOnTapValidate(true);
        }

        private async Task OnTapGetDirections(Accommodation selectedAccommodation)
        {
            CanInitiateOnTapGetDirections(false);
            // Latitude and longitude are converted with the invariant culture so the result does
            // not depend on the device locale; an empty label and false are passed to the map
            // helper.
            await AppMapUtils.OpenMapByLocation(Convert.ToDouble(selectedAccommodation.MVL_N_LATITUDE, CultureInfo.InvariantCulture), Convert.ToDouble(selectedAccommodation.MVL_N_LONGITUDE, CultureInfo.InvariantCulture), string.Empty, false);
            CanInitiateOnTapGetDirections(true);
        }

        private async Task OnTapMoreInfo(Accommodation selectedAccommodation)
        {
            CanInitiateOnTapMoreInfo(false);
            // The details page receives the tapped accommodation and AccommodationListCount, the
            // number of items in the last non-empty properties result.
            await Navigation?.PushAsync(new AccommodationDetailsPage(selectedAccommodation, AccommodationListCount), false);
            CanInitiateOnTapMoreInfo(true);
        }

        private void GetData()
        {
            // Runs GetDataAsync through the request helper together with the loading message.
            AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetDataAsync);
        }

        /// <summary>
        /// Loads the common services and styles each one by SelectedDprNId. For example, with
        /// SelectedDprNId = 5 the service with id 5 gets white text on #1A1A1A and every other
        /// service gets #1A1A1A text on white. The method returns 0 whether it succeeds or fails;
        /// errors go to HandleError.
        /// </summary>
        public async Task<double> GetCommonListServices()
        {
            try
            {
                List<Service> servicesTabs = await BusinessLogic.SharedInstance().GetCommonListServices(false);
                AllServices = new ObservableCollection<Service>(servicesTabs);
                if (AllServices != null)
                {
                    if (AllServices.Count > 0)
                    {
                        foreach (Service service in AllServices)
                        {
                            // Builds an embedded resource path from the service's svg file name.
                            service.ImageIcon = $"resource://SollaRia.Resources.{service.PAB_CH_IMAGE_SVG}";
                            service.TextColor = service.DPR_N_ID == SelectedDprNId ? "#FFFFFF" : "#1A1A1A";
                            service.BackgroundColor = service.DPR_N_ID == SelectedDprNId ? "#1A1A1A" : "#FFFFFF";
                        }
                        // The colors were set on items already in the collection; assigning a new
                        // collection raises a property change for AllServices, so bindings on that
                        // property pick up the new colors.
                        AllServices = new ObservableCollection<Service>(AllServices);
                    }
                    // The "all" entry is inserted even when the server list is empty, so the strip
                    // always has at least that one item.
                    AllServices.Insert(0, AllServiceTab);
                }

            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }

            return 0;
        }

        /// <summary>
        /// Same flow as GetCommonListServices, but the source is the checklist services, so the
        /// strip matches the checklist tab.
        /// </summary>
        public async Task<double> GetListServicesChecklist()
        {
            try
            {
                List<Service> catTitreList = await BusinessLogic.SharedInstance().GetChecklistServices(false);
                AllServices = new ObservableCollection<Service>(catTitreList);
                if (AllServices != null)
                {
                    if (AllServices.Count > 0)
                    {
                        foreach (Service service in AllServices)
                        {
                            service.ImageIcon = $"resource://SollaRia.Resources.{service.PAB_CH_IMAGE_SVG}";
                            service.TextColor = service.DPR_N_ID == SelectedDprNId ? "#FFFFFF" : "#1A1A1A";
                            service.BackgroundColor = service.DPR_N_ID == SelectedDprNId ? "#1A1A1A" : "#FFFFFF";
                        }
                        AllServices = new ObservableCollection<Service>(AllServices);
                    }
                    AllServices.Insert(0, AllServiceTab);
                }

            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }

            return 0;
        }

        /// <summary>
        /// Creates the "all" entry with DPR_N_ID 0 and then recomputes its colors. With
        /// SelectedDprNId = 0 it keeps the selected style (white on #1A1A1A); with any other id it
        /// gets #1A1A1A text on white. It always returns 0.
        /// </summary>
        private async Task<double> BuildAllServiceTab()
        {
            try
            {
                AllServiceTab = new Service
                {
                    DPR_N_ID = 0,
                    WidthSize = 100,
                    TPAB_CH_LIBELLE = AppResource.COMMON_SERVICE_ALL,
                    PAB_CH_IMAGE_SVG = "Accomodation.svg",
                    BackgroundColor = "#1A1A1A",
                    TextColor = "#FFFFFF",
                    Avancement = 100,
                    PAB_CH_PROGRESS_BAR = false
                };
                AllServiceTab.BackgroundColor = AllServiceTab.DPR_N_ID == SelectedDprNId ? "#1A1A1A" : "#FFFFFF";
                AllServiceTab.TextColor = AllServiceTab.DPR_N_ID == SelectedDprNId ? "#FFFFFF" : "#1A1A1A";
                AllServiceTab.ImageIcon = $"resource://SollaRia.Resources.{AllServiceTab.PAB_CH_IMAGE_SVG}";
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }

            return 0;
        }

        private async Task OnTapService(Service selectedService)
        {
            CanInitiateOnTapService(false);
            // Tracks the tapped service's id and label with the analytics helper before any state
            // changes.
            AppCenterUtils.TrackTriggerEvent(this, properties: new Dictionary<string, string>() { { "selectedService?.DPR_N_ID", selectedService?.DPR_N_ID.ToString() }, { "selectedService?.TPAB_CH_LIBELLE", selectedService?.TPAB_CH_LIBELLE.ToString() } });
            // The filter must be set before changeCurrentService, because every list request it
            // triggers reads SelectedDprNId.
            SelectedDprNId = selectedService.DPR_N_ID;
            await changeCurrentService(selectedService);
            CanInitiateOnTapService(true);
        }

        /// <summary>
        /// Picks the list to reload by comparing the current tab title with the localized resource
        /// titles. A title that matches none of the three reloads nothing, but the service strip is
        /// still restyled. Restyling and scrolling run on the main thread after the reload
        /// finishes.
        /// </summary>
        public async Task changeCurrentService(Service selectedService)
        {
            string currentTabTitle = SFUtils.GetCurrentTabTitle(SfTabViewAccommodation);
            AppCenterUtils.TrackTriggerEvent(this, properties: new Dictionary<string, string>() { { "currentTabTitle", currentTabTitle } });
            if (AppResource.ACCOMMODATION_LIST_SCHEDULED.Equals(currentTabTitle))
            {
                await GetListAccommodations();
            }
            else if (AppResource.TAB_LIST_CHECKLIST.Equals(currentTabTitle))
            {
                await GetListChecklists();
            }
            else if (AppResource.ACCOMMODATION_LIST_SELECTION.Equals(currentTabTitle))
            {
                await GetListAccommodationPreselectedAsync();
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                // Select is lazy and is used here only for its side effects; ToList forces it to
                // run. The first pass clears the selected style from every other service, and the
                // second pass applies it to services whose id matches.
                AllServices.Where(s => s.DPR_N_ID != selectedService.DPR_N_ID).Select(s => { s.TextColor = "#1A1A1A"; s.BackgroundColor = "#FFFFFF"; return s; }).ToList();
                AllServices.Where(s => s.DPR_N_ID == selectedService.DPR_N_ID).Select(s => { s.TextColor = "#FFFFFF"; s.BackgroundColor = "#1A1A1A"; return s; }).ToList();
                // A fresh collection raises a property change for AllServices so the restyled
                // items are rebound.
                AllServices = new ObservableCollection<Service>(AllServices);
                ScrollToItem(selectedService);
            });
        }

        private async Task GetListAccommodationPreselectedAsync()
        {
            // The request helper takes the request delegate and the success delegate separately
            // and passes the response of the first to the second.
            await AppPostAndGetApiRequestUtils.GetDataList(PopupNavigation, true, Dialogs, AppResource.LOADING_MSG, GetRequestListAccommodationPreselected, OnRequestListAccommodationPreselectedSuccess, false);
        }

        public async Task<ApiResponseBase<List<Accommodation>>> GetRequestListAccommodationPreselected()
        {
            return await _apiService.GetListAccommodationPreselected(SelectedDprNId);
        }

        /// <summary>
        /// Replaces the preselected list with the server result and returns its count; an empty
        /// result yields an empty list and 0.
        /// </summary>
        public async Task<double> OnRequestListAccommodationPreselectedSuccess(ApiResponseBase<List<Accommodation>> data)
        {
            int count = data.Result.Count;
            AllAccommodationPreselected = new ObservableCollection<Accommodation>(data.Result);
            return count;
        }

        public async Task<double> GetListAccommodations()
        {
            AppCenterUtils.TrackTriggerEvent(this);
            // The list is cleared before the request. Because OnRequestListPropertiesSuccess
            // replaces the collection only when results exist, a result of 0 items leaves it empty
            // and turns on HasNoMsg.
            AllAccommodations.Clear();
            await AppPostAndGetApiRequestUtils.GetDataList(PopupNavigation, true, Dialogs, AppResource.LOADING_MSG, _GetListProperties, OnRequestListPropertiesSuccess, false);
            return 0.0;
        }

        public async Task<double> GetListChecklists()
        {
            AppCenterUtils.TrackTriggerEvent(this);
            // The result does not come back from this call; it arrives through onReturnCheckList,
            // since this instance is passed as the listener.
            await BusinessLogic.SharedInstance().GetCheckList(PopupNavigation, Dialogs, SelectedDprNId, false, false, this);
            return 0.0;
        }

        /// <summary>
        /// Listener callback for GetCheckList. It replaces AllDocs and updates IsCheckListVisible
        /// only while the "all" filter (0) is active.
        /// </summary>
        public void onReturnCheckList(List<Document> dataList)
        {
            AllDocs = new ObservableCollection<Document>(dataList);
            if (SelectedDprNId == 0)
            {
                IsCheckListVisible = AllDocs.Count > 0;
            }
        }

        /// <summary>
        /// Calls the properties request and its success handler directly, without the GetDataList
        /// helper. Unlike GetListAccommodations it does not clear the list first. It returns 0
        /// regardless of the result.
        /// </summary>
        private async Task<double> GetListPropertiesAsync()
        {
            ApiResponseBase<List<Accommodation>> data = await _GetListProperties();
            await OnRequestListPropertiesSuccess(data);
            return 0;
        }
        /// <summary>
        /// Shows the date only on the first item of each calendar day and depends on the descending
        /// date sort done in OnRequestListPropertiesSuccess. For items dated the 12th, the 12th and
        /// the 11th, the flags become true, false and true. Two items without a date compare equal,
        /// so the second one hides its date.
        /// </summary>
        private void SetDateVisible()
        {
            foreach (var c in AllAccommodations)
            {
                // Index of the previous item; -1 for the first item, which always shows its date.
                int index = AllAccommodations.IndexOf(c) - 1;
                if (index >= 0)
                {
                    DateTime? sc = AllAccommodations[index].MVL_DT_DATE_dtoffset?.Date;
                    DateTime? current = c.MVL_DT_DATE_dtoffset?.Date;
                    if (sc == current)
                    {
                        c.IsDateVisible = false;
                    }
                    else
                    {
                        c.IsDateVisible = true;
                    }
                }
                else
                {
                    c.IsDateVisible = true;
                }
            }
        }

        /// <summary>
        /// Tab change handler. It hides the empty-results message and reloads the service strip
        /// that belongs to the new tab: common services for the scheduled and selection tabs,
        /// checklist services for the checklist tab. It then resets the filter to 0 and reloads the
        /// current tab's list under the "all" entry. Neither the service load nor
        /// changeCurrentService is awaited in this method.
        /// </summary>
        public void SelectionChangedSfTabViewAccommodationList(object sender, EventArgs e)
        {
            string currentTabTitle = SFUtils.GetCurrentTabTitle(SfTabViewAccommodation);
            HasNoMsg = false;
            AppCenterUtils.TrackEvent(nameof(AccommodationListViewModel) + ".SelectionChangedSfTabViewImmigrationList", new Dictionary<string, string>()
             { { "currentTabTitle", currentTabTitle } });
            if (AppResource.ACCOMMODATION_LIST_SCHEDULED.Equals(currentTabTitle) || AppResource.ACCOMMODATION_LIST_SELECTION.Equals(currentTabTitle))
            {
                AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetCommonListServices);
            }
            else if (AppResource.TAB_LIST_CHECKLIST.Equals(currentTabTitle))
            {
                AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetListServicesChecklist);
            }

            SelectedDprNId = 0;
            changeCurrentService(AllServiceTab);
        }

        private async Task<double> GetDataAsync()
        {
            // The "all" entry is built first because GetCommonListServices inserts AllServiceTab
            // at index 0.
            double resultBuildAllServiceTab = await BuildAllServiceTab();
            double resultGetCommonListServices = await GetCommonListServices();
            double resultListProperties = await GetListPropertiesAsync();
            await GetListChecklistAsync();

            // BuildAllServiceTab, GetCommonListServices and GetListPropertiesAsync each return 0,
            // so this sum is 0; the checklist result is not included.
            return resultGetCommonListServices + resultListProperties + resultBuildAllServiceTab;
        }
        private async Task OnTapChecklistInfo(Document selectedChecklist)
        {
            // The checklist info, view-document and comments handlers follow the same pattern:
            // disable the command, delegate to BusinessLogic and enable it again.
            CanInitiateOnTapChecklistInfo(false);
            await BusinessLogic.SharedInstance().OnTapChecklistInfo(selectedChecklist);
            CanInitiateOnTapChecklistInfo(true);
        }

        private async Task OnTapViewDoc(Document selectedChecklist)
        {
            CanInitiateOnTapViewDoc(false);
            await BusinessLogic.SharedInstance().OnTapChecklistViewDoc(Navigation, selectedChecklist);
            CanInitiateOnTapViewDoc(true);
        }

        private async Task OnTapChecklistComments(Document selectedChecklist)
        {
            CanInitiateOnTapChecklistComments(false);
            await BusinessLogic.SharedInstance().OnTapChecklistComments(selectedChecklist);
            CanInitiateOnTapChecklistComments(true);
        }

        // pick file
        private async Task OnTapChecklistOpenFilePopup(Document selectedChecklist)
        {
            // The document is stored before the picker opens, because the upload runs later from
            // the OnSuccessPickFile callback and reads DocToUpload.
            CanInitiateOnTapChecklistAttachPhoto(false);
            DocToUpload = selectedChecklist;
            await BusinessLogic.SharedInstance().OnTapChecklistOpenFilePopup(OnSuccessPickFile);
            CanInitiateOnTapChecklistAttachPhoto(true);
        }

        /// <summary>
        /// Loads checklist documents for the current filter. It returns 1 when the list is empty
        /// and 0 when it has items; on an exception it reports the error and returns 0 without
        /// changing AllDocs.
        /// </summary>
        public async Task<double> GetListChecklistAsync()
        {
            AppCenterUtils.TrackEvent(nameof(AccommodationListViewModel) + $".{nameof(GetListChecklistAsync)}");
            try
            {
                List<Document> catChecklistList = await BusinessLogic.SharedInstance().GetListChecklist(SelectedDprNId);
                AllDocs = new ObservableCollection<Document>(catChecklistList);
                if (SelectedDprNId == 0)
                {
                    IsCheckListVisible = AllDocs.Count > 0;
                }

                // For example, 0 documents gives 1 and 3 documents gives 0.
                return catChecklistList.Count <= 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }

            return 0;
        }

        /// <summary>
        /// Picker callback: stores the picked file, then runs the upload through the request helper
        /// with the loading message.
        /// </summary>
        public void OnSuccessPickFile(object file)
        {
            FileToUpload = file;
            AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, OnSuccessPickChecklistFileAsync);
        }

        private async Task<double> OnSuccessPickChecklistFileAsync()
        {
            // Uploads FileToUpload against the document from the most recent attach tap, on the
            // page held in CurrentPage.
            await BusinessLogic.SharedInstance().OnSuccessPickChecklistFile(CurrentPage, DocToUpload, FileToUpload);
            return 0;
        }

        /// <summary>
        /// Implemented by the page so the view model can scroll its list views without holding the
        /// page type directly.
        /// </summary>
        public interface IHasSfListView
        {
            SfListView SfListviewForCustomServiceUI { get; }
            SfListView SfListview { get; }
            SfListView SfListviewSelection { get; }
        }

        /// <summary>
        /// When View is null, ScrollToItem does nothing.
        /// </summary>
        public IHasSfListView View { get; set; }

        /// <summary>
        /// Scrolls each available list so the chosen service is visible, without animation. The
        /// custom service list scrolls only while IsCheckListVisible is true.
        /// </summary>
        private void ScrollToItem(Service selService)
        {
            if (View != null)
            {
                if (View.SfListview != null)
                {
                    View.SfListview?.ScrollTo(selService, Syncfusion.ListView.XForms.ScrollToPosition.MakeVisible, false);
                }

                if (View.SfListviewSelection != null)
                {
                    View.SfListviewSelection?.ScrollTo(selService, Syncfusion.ListView.XForms.ScrollToPosition.MakeVisible, false);
                }

                if (IsCheckListVisible && View.SfListviewForCustomServiceUI != null)
                {
                    View.SfListviewForCustomServiceUI?.ScrollTo(selService, Syncfusion.ListView.XForms.ScrollToPosition.MakeVisible, false);
                }
            }
        }

        private async Task<ApiResponseBase<List<Accommodation>>> _GetListProperties()
        {
            // Requests properties filtered by the current SelectedDprNId.
            return await _apiService.GetListProperties(SelectedDprNId);
        }

        /// <summary>
        /// When results exist, they are sorted newest first, the count is stored for the details
        /// page and the date flags are recomputed. When the result is empty, the existing
        /// collection and count are kept and only HasNoMsg is set. The method returns the number of
        /// items in the result.
        /// </summary>
        private async Task<double> OnRequestListPropertiesSuccess(ApiResponseBase<List<Accommodation>> data)
        {
            int count = data.Result.Count;
            HasNoMsg = count == 0;
            if (count > 0)
            {
                AllAccommodations = new ObservableCollection<Accommodation>(data.Result.OrderByDescending(c => c.MVL_DT_DATE_dtoffset));
                AccommodationListCount = AllAccommodations.Count;
                // An explicit change notification for AllAccommodations is raised after the new
                // collection is assigned.
                OnPropertyChanged(nameof(AllAccommodations));
                // This must run after the sort, because it compares each item with the item before
                // it.
                SetDateVisible();
            }

            return count;
        }
    }

}
