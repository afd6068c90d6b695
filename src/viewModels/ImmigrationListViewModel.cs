/*
 * Drives a screen that lists services as selectable tabs and, for the selected one, a timeline of
 * steps, a checklist of documents and a media list. The constructor wires the tap commands and
 * starts GetDataAsync under a loading dialog, which builds the "all" tab, then loads services,
 * steps, checklist and media in that order. Tapping a service or switching tab updates
 * SelectedDprNId and reloads the steps or the checklist, depending on which tab is current, before
 * recoloring the service tabs. Attaching a file is a two-step flow: the chosen document is kept in
 * DocToUpload until the file picker calls back with FileToUpload.
 */
using Acr.UserDialogs;
using SollaRia.Models;
using SollaRia.Models.Common;
using SollaRia.Models.Zenvivan.Common;
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Models.Zenvivan.ServiceAccommodation.Properties;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views.Popups;
using Rg.Plugins.Popup.Contracts;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using static SollaRia.i18n.AppResource;
using static SollaRia.Utils.AppCenterUtils;
using static SollaRia.Utils.AppPostAndGetApiRequestUtils;
using static SollaRia.Utils.PopupNavigationUtils;
using static SollaRia.Utils.SFUtils;
using static SollaRia.Utils.Utils;
using Xamarin.Forms.Internals;
using SollaRia.Helpers;

namespace SollaRia.ViewModels
{
    /// <summary>
    /// Implementing Document.GetDocumentListListener lets GetListChecklists pass this instance to
    /// GetCheckList, which delivers its results through onReturnCheckList.
    /// </summary>
    public class ImmigrationListViewModel : BaseViewModel, Document.GetDocumentListListener
    {
        /// <summary>
        /// Target of a pending attachment, set when the attach command runs and read later by
        /// OnSuccessPickChecklistFileAsync after the file picker returns.
        /// </summary>
        public Document DocToUpload = new Document();
        /// <summary>
        /// File handed back by the picker in OnSuccessPickFile, kept here so the upload task
        /// started under the loading dialog can read it.
        /// </summary>
        public object FileToUpload;
        private ObservableCollection<Step> _allImmigrations = new ObservableCollection<Step>();
        public ObservableCollection<Step> AllImmigrations
        {
            get => _allImmigrations;
            set => SetProperty(ref _allImmigrations, value);
        }

        private bool _isFilterIconVisible = true;
        public bool IsFilterIconVisible
        {
            get => _isFilterIconVisible;
            set => SetProperty(ref _isFilterIconVisible, value);
        }

        private bool _isCloseIconVisible = false;
        public bool IsCloseIconVisible
        {
            get => _isCloseIconVisible;
            set => SetProperty(ref _isCloseIconVisible, value);
        }

        private ObservableCollection<Service> _allServices = new ObservableCollection<Service>();
        public ObservableCollection<Service> AllServices
        {
            get => _allServices;
            set => SetProperty(ref _allServices, value);
        }

        private Service allServiceTab = new Service();
        public Service AllServiceTab
        {
            get => allServiceTab;
            set => SetProperty(ref allServiceTab, value);
        }

        /// <summary>
        /// Identifier of the selected service; 0 matches AllServiceTab, whose DPR_N_ID is 0. Every
        /// step, checklist and coloring query compares against this value.
        /// </summary>
        private long _selectedDprNId;
        public long SelectedDprNId
        {
            get => _selectedDprNId;
            set => SetProperty(ref _selectedDprNId, value);
        }

        public ICommand OnTapFilterCommand { get; }
        private bool _canTapFilterCommand = true;
        /// <summary>
        /// Stores the can-execute flag and calls ChangeCanExecute so bound controls query the
        /// command again and enable or disable themselves.
        /// </summary>
        private void CanInitiateOnTapFilter(bool value)
        {
            _canTapFilterCommand = value;
            ((Command)OnTapFilterCommand).ChangeCanExecute();
        }

        private ObservableCollection<Document> _docsList = new ObservableCollection<Document>();
        public ObservableCollection<Document> AllDocs
        {
            get => _docsList;
            set => SetProperty(ref _docsList, value);
        }

        /// <summary>
        /// Recomputed only when the "all" tab (SelectedDprNId 0) is loaded, so picking a specific
        /// service with no documents does not hide the checklist area.
        /// </summary>
        private bool _isCheckListVisible = false;
        public bool IsCheckListVisible
        {
            get => _isCheckListVisible;
            set => SetProperty(ref _isCheckListVisible, value);
        }

        private ObservableCollection<Media> _allMedias = new ObservableCollection<Media>();
        public ObservableCollection<Media> AllMedias
        {
            get => _allMedias;
            set => SetProperty(ref _allMedias, value);
        }

        /// <summary>
        /// Set to true only when a media load returns at least one item; nothing here sets it back
        /// to false.
        /// </summary>
        private bool _isMediaTabVisible = false;
        public bool IsMediaTabVisible
        {
            get => _isMediaTabVisible;
            set => SetProperty(ref _isMediaTabVisible, value);
        }

        public ICommand OnTapServiceCommand { get; }
        private bool _canTapServiceCommand = true;
        private void CanInitiateOnTapService(bool value)
        {
            _canTapServiceCommand = value;
            ((Command)OnTapServiceCommand).ChangeCanExecute();
        }

        public ICommand OnTapChecklistInfoCommand { get; }
        private bool _canTapChecklistInfoCommand = true;
        private void CanInitiateOnTapChecklistInfo(bool value)
        {
            _canTapChecklistInfoCommand = value;
            ((Command)OnTapChecklistInfoCommand).ChangeCanExecute();
        }

        public ICommand OnTapViewDocCommand { get; }
        private bool _canTapViewDocCommand = true;
        private void CanInitiateOnTapViewDoc(bool value)
        {
            _canTapViewDocCommand = value;
            ((Command)OnTapViewDocCommand).ChangeCanExecute();
        }

        public ICommand OnTapChecklistCommentsCommand { get; }
        private bool _canTapChecklistCommentsCommand = true;
        private void CanInitiateOnTapChecklistComments(bool value)
        {
            _canTapChecklistCommentsCommand = value;
            ((Command)OnTapChecklistCommentsCommand).ChangeCanExecute();
        }

        public ICommand OnTapAttachPhotoCommand { get; }
        private bool _canTapOnTapAttachPhotoCommand = true;
        private void CanInitiateOnTapChecklistAttachPhoto(bool value)
        {
            _canTapOnTapAttachPhotoCommand = value;
            ((Command)OnTapAttachPhotoCommand).ChangeCanExecute();
        }

        private IApiService _apiService;
        /// <summary>
        /// Page passed to the checklist upload call in OnSuccessPickChecklistFileAsync.
        /// </summary>
        public Page CurrentPage;
        /// <summary>
        /// Tab view whose current title decides whether steps or checklists are reloaded, both when
        /// a service is tapped and when the tab changes.
        /// </summary>
        public SfTabView SfTabViewImmigration;
        public ImmigrationListViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            // Each command's can-execute ignores its parameter and reads only its flag, which the
            // matching handler clears while its async work runs and sets again afterwards.
            OnTapServiceCommand = new Command<Service>(async selectedService => await OnTapService(selectedService),
                (selectedService) => _canTapServiceCommand);
            OnTapChecklistInfoCommand = new Command<Document>(async selectedChecklist => await OnTapChecklistInfo(selectedChecklist),
                (selectedChecklist) => _canTapChecklistInfoCommand);
            OnTapViewDocCommand = new Command<Document>(async selectedChecklist => await OnTapViewDoc(selectedChecklist),
                (selectedChecklist) => _canTapViewDocCommand);
            OnTapChecklistCommentsCommand = new Command<Document>(async selectedChecklist => await OnTapChecklistComments(selectedChecklist),
                (selectedChecklist) => _canTapChecklistCommentsCommand);
            OnTapAttachPhotoCommand = new Command<Document>(async selectedChecklist => await OnTapChecklistOpenFilePopup(selectedChecklist),
                (selectedChecklist) => _canTapOnTapAttachPhotoCommand);
            // Loading starts as soon as the view model is built; everything shown initially comes
            // from GetDataAsync.
            GetData();
        }

        void GetData()
        {
            // Runs GetDataAsync through the shared helper, which shows LOADING_MSG in the dialog
            // service while it runs.
            AppPostAndGetApiRequestUtils.GetData(Dialogs, LOADING_MSG, GetDataAsync);
        }

        public async Task<double> GetCommonListServices()
        {
            try
            {
                // The fetched services are colored against SelectedDprNId: with SelectedDprNId 0
                // and a service whose DPR_N_ID is 7, that service gets dark text on white while
                // AllServiceTab stays highlighted.
                var listServices = await BusinessLogic.SharedInstance().GetCommonListServices();
                AllServices = new ObservableCollection<Service>(listServices);
                if (AllServices != null)
                {
                    if (AllServices.Count > 0)
                    {
                        foreach (var item in AllServices)
                        {
                            item.ImageIcon = "resource://SollaRia.Resources." + item.PAB_CH_IMAGE_SVG;
                            item.TextColor = item.DPR_N_ID == SelectedDprNId ? "#FFFFFF" : "#1A1A1A";
                            item.BackgroundColor = item.DPR_N_ID == SelectedDprNId ? "#1A1A1A" : "#FFFFFF";
                        }
                        // Assigning a fresh collection goes through the property setter, which
                        // raises a change for the whole list after the per-item colors were set.
                        AllServices = new ObservableCollection<Service>(AllServices);
                    }
                    // The "all" tab is always placed first, so AllServiceTab must already exist;
                    // GetDataAsync builds it before calling this method.
                    AllServices.Insert(0, AllServiceTab);
                }
            }
            catch (Exception ex)
            {
                await HandleError(ex);
            }
            // Returns 0 on success and on failure; errors are reported only through HandleError.
            return 0;
        }

        public async Task<double> GetListServicesChecklist()
        {
            try
            {
                // Same steps as GetCommonListServices, but with the services from the checklist
                // source; used when the checklist tab is selected.
                var listServices = await BusinessLogic.SharedInstance().GetChecklistServices();
                AllServices = new ObservableCollection<Service>(listServices);
                if (AllServices != null)
                {
                    if (AllServices.Count > 0)
                    {
                        foreach (var item in AllServices)
                        {
                            item.ImageIcon = "resource://SollaRia.Resources." + item.PAB_CH_IMAGE_SVG;
                            item.TextColor = item.DPR_N_ID == SelectedDprNId ? "#FFFFFF" : "#1A1A1A";
                            item.BackgroundColor = item.DPR_N_ID == SelectedDprNId ? "#1A1A1A" : "#FFFFFF";
                        }
                        AllServices = new ObservableCollection<Service>(AllServices);
                    }
                    AllServices.Insert(0, AllServiceTab);
                }
            }
            catch (Exception ex)
            {
                await HandleError(ex);
            }
            return 0;
        }

        private async Task<double> BuildAllServiceTab()
        {
            try
            {
                // Synthetic tab covering all services, identified by DPR_N_ID 0 and drawn with the
                // Immigration.svg icon and a full progress value without a progress bar.
                AllServiceTab = new Service()
                {
                    DPR_N_ID = 0,
                    WidthSize = 100,
                    TPAB_CH_LIBELLE = COMMON_SERVICE_ALL,
                    PAB_CH_IMAGE_SVG = "Immigration.svg",
                    BackgroundColor = "#1A1A1A",
                    TextColor = "#FFFFFF",
                    Avancement = 100,
                    PAB_CH_PROGRESS_BAR = false
                };
                // Colors set in the initializer are replaced here according to the current
                // selection: if SelectedDprNId were 5, the tab would get a white background and
                // dark text.
                AllServiceTab.BackgroundColor = AllServiceTab.DPR_N_ID == SelectedDprNId ? "#1A1A1A" : "#FFFFFF";
                AllServiceTab.TextColor = AllServiceTab.DPR_N_ID == SelectedDprNId ? "#FFFFFF" : "#1A1A1A";
                // Same embedded-resource path prefix the fetched services use, so every tab's icon
                // resolves the same way.
                AllServiceTab.ImageIcon = "resource://SollaRia.Resources." + AllServiceTab.PAB_CH_IMAGE_SVG;
            }
            catch (Exception ex)
            {
                await HandleError(ex);
            }
            return 0;
        }

        /// <summary>
        /// Shows the date only on the first step of each run of consecutive steps sharing the same
        /// ladate: dates A, A, B give visible, hidden, visible. The first step always shows its
        /// date.
        /// </summary>
        private void SetDateVisible()
        {
            foreach (var imm in AllImmigrations)
            {
                var indexPrev = AllImmigrations.IndexOf(imm) - 1;
                if (indexPrev >= 0)
                {
                    if (AllImmigrations[indexPrev].ladate == imm.ladate)
                    {
                        imm.IsDateVisible = false;
                    }
                    else
                    {
                        imm.IsDateVisible = true;
                    }
                }
                else
                {
                    imm.IsDateVisible = true;
                }
            }
        }

        async Task<double> GetCommonListSteps()
        {
            // A null response or null result is treated as an empty list; with no steps, HasNoMsg
            // turns on and AllImmigrations is left as it was.
            var responseBase = await _apiService.GetListSteps(SelectedDprNId);
            var resultList = responseBase?.Result ?? new List<Step>();
            var listCount = resultList.Count;
            HasNoMsg = listCount == 0;
            if (listCount > 0)
            {
                AllImmigrations = new ObservableCollection<Step>(resultList);
                SetDateVisible();
            }
            return 0;
        }

        async Task<double> GetListMediaAsync()
        {
            // A null response is handed to HandleAPI_RESPONSE_BASE_NULL and the method returns 0
            // without touching the media list.
            var responseBase = await _apiService.GetCommonListMediaByIdFile();
            if (responseBase == null)
            {
                await HandleAPI_RESPONSE_BASE_NULL();
                return 0;
            }
            // GetErrorMsg maps the reference code to a message; when it returns an empty string
            // the result list is used, otherwise the message is shown in an alert popup.
            var result = GetErrorMsg(responseBase.ReferenceErrorCode);
            if (result == "")
            {
                // Returns 0 when media was loaded and 1 when the result list was empty.
                var count = responseBase?.Result.Count;
                if (count > 0)
                {
                    AllMedias = new ObservableCollection<Media>(responseBase.Result);
                    IsMediaTabVisible = AllMedias.Count > 0;
                    return 0;
                }
                return 1;
            }
            await PushPopupPage(new AlertPopup(result, "CLOSE"));
            return 0;
        }

        private async Task OnTapService(Service selectedService)
        {
            // The command is disabled first so a second tap cannot start a parallel reload while
            // this one is in flight.
            CanInitiateOnTapService(false);
            AppCenterUtils.TrackEvent("ImmigrationListViewModel.OnTapService",
                                new Dictionary<string, string>
                                {
                                    { "selectedService?.DPR_N_ID", selectedService?.DPR_N_ID.ToString() },
                                    { "selectedService?.TPAB_CH_LIBELLE", selectedService?.TPAB_CH_LIBELLE.ToString() }
                                });
            // SelectedDprNId must be set before changeCurrentService, because the step and
            // checklist loads it triggers read this value.
            SelectedDprNId = selectedService.DPR_N_ID;
            await changeCurrentService(selectedService);
            CanInitiateOnTapService(true);
        }

        public async Task changeCurrentService(Service selectedService)
        {
            // Only the overview and checklist tabs trigger a reload; on any other tab only the
            // service colors change.
            var currentTabTitle = GetCurrentTabTitle(SfTabViewImmigration);
            if (TAB_LIST_OVERVIEW.Equals(currentTabTitle))
            {
                await GetListSteps();
            }
            else if (TAB_LIST_CHECKLIST.Equals(currentTabTitle))
            {
                await GetListChecklists();
            }

            // Coloring, collection replacement and scrolling run on the main thread because they
            // change bound UI state after the awaited reloads.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Select is lazy, so ToList forces its side effects; without it no tab would be
                // recolored. Non-selected tabs go dark-on-white and the matching tab goes
                // white-on-dark.
                AllServices.Where(s => s.DPR_N_ID != selectedService.DPR_N_ID).Select(s =>
                {
                    s.TextColor = "#1A1A1A";
                    s.BackgroundColor = "#FFFFFF";
                    return s;
                }).ToList();

                AllServices.Where(s => s.DPR_N_ID == selectedService.DPR_N_ID).Select(s => 
                {
                    s.TextColor = "#FFFFFF";
                    s.BackgroundColor = "#1A1A1A";
                    return s;
                }).ToList();
                // A new collection is assigned so the setter raises a change for the list after
                // the in-place color edits.
                AllServices = new ObservableCollection<Service>(AllServices);
                // Brings the selected tab into view in the list views the page exposes through
                // View.
                ScrollToItem(selectedService);
            });
        }

        public async Task<double> GetListSteps()
        {
            AppCenterUtils.TrackTriggerEvent(this);
            // Fetches steps for the service selected when the helper calls it.
            async Task<ApiResponseBase<List<Step>>> func()
            {
                return await _apiService.GetListSteps(SelectedDprNId);
            }

            // Returns the number of steps received; an empty or null result turns on HasNoMsg and
            // leaves the cleared list empty.
            async Task<double> onSuccess(ApiResponseBase<List<Step>> data)
            {
                var count = data.Result?.Count ?? 0;
                HasNoMsg = count == 0;
                if (count > 0)
                {
                    AllImmigrations = new ObservableCollection<Step>(data.Result);
                    SetDateVisible();
                }
                return count;
            }

            // Cleared before the request, so an empty response shows an empty list rather than the
            // previous service's steps.
            AllImmigrations.Clear();
            await GetDataList(PopupNavigation, true, Dialogs, LOADING_MSG, func, onSuccess);
            return 0;
        }

        public async Task<double> GetListChecklists()
        {
            AppCenterUtils.TrackTriggerEvent(this);
            // Results are not returned here; GetCheckList calls onReturnCheckList on this
            // instance.
            await BusinessLogic.SharedInstance().GetCheckList(PopupNavigation, Dialogs, SelectedDprNId, false, false, this);
            return 0;
        }

        /// <summary>
        /// Listener callback from GetCheckList; replaces the documents and updates checklist
        /// visibility only for the "all" tab.
        /// </summary>
        public void onReturnCheckList(List<Document> dataList)
        {
            AllDocs = new ObservableCollection<Document>(dataList);
            if (SelectedDprNId == 0)
            {
                IsCheckListVisible = AllDocs.Count > 0;
            }
        }

        public void SelectionChangedSfTabViewImmigrationList(object sender, EventArgs e)
        {
            var currentTabTitle = GetCurrentTabTitle(SfTabViewImmigration);
            // Clears the empty-state message before the new tab's data arrives.
            this.HasNoMsg = false;
            AppCenterUtils.TrackEvent("ImmigrationListViewModel.SelectionChangedSfTabViewImmigrationList",
                                new Dictionary<string, string>
                                {
                                       { "currentTabTitle", currentTabTitle }
                                });
            if (TAB_LIST_OVERVIEW.Equals(currentTabTitle))
            {
                // Reloads the service tabs from the source matching the new tab: common services
                // for the overview, checklist services for the checklist.
                AppPostAndGetApiRequestUtils.GetData(Dialogs, LOADING_MSG, GetCommonListServices);
            }
            else if (TAB_LIST_CHECKLIST.Equals(currentTabTitle))
            {
                AppPostAndGetApiRequestUtils.GetData(Dialogs, LOADING_MSG, GetListServicesChecklist);
            }
            // Switching tabs always returns to the "all" tab. The call below is not awaited, so
            // its reload can run alongside the service load started just above.
            SelectedDprNId = 0;
            changeCurrentService(AllServiceTab);
        }

        private async Task<double> GetDataAsync()
        {
            // AllServiceTab is built first because GetCommonListServices inserts it at the head of
            // the list.
            await BuildAllServiceTab();
            await GetCommonListServices();
            var resultGetCommonListSteps = await GetCommonListSteps();
            await GetListChecklistAsync();
            await GetListMediaAsync();
            // Only the step load's result is passed back to the loading helper; the checklist and
            // media results are not used.
            return resultGetCommonListSteps;
        }

        /*********************************************CHECKLIST***********************************************/

        private async Task OnTapChecklistInfo(Document selectedChecklist)
        {
            // Disables the command while the checklist info is shown, then enables it again once
            // that call completes.
            CanInitiateOnTapChecklistInfo(false);
            AppCenterUtils.TrackEvent("ImmigrationListViewModel.OnTapChecklistInfo");
            await BusinessLogic.SharedInstance().OnTapChecklistInfo(selectedChecklist);
            CanInitiateOnTapChecklistInfo(true);
        }

        private async Task OnTapViewDoc(Document selectedChecklist)
        {
            CanInitiateOnTapViewDoc(false);
            AppCenterUtils.TrackEvent("ImmigrationListViewModel.OnTapViewDoc");
            // Opens the selected document through the navigation stack; the command stays disabled
            // until the call returns.
            await BusinessLogic.SharedInstance().OnTapChecklistViewDoc(Navigation, selectedChecklist);
            CanInitiateOnTapViewDoc(true);
        }

        private async Task OnTapChecklistComments(Document selectedChecklist)
        {
            CanInitiateOnTapChecklistComments(false);
            AppCenterUtils.TrackEvent("ImmigrationListViewModel.OnTapChecklistComments");
            // Shows the comments for the selected document; the command is re-enabled once this
            // call returns.
            await BusinessLogic.SharedInstance().OnTapChecklistComments(selectedChecklist);
            CanInitiateOnTapChecklistComments(true);
        }

        private async Task OnTapChecklistOpenFilePopup(Document selectedChecklist)
        {
            CanInitiateOnTapChecklistAttachPhoto(false);
            AppCenterUtils.TrackEvent("ImmigrationListViewModel.OnTapChecklistOpenFilePopup");
            // Remembers the target document before the picker opens, since OnSuccessPickFile
            // receives only the file.
            DocToUpload = selectedChecklist;
            // OnSuccessPickFile is passed as the callback that receives the picked file.
            await BusinessLogic.SharedInstance().OnTapChecklistOpenFilePopup(OnSuccessPickFile);
            CanInitiateOnTapChecklistAttachPhoto(true);
        }

        public async Task<double> GetListChecklistAsync()
        {
            AppCenterUtils.TrackEvent("ImmigrationListViewModel.GetListChecklistAsync");

            try
            {
                // Loads the documents for the current selection; visibility is recomputed only for
                // the "all" tab, as in onReturnCheckList.
                var list = await BusinessLogic.SharedInstance().GetListChecklist(SelectedDprNId);
                AllDocs = new ObservableCollection<Document>(list);
                if (SelectedDprNId == 0)
                {
                    IsCheckListVisible = AllDocs.Count > 0;
                }
                // Returns 0 when documents were found and 1 when the list is empty; an exception
                // is passed to HandleError and also yields 0.
                return list.Count > 0 ? 0 : 1;
            }
            catch (Exception ex)
            {
                await HandleError(ex);
            }
            return 0;
        }

        /// <summary>
        /// Picker callback: stores the file and starts the upload under the loading dialog, pairing
        /// it with the DocToUpload kept in OnTapChecklistOpenFilePopup.
        /// </summary>
        public void OnSuccessPickFile(object file)
        {
            AppCenterUtils.TrackEvent("ImmigrationListViewModel.OnSuccessPickFile");
            FileToUpload = file;
            AppPostAndGetApiRequestUtils.GetData(Dialogs, LOADING_MSG, OnSuccessPickChecklistFileAsync);
        }

        private async Task<double> OnSuccessPickChecklistFileAsync()
        {
            // Uploads FileToUpload against DocToUpload with CurrentPage; always reports 0 to the
            // loading helper.
            await BusinessLogic.SharedInstance().OnSuccessPickChecklistFile(CurrentPage, DocToUpload, FileToUpload);
            return 0;
        }

        /// <summary>
        /// Contract for the view to expose its two list views so the view model can scroll them to
        /// the selected service.
        /// </summary>
        public interface IHasSfListView
        {
            SfListView SfListviewForCustomServiceUI { get; }
            SfListView SfListview { get; }
        }
        /// <summary>
        /// Assigned by the page; while null, ScrollToItem does nothing.
        /// </summary>
        public IHasSfListView View { get; set; }

        /// <summary>
        /// Scrolls without animation just far enough to show the service; the second list is
        /// scrolled only while the checklist area is visible.
        /// </summary>
        private void ScrollToItem(Service selService)
        {
            if (View != null)
            {
                if (View.SfListview != null)
                {
                    View.SfListview?.ScrollTo(selService, Syncfusion.ListView.XForms.ScrollToPosition.MakeVisible, false);
                }

                if (IsCheckListVisible && View.SfListviewForCustomServiceUI != null)
                {
                    View.SfListviewForCustomServiceUI?.ScrollTo(selService, Syncfusion.ListView.XForms.ScrollToPosition.MakeVisible, false);
                }
            }
        }
    }
}
