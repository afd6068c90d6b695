/*
 * Backs a school listing screen that has a strip of service tabs above two content tabs, overview
 * and checklist. The constructor builds the tap commands and starts GetData, which loads the
 * synthetic "all" tab, the service strip, the schools and the checklist documents. Tapping a
 * service sets SelectedDprNId, reloads the content for whichever content tab is active, recolours
 * the strip and scrolls to the tapped item. Switching content tabs reloads the strip from a
 * different source and resets the selection to the all tab, whose id is 0. Each tap command turns
 * itself off through a flag while its async work runs. SfTabViewSchool, View and CurrentPage are
 * set from outside and are read for tab lookups, scrolling and uploads.
 */
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Models.Common;
using SollaRia.Models.Zenvivan.ServiceAccommodation.Properties;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views;
using SollaRia.Views.Popups;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Contracts;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using School = SollaRia.Models.Zenvivan.ServiceSchool.School;

namespace SollaRia.ViewModels.ServiceSchool
{
    public class SchoolListViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the checklist item chosen in OnTapChecklistOpenFilePopup.
        /// OnSuccessPickChecklistFileAsync reads it after the file picker calls back, so this field
        /// carries the target document across that callback.
        /// </summary>
        public Document DocToUpload = new Document();
        /// <summary>
        /// Set by OnSuccessPickFile and passed unchanged to the business-logic upload, so it keeps
        /// whatever type the picker hands back.
        /// </summary>
        public object FileToUpload;

        /// <summary>
        /// Items in this strip are changed in place and the whole collection is then replaced, so
        /// bindings see the new colours.
        /// </summary>
        private ObservableCollection<Models.Zenvivan.Dashboard.Service> _allServices = new ObservableCollection<Models.Zenvivan.Dashboard.Service>();

        public ObservableCollection<Models.Zenvivan.Dashboard.Service> AllServices
        {
            get => _allServices;
            set => SetProperty(ref _allServices, value);
        }

        /// <summary>
        /// Synthetic "all services" tab with id 0. After every strip reload it is inserted at index
        /// 0 of AllServices.
        /// </summary>
        private Models.Zenvivan.Dashboard.Service allServiceTab = new Models.Zenvivan.Dashboard.Service();

        public Models.Zenvivan.Dashboard.Service AllServiceTab
        {
            get => allServiceTab;
            set => SetProperty(ref allServiceTab, value);
        }

        /// <summary>
        /// Id of the selected service, where 0 means the all tab. It decides which schools and
        /// checklist documents are requested.
        /// </summary>
        private long _selectedDprNId;

        public long SelectedDprNId
        {
            get => _selectedDprNId;
            set => SetProperty(ref _selectedDprNId, value);
        }

        private ObservableCollection<School> _allSchools = new ObservableCollection<School>();

        public ObservableCollection<School> AllSchools
        {
            get => _allSchools;
            set => SetProperty(ref _allSchools, value);
        }

        private ObservableCollection<Document> _docsList = new ObservableCollection<Document>();

        public ObservableCollection<Document> AllDocs
        {
            get => _docsList;
            set => SetProperty(ref _docsList, value);
        }

        /// <summary>
        /// GetListChecklistAsync updates this only while SelectedDprNId is 0, so it tells whether
        /// any checklist document exists at all, not whether the current service has one.
        /// ScrollToItem also reads it to decide whether the second list is scrolled.
        /// </summary>
        private bool _isCheckListVisible;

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
        /// Only GetListMediaAsync sets this.
        /// </summary>
        private bool _isMediaTabVisible;

        public bool IsMediaTabVisible
        {
            get => _isMediaTabVisible;
            set => SetProperty(ref _isMediaTabVisible, value);
        }

        public ICommand OnTapSchoolInfoCommand { get; }
        private bool _canTapSchoolInfoCommand = true;

        /// <summary>
        /// Each command has a flag and a method like this one. It sets the flag and raises
        /// ChangeCanExecute so bound controls query the command again. Callers pass false before
        /// their awaited work and true after it.
        /// </summary>
        private void CanInitiateOnTapSchoolInfo(bool value)
        {
            _canTapSchoolInfoCommand = value;
            ((Command)OnTapSchoolInfoCommand).ChangeCanExecute();
        }

        public ICommand OnTapServiceCommand { get; }
        private bool _canTapServiceCommand = true;

        private void CanInitiateOnTapService(bool value)
        {
            _canTapServiceCommand = value;
            ((Command)OnTapServiceCommand).ChangeCanExecute();
        }

        public ICommand OnTapGetDirectionsCommand { get; }
        private bool _canTapGetDirectionsCommand = true;

        private void CanInitiateOnTapGetDirections(bool value)
        {
            _canTapGetDirectionsCommand = value;
            ((Command)OnTapGetDirectionsCommand).ChangeCanExecute();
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

        IApiService _apiService;
        public Page CurrentPage;
        public SfTabView SfTabViewSchool;
        /// <summary>
        /// Each command's can-execute lambda ignores its argument and reads only the matching flag.
        /// </summary>
        public SchoolListViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            _apiService = apiService;

            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            OnTapServiceCommand = new Command<Models.Zenvivan.Dashboard.Service>(async (selectedService) => await OnTapService(selectedService),
                selectedService => _canTapServiceCommand
            );

            OnTapSchoolInfoCommand = new Command<School>(async (selectedSchool) => await OnTapSchoolInfo(selectedSchool),
                selectedSchool => _canTapSchoolInfoCommand
            );

            OnTapGetDirectionsCommand = new Command<School>(async (selectedSchool) => await OnTapGetDirections(selectedSchool),
                selectedAccommodation => _canTapGetDirectionsCommand
            );

            OnTapChecklistInfoCommand = new Command<Document>(async (selectedChecklist) => await OnTapChecklistInfo(selectedChecklist),
                selectedChecklist => _canTapChecklistInfoCommand
            );

            OnTapViewDocCommand = new Command<Document>(async (selectedChecklist) => await OnTapViewDoc(selectedChecklist),
                selectedChecklist => _canTapViewDocCommand
            );

            OnTapChecklistCommentsCommand = new Command<Document>(async (selectedChecklist) => await OnTapChecklistComments(selectedChecklist),
                selectedChecklist => _canTapChecklistCommentsCommand
            );

            OnTapAttachPhotoCommand = new Command<Document>(async (selectedChecklist) => await OnTapChecklistOpenFilePopup(selectedChecklist),
                selectedChecklist => _canTapOnTapAttachPhotoCommand
            );

            // GetData returns void, so loading starts here but the constructor returns before the
            // data arrives.
            GetData();
        }

        private async Task OnTapGetDirections(School selectedSchool)
        {
            CanInitiateOnTapGetDirections(false);

            // Opens the map app at the school's coordinates, with an empty string as the label.
            await AppMapUtils.OpenMapByLocation(selectedSchool.CIN_N_LATITUDE, selectedSchool.CIN_N_LONGITUDE, string.Empty, false);

            CanInitiateOnTapGetDirections(true);
        }

        private async Task OnTapSchoolInfo(School selectedSchool)
        {
            CanInitiateOnTapSchoolInfo(false);
            // Pushes the details page for the tapped school without animation.
            await Navigation?.PushAsync(new SchoolDetailsPage(selectedSchool), false);

            CanInitiateOnTapSchoolInfo(true);
        }

        async Task OnTapService(Models.Zenvivan.Dashboard.Service selectedService)
        {
            CanInitiateOnTapService(false);
            // Records the tap with the service id and label before any state changes.
            AppCenterUtils.TrackEvent("SchoolListViewModel.OnTapService",
                   new Dictionary<string, string> {
                        {"selectedService?.DPR_N_ID", selectedService?.DPR_N_ID.ToString()},
                        {"selectedService?.TPAB_CH_LIBELLE", selectedService?.TPAB_CH_LIBELLE.ToString()}
                   });

            // changeCurrentService sets SelectedDprNId again, so the value is in place before any
            // reload.
            SelectedDprNId = selectedService.DPR_N_ID;
            await changeCurrentService(selectedService);

            CanInitiateOnTapService(true);
        }

        /// <summary>
        /// Reloads the active tab's data for the chosen service, then recolours the strip on the
        /// main thread. For example, tapping service 5 on the overview tab requests schools for id
        /// 5. Every other service then gets #1A1A1A text on #FFFFFF, and service 5 gets the
        /// reverse.
        /// </summary>
        private async Task changeCurrentService(Models.Zenvivan.Dashboard.Service selectedService)
        {
            SelectedDprNId = selectedService.DPR_N_ID;

            // The tab title is compared with resource strings. If it matches neither string, no
            // data is reloaded and only the recolouring runs.
            string currentTab = SFUtils.GetCurrentTabTitle(SfTabViewSchool);

            if (AppResource.TAB_LIST_OVERVIEW.Equals(currentTab))
            {
                await GetListSchools();
            }
            else if (AppResource.TAB_LIST_CHECKLIST.Equals(currentTab))
            {
                await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetListChecklistAsync);
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // Where/Select/ToList is used only to run the mutation on each item. LINQ is lazy,
                // so without ToList none of the colour changes would run.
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

                // Reassigning a new collection raises AllServices' change notification, so
                // bindings read again the items whose colours changed in place.
                AllServices = new ObservableCollection<Models.Zenvivan.Dashboard.Service>(AllServices);

                // Keeps the tapped tab in view after the strip rebinds.
                ScrollToItem(selectedService);
            });
        }

        /// <summary>
        /// Always returns 0. The colour lines below override the initializer using SelectedDprNId.
        /// At start the id is 0, so the all tab is highlighted. If the id were 7, it would get
        /// #FFFFFF background and #1A1A1A text.
        /// </summary>
        public async Task<double> BuildAllServiceTab()
        {
            try
            {
                AllServiceTab = new Models.Zenvivan.Dashboard.Service
                {
                    DPR_N_ID = 0,
                    WidthSize = 100,
                    TPAB_CH_LIBELLE = SollaRia.i18n.AppResource.COMMON_SERVICE_ALL,
                    PAB_CH_IMAGE_SVG = "School.svg",
                    BackgroundColor = "#1A1A1A",
                    TextColor = "#FFFFFF",
                    Avancement = 100,
                    PAB_CH_PROGRESS_BAR = false
                };
                AllServiceTab.BackgroundColor = AllServiceTab.DPR_N_ID == SelectedDprNId ? "#1A1A1A" : "#FFFFFF";
                AllServiceTab.TextColor = AllServiceTab.DPR_N_ID == SelectedDprNId ? "#FFFFFF" : "#1A1A1A";
                // Builds an embedded-resource path from the svg name, the same scheme used for the
                // service items.
                AllServiceTab.ImageIcon = "resource://SollaRia.Resources." + AllServiceTab.PAB_CH_IMAGE_SVG;
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            return 0;
        }

        private void GetData()
        {
            // Hands GetDataAsync to the helper together with the loading message. The returned
            // work is not awaited.
            AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetDataAsync);
        }

        /// <summary>
        /// BuildAllServiceTab runs first because GetCommonListServices inserts AllServiceTab into
        /// the strip. Schools and checklists are then requested for the current SelectedDprNId.
        /// GetListSchools returns 0 on every path, so this method also returns 0.
        /// </summary>
        private async Task<double> GetDataAsync()
        {
            Dialogs?.ShowLoading(AppResource.LOADING_MSG);

            await BuildAllServiceTab();
            await GetCommonListServices();
            var resultGetListSchools = await GetListSchools();
            await GetListChecklistAsync();

            Dialogs?.HideLoading();

            return resultGetListSchools;
        }

        /// <summary>
        /// Loads the overview services, colours each one against SelectedDprNId, builds its icon
        /// path and puts AllServiceTab in front. For example, ids [3,5] with selection 5 give 5
        /// dark and 3 light, and the final strip is [0,3,5]. An empty result leaves only the all
        /// tab. This method does not recolour the all tab itself.
        /// </summary>
        public async Task<double> GetCommonListServices()
        {
            try
            {
                var result = await BusinessLogic.SharedInstance().GetCommonListServices(false);
                AllServices = new ObservableCollection<Models.Zenvivan.Dashboard.Service>(result);

                if (AllServices != null)
                {
                    if (AllServices.Count > 0)
                    {
                        AllServices.Where(c => c.DPR_N_ID == SelectedDprNId).Select(c =>
                        {
                            c.TextColor = "#FFFFFF";
                            c.BackgroundColor = "#1A1A1A";
                            c.ImageIcon = "resource://SollaRia.Resources." + c.PAB_CH_IMAGE_SVG;
                            return c;
                        }).ToList();

                        AllServices.Where(c => c.DPR_N_ID != SelectedDprNId).Select(c =>
                        {
                            c.TextColor = "#1A1A1A";
                            c.BackgroundColor = "#FFFFFF";
                            c.ImageIcon = "resource://SollaRia.Resources." + c.PAB_CH_IMAGE_SVG;
                            return c;
                        }).ToList();

                        AllServices = new ObservableCollection<Models.Zenvivan.Dashboard.Service>(AllServices);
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
        /// Same steps as GetCommonListServices, but the services come from the checklist source. It
        /// runs when the checklist tab becomes active.
        /// </summary>
        public async Task<double> GetListServicesChecklist()
        {
            try
            {
                var result = await BusinessLogic.SharedInstance().GetChecklistServices(false);
                AllServices = new ObservableCollection<Models.Zenvivan.Dashboard.Service>(result);

                if (AllServices != null)
                {
                    if (AllServices.Count > 0)
                    {

                        AllServices.Where(c => c.DPR_N_ID == SelectedDprNId).Select(c =>
                        {
                            c.TextColor = "#FFFFFF";
                            c.BackgroundColor = "#1A1A1A";
                            c.ImageIcon = "resource://SollaRia.Resources." + c.PAB_CH_IMAGE_SVG;
                            return c;
                        }).ToList();

                        AllServices.Where(c => c.DPR_N_ID != SelectedDprNId).Select(c =>
                        {
                            c.TextColor = "#1A1A1A";
                            c.BackgroundColor = "#FFFFFF";
                            c.ImageIcon = "resource://SollaRia.Resources." + c.PAB_CH_IMAGE_SVG;
                            return c;
                        }).ToList();

                        AllServices = new ObservableCollection<Models.Zenvivan.Dashboard.Service>(AllServices);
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
        /// Passes the request and success callbacks to the shared list helper, which shows the
        /// loading message. Returns 0 whatever the outcome.
        /// </summary>
        private async Task<double> GetListSchools()
        {
            AppCenterUtils.TrackEvent("SchoolListViewModel.GetListSchools");

            await AppPostAndGetApiRequestUtils.GetDataList(PopupNavigation, true, Dialogs, AppResource.LOADING_MSG, GetRequestGetListSchools, OnRequestGetListSchoolsSuccess, false);
            return 0;
        }

        public async Task<ApiResponseBase<List<School>>> GetRequestGetListSchools()
        {
            // Asks for the schools of SelectedDprNId. Id 0 is what the all tab sends.
            return await _apiService.GetListSchools(SelectedDprNId);
        }

        /// <summary>
        /// Reads data.Result directly. An empty list turns on HasNoMsg, and the count is returned
        /// to the helper.
        /// </summary>
        public async Task<double> OnRequestGetListSchoolsSuccess(ApiResponseBase<List<School>> data)
        {
            int count = data.Result.Count;

            HasNoMsg = count == 0;

            AllSchools = new ObservableCollection<School>(data.Result);

            // Must run after AllSchools is replaced, because it walks the new collection.
            SetDateVisible();
            return count;
        }

        /// <summary>
        /// Shows a date header only where a school's start date differs from the previous school's
        /// date. For example, dates D1, D1, D2 give true, false, true. Only the date part is
        /// compared, so times are ignored, and two null dates count as equal, so the second one is
        /// hidden.
        /// </summary>
        private void SetDateVisible()
        {
            foreach (var school in AllSchools)
            {
                int indexBefore = AllSchools.IndexOf(school) - 1;

                if (indexBefore >= 0)
                {
                    DateTime? dateBefore = AllSchools[indexBefore].FIT_DT_DEBUT_dtoffset?.Date;
                    DateTime? dateCurrent = school.FIT_DT_DEBUT_dtoffset?.Date;

                    if (dateBefore == dateCurrent)
                        school.IsDateVisible = false;
                    else
                        school.IsDateVisible = true;
                }
                else
                {
                    school.IsDateVisible = true;
                }
            }
        }

        /// <summary>
        /// Handles a content-tab change. It clears HasNoMsg, reloads the strip from the source that
        /// matches the new tab, and moves the selection back to the all tab.
        /// </summary>
        public void SelectionChangedSfTabViewSchoolList(object sender, System.EventArgs e)
        {
            HasNoMsg = false;
            string currentTabEN = SFUtils.GetCurrentTabTitle(SfTabViewSchool);

            if (AppResource.TAB_LIST_OVERVIEW.Equals(currentTabEN))
            {
                AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetCommonListServices);
            }
            else if (AppResource.TAB_LIST_CHECKLIST.Equals(currentTabEN))
            {
                AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetListServicesChecklist);
            }

            // Resetting to 0 makes the following reload ask for all services.
            SelectedDprNId = 0;

            // Reloads the active tab's content for id 0 and highlights the all tab. The call is
            // not awaited.
            changeCurrentService(AllServiceTab);
        }

        private async Task OnTapChecklistInfo(Document selectedChecklist)
        {
            CanInitiateOnTapChecklistInfo(false);
            // The business logic does the work; the command stays off until it finishes.
            await BusinessLogic.SharedInstance().OnTapChecklistInfo(selectedChecklist);
            CanInitiateOnTapChecklistInfo(true);
        }

        private async Task OnTapViewDoc(Document selectedChecklist)
        {
            CanInitiateOnTapViewDoc(false);
            // Navigation is passed so the business logic can open the document viewer.
            await BusinessLogic.SharedInstance().OnTapChecklistViewDoc(Navigation, selectedChecklist);
            CanInitiateOnTapViewDoc(true);
        }

        private async Task OnTapChecklistComments(Document selectedChecklist)
        {
            CanInitiateOnTapChecklistComments(false);
            // The command stays off while the comments flow runs.
            await BusinessLogic.SharedInstance().OnTapChecklistComments(selectedChecklist);
            CanInitiateOnTapChecklistComments(true);
        }

        /// <summary>
        /// DocToUpload is stored before the popup opens, because the OnSuccessPickFile callback has
        /// no other way to know which checklist item the file belongs to.
        /// </summary>
        private async Task OnTapChecklistOpenFilePopup(Document selectedChecklist)
        {
            CanInitiateOnTapChecklistAttachPhoto(false);
            DocToUpload = selectedChecklist;
            await BusinessLogic.SharedInstance().OnTapChecklistOpenFilePopup(OnSuccessPickFile, null);
            CanInitiateOnTapChecklistAttachPhoto(true);
        }

        /// <summary>
        /// Returns 1 when the list is empty and 0 when documents exist or an error was handled. For
        /// example, 3 documents give 0 and none give 1.
        /// </summary>
        public async Task<double> GetListChecklistAsync()
        {
            AppCenterUtils.TrackEvent("SchoolListViewModel.GetListChecklistAsync");
            try
            {
                var result = await BusinessLogic.SharedInstance().GetListChecklist(SelectedDprNId, false);
                AllDocs = new ObservableCollection<Document>(result);
                // Visibility is updated only for the all-services request, so picking a service
                // with no documents does not hide the checklist tab.
                if (SelectedDprNId == 0)
                {
                    IsCheckListVisible = AllDocs.Count > 0;
                }
                return result.Count > 0 ? 0 : 1;
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }

            return 0;
        }

        /// <summary>
        /// Called by the file picker. It stores the file, then runs the upload under the loading
        /// dialog.
        /// </summary>
        public void OnSuccessPickFile(object file)
        {
            FileToUpload = file;
            AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, OnSuccessPickChecklistFileAsync);
        }

        private async Task<double> OnSuccessPickChecklistFileAsync()
        {
            // Uploads FileToUpload against DocToUpload, with CurrentPage passed to the business
            // logic.
            await BusinessLogic.SharedInstance().OnSuccessPickChecklistFile(CurrentPage, DocToUpload, FileToUpload);
            return 0;
        }

        /// <summary>
        /// Loads media. A null response goes to the shared handler and returns 0. When GetErrorMsg
        /// yields an empty string, a non-empty list fills AllMedias and returns 0, and an empty
        /// list returns 1. Any other message is shown in an alert popup and 0 is returned.
        /// </summary>
        private async Task<double> GetListMediaAsync()
        {
            var result = await _apiService.GetCommonListMediaByIdFile();

            if (result == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                return 0;
            }

            string errorMsg = AppPostAndGetApiRequestUtils.GetErrorMsg(result.ReferenceErrorCode);
            if (errorMsg == "")
            {
                if (result?.Result.Count > 0)
                {
                    AllMedias = new ObservableCollection<Media>(result.Result);
                    IsMediaTabVisible = AllMedias.Count > 0;
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                AlertPopup alertPopup = new AlertPopup(errorMsg, "CLOSE", null, "");
                await PopupNavigationUtils.PushPopupPage(alertPopup, false);
            }

            return 0;
        }

        #region View
        /// <summary>
        /// Implemented by the view so the view model can scroll the view's two lists without
        /// depending on a page type.
        /// </summary>
        public interface IHasSfListView
        {
            SfListView SfListviewForCustomServiceUI { get; }
            SfListView SfListview { get; }
        }

        /// <summary>
        /// Null until the view assigns itself, and ScrollToItem does nothing while it is null.
        /// </summary>
        public SchoolListViewModel.IHasSfListView View { get; set; } = null;
        /// <summary>
        /// Scrolls the main list to the service whenever that list exists. The custom-service list
        /// is scrolled only while IsCheckListVisible is true.
        /// </summary>
        private void ScrollToItem(Models.Zenvivan.Dashboard.Service selService)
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
        #endregion
    }
}
