/*
 * Drives a documents screen that shows a strip of service tabs and the document list for the
 * selected service. GetData resets the selection to the "all" tab (id 0), builds that tab, then
 * loads the services and the documents behind a loading dialog. Tapping a service tab stores its
 * DPR_N_ID, reloads the documents, recolors the tabs and scrolls the tab list to it. Document
 * commands hand their work to BusinessLogic and switch themselves off while it runs. Attaching a
 * file stores the target document, sets _isAPIInProgress so GetData does nothing meanwhile, and
 * clears the flag when the picker closes or the upload call returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Forms;
using Syncfusion.ListView.XForms;

using Rg.Plugins.Popup.Contracts;
using Acr.UserDialogs;
using System.Windows.Input;

using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Models.Common;
using SollaRia.Utils;
using SollaRia.Helpers;
using SollaRia.i18n;

namespace SollaRia.ViewModels
{
    public class DocsViewModel : BaseViewModel
    {
        #region Variables
        /// <summary>
        /// Set to true when the file picker opens and back to false in OnClosePickFile or after the
        /// upload. While it is true, GetData skips its reset and reload.
        /// </summary>
        public bool _isAPIInProgress = false;
        /// <summary>
        /// Holds the document chosen in OnTapChecklistOpenFilePopup until
        /// OnSuccessPickChecklistFileAsync uploads FileToUpload against it.
        /// </summary>
        public Document DocToUpload = new Document();
        public object FileToUpload;
        /// <summary>
        /// 0 means the "all" tab, because BuildAllServiceTab gives that tab DPR_N_ID 0.
        /// </summary>
        private long _selectedDprNId = 0;

        private ObservableCollection<Service> _allServices = new ObservableCollection<Service>();
        /// <summary>
        /// Built by BuildAllServiceTab and inserted at index 0 of AllServices after each service
        /// load.
        /// </summary>
        private Service allServiceTab = new Service();

        /// <summary>
        /// Assigned from outside and passed to the upload call in OnSuccessPickChecklistFileAsync.
        /// </summary>
        public Page CurrentPage;

        private ObservableCollection<Document> _docsList = new ObservableCollection<Document>();
        #endregion

        #region Properties
        public long SelectedDprNId
        {
            get { return _selectedDprNId; }
            set
            {
                SetProperty(ref _selectedDprNId, value);
            }
        }
        public ObservableCollection<Service> AllServices
        {
            get { return _allServices; }
            set
            {
                SetProperty(ref _allServices, value);
            }
        }
        public Service AllServiceTab
        {
            get { return allServiceTab; }
            set
            {
                SetProperty(ref allServiceTab, value);
            }
        }
        public ObservableCollection<Document> AllDocs
        {
            get { return _docsList; }
            set
            {
                SetProperty(ref _docsList, value);
            }
        }
        #endregion

        #region Commands
        public ICommand OnTapServiceCommand { get; }
        bool _canTapServiceCommand = true;
        /// <summary>
        /// Each CanInitiate helper stores its flag and calls ChangeCanExecute, so bound controls
        /// follow the flag. Handlers pass false before their work and true after it, so a second
        /// tap is ignored until the first one finishes. The cast needs the command to be a
        /// Command&lt;T&gt; with the matching T.
        /// </summary>
        private void CanInitiateOnTapService(bool value)
        {
            _canTapServiceCommand = value;
            ((Command<Service>)OnTapServiceCommand).ChangeCanExecute();
        }
        public ICommand OnTapChecklistInfoCommand { get; }
        bool _canTapChecklistInfoCommand = true;
        private void CanInitiateOnTapChecklistInfo(bool value)
        {
            _canTapChecklistInfoCommand = value;
            ((Command<Document>)OnTapChecklistInfoCommand).ChangeCanExecute();
        }
        public ICommand OnTapViewDocCommand { get; }
        bool _canTapViewDocCommand = true;
        private void CanInitiateOnTapViewDoc(bool value)
        {
            _canTapViewDocCommand = value;
            ((Command<Document>)OnTapViewDocCommand).ChangeCanExecute();
        }
        public ICommand OnTapChecklistCommentsCommand { get; }
        bool _canTapChecklistCommentsCommand = true;
        private void CanInitiateOnTapChecklistComments(bool value)
        {
            _canTapChecklistCommentsCommand = value;
            ((Command<Document>)OnTapChecklistCommentsCommand).ChangeCanExecute();
        }
        public ICommand OnTapAttachPhotoCommand { get; }
        bool _canTapOnTapAttachPhotoCommand = true;
        private void CanInitiateOnTapChecklistAttachPhoto(bool value)
        {
            _canTapOnTapAttachPhotoCommand = value;
            ((Command<Document>)OnTapAttachPhotoCommand).ChangeCanExecute();
        }
        public ICommand OnTapUploadDocCommand { get; }
        bool _canTapUploadDocCommand = true;
        private void CanInitiateOnTapUploadDoc(bool value)
        {
            _canTapUploadDocCommand = value;
            ((Command<Document>)OnTapUploadDocCommand).ChangeCanExecute();
        }
        #endregion

        #region Constructors
        public DocsViewModel(INavigation navigation
            , IUserDialogs dialogs
            , IPopupNavigation popupNavigation
            )
        {
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            // Each command's canExecute returns the flag field of the same name, so the
            // CanInitiate helpers are the only thing that turns a command on or off.
            OnTapServiceCommand = new Command<Service>(async (selectedService) => { await OnTapService(selectedService); }, (selectedService) => { return _canTapServiceCommand; });
            OnTapChecklistInfoCommand = new Command<Document>(async (selectedChecklist) => { await OnTapChecklistInfo(selectedChecklist); }, (selectedChecklist) => { return _canTapChecklistInfoCommand; });
            OnTapViewDocCommand = new Command<Document>(async (selectedChecklist) => { await OnTapViewDoc(selectedChecklist); }, (selectedChecklist) => { return _canTapViewDocCommand; });
            OnTapChecklistCommentsCommand = new Command<Document>(async (selectedChecklist) => { await OnTapChecklistComments(selectedChecklist); }, (selectedChecklist) => { return _canTapChecklistCommentsCommand; });
            OnTapAttachPhotoCommand = new Command<Document>(async (selectedChecklist) => { await OnTapChecklistOpenFilePopup(selectedChecklist); }, (selectedChecklist) => { return _canTapOnTapAttachPhotoCommand; });
        }
        #endregion

        #region Events Methods

        private async Task OnTapService(Service selectedService)
        {
            CanInitiateOnTapService(false);
            AppCenterUtils.TrackEvent(
                "DocsViewModel.OnTapService",
                new Dictionary<string, string>
                    {
                        { "selectedService?.DPR_N_ID", selectedService?.DPR_N_ID.ToString() },
                        { "selectedService?.TPAB_CH_LIBELLE", selectedService?.TPAB_CH_LIBELLE.ToString()},
                    }
                );

            // SelectedDprNId must be set before the reload, because GetListChecklistAsync filters
            // by it.
            SelectedDprNId = selectedService.DPR_N_ID;

            await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetListChecklistAsync);
            // changeCurrentService only queues its work on the main thread, so this await finishes
            // before the tabs are actually recolored.
            await changeCurrentService(selectedService);
            CanInitiateOnTapService(true);
        }

        #endregion
        private async Task changeCurrentService(Service selectedService)
        {
            // Recoloring bound items and scrolling the list view are UI work, so they are queued
            // on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Select is used for its side effect, and ToList forces it to run. With selected
                // id 3, tab 3 gets a dark background and white text, and every other tab, the
                // "all" tab included, gets a white background and dark text.
                AllServices.
                        Where((s) => s.DPR_N_ID != selectedService.DPR_N_ID).
                        Select((s) => { s.TextColor = "#1A1A1A"; s.BackgroundColor = "#FFFFFF"; return s; }).ToList();
                AllServices.
                        Where((s) => s.DPR_N_ID == selectedService.DPR_N_ID).
                        Select((s) => { s.TextColor = "#FFFFFF"; s.BackgroundColor = "#1A1A1A"; return s; }).ToList();
                // A new collection instance makes SetProperty raise a change for AllServices, so
                // the binding picks up the recolored items.
                AllServices = new ObservableCollection<Service>(AllServices);

                AppCenterUtils.TrackEvent(
                "DocsViewModel.changeCurrentService ScrollToItem",
                new Dictionary<string, string>
                    {
                        { "selectedService?.DPR_N_ID", selectedService?.DPR_N_ID.ToString() },
                    }
                );
                ScrollToItem(selectedService);

            });
        }
        /// <summary>
        /// Set by the page to expose its SfListView. While it is null, ScrollToItem does nothing.
        /// </summary>
        public IHasSfListView View { get; set; }

        void ScrollToItem(Service selService)
        {
            // MakeVisible scrolls only as far as needed to bring the tab into view, and false
            // turns off the animation.
            if (View != null && View?.SfListview != null)
            {
                View?.SfListview?
                .ScrollTo(selService,
                    Syncfusion.ListView.XForms.ScrollToPosition.MakeVisible,
                    false);
            }
        }
        #region Methods
        /// <summary>
        /// The loading task is started but not awaited, so GetData returns before any data arrives.
        /// </summary>
        public void GetData()
        {

            if (!_isAPIInProgress)
            {
                SelectedDprNId = 0;
                AppPostAndGetApiRequestUtils.GetData(UserDialogs.Instance, AppResource.LOADING_MSG, GetDataAsync);
            }
        }

        /// <summary>
        /// BuildAllServiceTab must finish first, because GetChecklistServices inserts AllServiceTab
        /// and colors it by SelectedDprNId. Both loaders always return 0, so the sum is 0.
        /// </summary>
        private async Task<double> GetDataAsync()
        {
            await BuildAllServiceTab();
            double resultGetCommonListServices = await GetChecklistServices();
            AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string> { { "await GetCommonListServices()", resultGetCommonListServices.ToString() } });
            double resultGetListChecklistAsync = await GetListChecklistAsync();
            AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string> { { "await GetListChecklistAsync()", resultGetListChecklistAsync.ToString() } });
            return resultGetCommonListServices + resultGetListChecklistAsync;
        }
        #endregion
        public async Task<double> GetChecklistServices()
        {
            try
            {
                // If the call returns null, the ObservableCollection constructor throws, and the
                // catch handles it. AllServices is then left as it was.
                List<Service> list = await BusinessLogic.SharedInstance().GetChecklistServices(true);
                AllServices = new ObservableCollection<Service>(list);
                if (AllServices != null)
                {
                    if (AllServices.Count > 0)
                    {

                        foreach (var v in AllServices)
                        {
                            v.ImageIcon = "resource://SollaRia.Resources." + v.PAB_CH_IMAGE_SVG;
                            // The selected tab gets a dark background with white text. All other
                            // tabs get the reverse.
                            v.TextColor = v.DPR_N_ID == SelectedDprNId ? "#FFFFFF" : "#1A1A1A";
                            v.BackgroundColor = v.DPR_N_ID == SelectedDprNId ? "#1A1A1A" : "#FFFFFF";
                        }
                        AllServices = new ObservableCollection<Service>(AllServices);
                    }
                    // Inserted after the recoloring loop, so the "all" tab keeps the colors from
                    // BuildAllServiceTab. It is added even when no services come back.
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
                // The initializer colors are replaced right after by the selection check, so they
                // count only as defaults.
                AllServiceTab = new Service()
                {
                    WidthSize = 100,

                    DPR_N_ID = 0,
                    TPAB_CH_LIBELLE = AppResource.COMMON_SERVICE_ALL,
                    CachedImageSrc = "document",
                    BackgroundColor = "#1A1A1A",
                    TextColor = "#FFFFFF",
                    Avancement = 100,
                    PAB_CH_PROGRESS_BAR = false
                };
                // With SelectedDprNId 0 the "all" tab is drawn selected, dark with white text. Any
                // other id draws it white with dark text.
                AllServiceTab.BackgroundColor = AllServiceTab.DPR_N_ID == SelectedDprNId ? "#1A1A1A" : "#FFFFFF";
                AllServiceTab.TextColor = AllServiceTab.DPR_N_ID == SelectedDprNId ? "#FFFFFF" : "#1A1A1A";
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            return 0;
        }
        #region Methods Events
        private async Task OnTapChecklistInfo(Document selectedChecklist)
        {
            CanInitiateOnTapChecklistInfo(false);
            // BusinessLogic handles all of the info display, and this handler only guards against
            // repeated taps.
            await BusinessLogic.SharedInstance().OnTapChecklistInfo(selectedChecklist);
            CanInitiateOnTapChecklistInfo(true);
        }
        private async Task OnTapViewDoc(Document selectedChecklist)
        {
            CanInitiateOnTapViewDoc(false);
            AppCenterUtils.TrackEvent(
                "DocsViewModel.OnTapViewDoc",
                new Dictionary<string, string>
                    {
                        { "selectedChecklist?.LTD_N_ID", selectedChecklist?.LTD_N_ID.ToString() },
                    }
                );

            // Navigation is passed so that BusinessLogic can open the document view.
            await BusinessLogic.SharedInstance().OnTapChecklistViewDoc(Navigation, selectedChecklist);
            CanInitiateOnTapViewDoc(true);
        }

        private async Task OnTapChecklistComments(Document selectedChecklist)
        {
            CanInitiateOnTapChecklistComments(false);
            await BusinessLogic.SharedInstance().OnTapChecklistComments(selectedChecklist);
            CanInitiateOnTapChecklistComments(true);
        }

        private async Task OnTapChecklistOpenFilePopup(Document selectedChecklist)
        {
            CanInitiateOnTapChecklistAttachPhoto(false);
            AppCenterUtils.TrackEvent("DocsViewModel.OnTapChecklistOpenFilePopup");
            // The document is stored for the upload, and the flag is raised before the picker
            // opens. OnSuccessPickFile and OnClosePickFile are passed as callbacks.
            DocToUpload = selectedChecklist;
            _isAPIInProgress = true;
            await BusinessLogic.SharedInstance().OnTapChecklistOpenFilePopup(OnSuccessPickFile, OnClosePickFile);
            // Only the popup call is awaited here. The upload itself starts later through
            // OnSuccessPickFile.
            CanInitiateOnTapChecklistAttachPhoto(true);
        }
        #endregion
        /// <summary>
        /// Loads the documents for SelectedDprNId, where 0 is the "all" tab. It always returns 0,
        /// and on an exception AllDocs and HasNoMsg keep their previous values.
        /// </summary>
        public async Task<double> GetListChecklistAsync()
        {
            AppCenterUtils.TrackEvent("DocsViewModel.GetListChecklistAsync");

            try
            {
                List<Document> list =
                       await BusinessLogic.SharedInstance().GetListChecklist(SelectedDprNId, true);
                AllDocs = new ObservableCollection<Document>(list);
                // HasNoMsg is true only when the service returns an empty list.
                HasNoMsg = list.Count == 0;

            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            return 0;
        }

        /// <summary>
        /// Stores the picked file for OnSuccessPickChecklistFileAsync and starts that method behind
        /// a loading dialog without awaiting it. _isAPIInProgress stays true until the upload call
        /// returns.
        /// </summary>
        public void OnSuccessPickFile(object file)
        {
            FileToUpload = file;
            AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, OnSuccessPickChecklistFileAsync);
        }

        public void OnClosePickFile()
        {
            AppCenterUtils.TrackEvent("DocsViewModel.OnClosePickFile");
            // Clears the flag so that GetData can reload again.
            _isAPIInProgress = false;
        }
        private async Task<double> OnSuccessPickChecklistFileAsync()
        {
            AppCenterUtils.TrackEvent("DocsViewModel.OnSuccessPickChecklistFileAsync", new Dictionary<string, string> { { "DocToUpload?.LTD_N_ID", DocToUpload?.LTD_N_ID.ToString() } });
            await BusinessLogic.SharedInstance().OnSuccessPickChecklistFile(CurrentPage, DocToUpload, FileToUpload);
            // Reset only after the upload call completes, so GetData cannot reload while the
            // upload runs.
            _isAPIInProgress = false;
            return 0;
        }
        #region Interface
        /// <summary>
        /// Implemented by the page so that the view model can scroll the page's SfListView to a
        /// service tab.
        /// </summary>
        public interface IHasSfListView
        {
            SfListView SfListview { get; }
        }
        /// <summary>
        /// Exposes the View slot through which a page hands its IHasSfListView to the view model.
        /// </summary>
        public interface IHasSfListViewModelForDocuments
        {
            IHasSfListView View { get; set; }
        }
        #endregion
    }
}
