/*
 * Runs a tabbed moves screen: an overview tab that lists operations and the steps of a tapped
 * operation, a checklist tab that lists services and their documents, and a valued-inventory tab.
 * On that tab, tapping an operation leads to currency, then valorisation method, then precious
 * items. Data arrives two ways. BusinessLogic calls are given this object and call back into the
 * onReturn methods. AppPostAndGetApiRequestUtils helpers are handed a request delegate and a
 * success delegate. The taps share state through SelectedOperation, SelectedOperationId,
 * SelectedCurrency, SelectedValorisationMethod and Settings values such as VinNid, so the currency
 * and method taps must happen in order before the inventory update is posted. Each tap command is
 * disabled while its handler runs so repeated taps cannot start it twice.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Common;
using SollaRia.Models.Zenvivan.Common;
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Models.Zenvivan.ServiceMove;
using SollaRia.Models.Local;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views.Popups;
using SollaRia.Views.ServiceMove;
using Plugin.Media;
using Rg.Plugins.Popup.Contracts;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.TabView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels
{
    /// <summary>
    /// Acts as the listener that BusinessLogic calls back: LoadOperationList,
    /// GetValorizedInventorybyOperation and ChangeCurrentService pass this object, and the results
    /// come back through onReturnOperationCommon, onReturnSummaryList and onReturnCheckList.
    /// </summary>
    public class MovesListViewModel : BaseViewModel, OperationCommon.OperationCommonListener, FileRoomItems.GetSummaryListListener, Document.GetDocumentListListener
    {
        private IApiService _apiService;
        private bool isValuedInventoryPage;
        /// <summary>
        /// Constructor flag. When true, GetData skips the first operation load, and switching to
        /// the valued-inventory tab reselects the operation stored in Settings.SelectedOperationId.
        /// It is also passed to every OnLoadOperationList call.
        /// </summary>
        private bool isSubmitValorisedInventorySuccess;
        /// <summary>
        /// Host page handed to the confirmation popup, the add and edit precious item pages, and
        /// the checklist upload. It is assigned from outside after construction.
        /// </summary>
        public ContentPage CurrentPage;
        /// <summary>
        /// Tab control whose current title drives the branching in OnTapOperation,
        /// ChangeCurrentService, ScrollToItem and the tab-change handler. It must be assigned
        /// before any of those run.
        /// </summary>
        public SfTabView SfTabViewMoves;
        /// <summary>
        /// Last tapped or restored operation. The step request, the inventory fetch and the summary
        /// callback all read it to re-highlight or query the same operation.
        /// </summary>
        private Operation SelectedOperation;

        /// <summary>
        /// Builds every command first, then starts GetData without awaiting it, so the lists fill
        /// in after the constructor has returned.
        /// </summary>
        public MovesListViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService, bool isSuccess = false)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            _ = Settings.FamsNId;
            isSubmitValorisedInventorySuccess = isSuccess;

            // The can-execute flag for this command is toggled inside OnTapOperation itself, not
            // in this lambda.
            OnTapOperationCommand = new Command<Operation>(async (Operation selectedOperation) =>
            {
                await OnTapOperation(selectedOperation);
            }, selectedOperation => _canTapOperationCommand);

            // Disables the command before the null check and re-enables it on the null path too,
            // so a null tap never leaves the button stuck disabled.
            OnTapValuedOperationCommand = new Command(async (selectedoperation) =>
            {
                CanInitiateOnTapValuedOperation(false);
                if (selectedoperation == null)
                {
                    CanInitiateOnTapValuedOperation(true);
                    return;
                }

                await GetValorizedInventorybyOperation((Operation)selectedoperation);
                CanInitiateOnTapValuedOperation(true);
            }, arg => _canTapValuedOperationCommand);

            // Same guard pattern as the valued-operation command. The parameter arrives as object
            // and is cast, so the binding must supply a ValInventoryCurrencyModel.
            OnTapCurrencyCommand = new Command(async (currency) =>
            {
                CanInitiateOnTapCurrency(false);
                if (currency == null)
                {
                    CanInitiateOnTapCurrency(true);
                    return;
                }
                await OnTapCurrency((ValInventoryCurrencyModel)currency);
                CanInitiateOnTapCurrency(true);
            }, arg => _canTapCurrencyCommand);

            // OnTapValorisationMethod toggles this same flag itself, so the command is already
            // re-enabled when that call returns, before the wrapper's own re-enable runs.
            OnTapValorisationMethodCommand = new Command(async (valorisationmethod) =>
            {
                CanInitiateOnTapValorisationMethod(false);
                if (valorisationmethod == null)
                {
                    CanInitiateOnTapValorisationMethod(true);
                    return;
                }
                await OnTapValorisationMethod((ValorisationMethod)valorisationmethod);
                CanInitiateOnTapValorisationMethod(true);
            }, arg => _canTapValorisationMethodCommand);

            // These typed commands leave the disabling to the handler they call; each handler
            // flips its own flag around its work.
            OnTapOptionEditCommand = new Command<ItemFile>(async (ItemFile selectedItemFile) =>
            {
                await OnTapOptionEdit(selectedItemFile);
            }, selectedItemFile => _canTapOptionEditCommand);

            OnTapOptionDeleteCommand = new Command<ItemFile>(async (ItemFile selectedItemFile) =>
            {
                await OnTapOptionDelete(selectedItemFile);
            }, selectedItemFile => _canTapOptionDeleteCommand);

            OnTapChecklistInfoCommand = new Command<Document>(async (Document selectedChecklist) =>
            {
                await OnTapChecklistInfo(selectedChecklist);
            }, selectedChecklist => _canTapChecklistInfoCommand);

            OnTapViewDocCommand = new Command<Document>(async (Document selectedChecklist) =>
            {
                await OnTapViewDoc(selectedChecklist);
            }, selectedChecklist => _canTapViewDocCommand);

            OnTapChecklistCommentsCommand = new Command<Document>(async (Document selectedChecklist) =>
            {
                await OnTapChecklistComments(selectedChecklist);
            }, selectedChecklist => _canTapChecklistCommentsCommand);

            OnTapAttachPhotoCommand = new Command<Document>(async (Document selectedChecklist) =>
            {
                await OnTapChecklistOpenFilePopup(selectedChecklist);
            }, selectedChecklist => _canTapOnTapAttachPhotoCommand);

            OnTapServiceCommand = new Command<Service>(async (Service selectedService) =>
            {
                await OnTapService(selectedService);
            }, selectedService => _canTapServiceCommand);

            // Not awaited because GetData is async void; the constructor cannot wait for the
            // network loads.
            GetData();

        }

    #region properties

        private ObservableCollection<Operation> _allOperations = new ObservableCollection<Operation>();
        private long _selectedOperationId;
        /// <summary>
        /// Id of the tapped operation. GetRequestGetListOperationSteps and
        /// GetRequestGetVIByOPeration read it when they build their requests.
        /// </summary>
        public long SelectedOperationId { get => _selectedOperationId; set => SetProperty(ref _selectedOperationId, value); }
        public ObservableCollection<Operation> AllOperations { get => _allOperations; set => SetProperty(ref _allOperations, value); }

        private ObservableCollection<ValorisationMethod> _allValorisationMethods = new ObservableCollection<ValorisationMethod>();
        /// <summary>
        /// Starts as an empty instance rather than null, so PostRequestUpdateValorisedInvetory can
        /// read its fields even before a method has been tapped.
        /// </summary>
        private ValorisationMethod selectedValMethod = new ValorisationMethod();

        public ObservableCollection<ValorisationMethod> AllValorisationMethods { get => _allValorisationMethods; set => SetProperty(ref _allValorisationMethods, value); }
        public ValorisationMethod SelectedValorisationMethod { get => selectedValMethod; set => SetProperty(ref selectedValMethod, value); }

        private ObservableCollection<ItemFile> allpreciousitems = new ObservableCollection<ItemFile>();
        public ObservableCollection<ItemFile> AllPreciousItems { get => allpreciousitems; set => SetProperty(ref allpreciousitems, value); }

        private ObservableCollection<ValInventoryCurrencyModel> allcurrencies = new ObservableCollection<ValInventoryCurrencyModel>();
        /// <summary>
        /// Holds the short text of the tapped currency. It is sent as praiseDegree in the inventory
        /// update body and stays empty until a currency is tapped.
        /// </summary>
        private string selectedCurrency = string.Empty;

        public ObservableCollection<ValInventoryCurrencyModel> AllCurrenciesForValInventory { get => allcurrencies; set => SetProperty(ref allcurrencies, value); }
        public string SelectedCurrency { get => selectedCurrency; set => SetProperty(ref selectedCurrency, value); }
        public ItemFile SelectedItemFile { get => _selectedItemFile; set => SetProperty(ref _selectedItemFile, value); }

        private ItemFile _selectedItemFile = new ItemFile();
        /// <summary>
        /// Shows the currency list. GetData and GetValorizedInventorybyOperation set it opposite to
        /// CanShowSummary; onReturnOperationCommon takes both from the server, and
        /// ResetValueForValuedInventory clears both.
        /// </summary>
        private bool canselectCurrency = true;
        public bool CanselectCurrency { get => canselectCurrency; set => SetProperty(ref canselectCurrency, value); }


        private bool canshowsummary = false;
        public bool CanShowSummary { get => canshowsummary; set => SetProperty(ref canshowsummary, value); }

        private ObservableCollection<FileRoomItems> _allRoomSummary = new ObservableCollection<FileRoomItems>();
        public ObservableCollection<FileRoomItems> AllRoomSummary { get => _allRoomSummary; set => SetProperty(ref _allRoomSummary, value); }


        public ICommand OnTapOperationCommand { get; }
        bool _canTapOperationCommand = true;
        /// <summary>
        /// Each CanInitiate helper sets a flag and calls ChangeCanExecute so bound controls query
        /// CanExecute again. The cast works because every command is built as Command or
        /// Command&lt;T&gt;, which derives from Command.
        /// </summary>
        void CanInitiateOnTapOperation(bool value)
        {
            _canTapOperationCommand = value;
            ((Command)OnTapOperationCommand).ChangeCanExecute();
        }

        /// <summary>
        /// Steps of the tapped operation. The whole collection is replaced when
        /// OnRequestGetListOperationStepsSuccess or onReturnOperationCommon delivers data.
        /// </summary>
        private ObservableCollection<OperationStep> _allMoves = new ObservableCollection<OperationStep>();
        public ObservableCollection<OperationStep> AllMoves { get => _allMoves; set => SetProperty(ref _allMoves, value); }

        private ObservableCollection<Service> _allServices = new ObservableCollection<Service>();
        private Service allServiceTab = new Service();
        public ObservableCollection<Service> AllServices { get => _allServices; set => SetProperty(ref _allServices, value); }
        public Service AllServiceTab { get => allServiceTab; set => SetProperty(ref allServiceTab, value); }

        /// <summary>
        /// Stays 0 until a service is tapped. onReturnCheckList uses 0 to decide whether the
        /// checklist visibility may still change.
        /// </summary>
        private long _selectedDprNId;
        public long SelectedDprNId { get => _selectedDprNId; set => SetProperty(ref _selectedDprNId, value); }

        private ObservableCollection<Document> _docsList = new ObservableCollection<Document>();
        public ObservableCollection<Document> AllDocs { get => _docsList; set => SetProperty(ref _docsList, value); }

        /// <summary>
        /// Document picked for an attachment. It is set before the file picker opens and read later
        /// by the upload step, so it must outlive the picker callback.
        /// </summary>
        public Document DocToUpload = new Document();
        private bool _isCheckListVisible = false;
        public bool IsCheckListVisible { get => _isCheckListVisible; set => SetProperty(ref _isCheckListVisible, value); }

        private bool _isSubmittedValuedInventory = true;
        public bool IsValuedInventoryUnsubmitted { get => _isSubmittedValuedInventory; set => SetProperty(ref _isSubmittedValuedInventory, value); }

        /// <summary>
        /// Switched between the selected and unselected tab colours by
        /// SelectionChangedSfTabViewMoves.
        /// </summary>
        private Color _valuedInventoryTabTxtColor = Constants.SfTabTextColorUnselected;

        public Color ValuedInventoryTabTxtColor { get => _valuedInventoryTabTxtColor; set => SetProperty(ref _valuedInventoryTabTxtColor, value); }

        public ICommand OnTapValuedOperationCommand { get; }
        bool _canTapValuedOperationCommand = true;
        void CanInitiateOnTapValuedOperation(bool value)
        {
            _canTapValuedOperationCommand = value;
            ((Command)OnTapValuedOperationCommand).ChangeCanExecute();
        }

        public ICommand OnTapCurrencyCommand { get; }
        bool _canTapCurrencyCommand = true;
        void CanInitiateOnTapCurrency(bool value)
        {
            _canTapCurrencyCommand = value;
            ((Command)OnTapCurrencyCommand).ChangeCanExecute();
        }

        public ICommand OnTapValorisationMethodCommand { get; }
        bool _canTapValorisationMethodCommand = true;
        void CanInitiateOnTapValorisationMethod(bool value)
        {
            _canTapValorisationMethodCommand = value;
            ((Command)OnTapValorisationMethodCommand).ChangeCanExecute();
        }

        public ICommand OnTapOptionEditCommand { get; }
        bool _canTapOptionEditCommand = true;
        void CanInitiateOnTapOptionEdit(bool value)
        {
            _canTapOptionEditCommand = value;
            ((Command)OnTapOptionEditCommand).ChangeCanExecute();
        }

        public ICommand OnTapOptionDeleteCommand { get; }
        bool _canTapOptionDeleteCommand = true;
        void CanInitiateOnTapOptionDelete(bool value)
        {
            _canTapOptionDeleteCommand = value;
            ((Command)OnTapOptionDeleteCommand).ChangeCanExecute();
        }

        public ICommand OnTapServiceCommand { get; }
        bool _canTapServiceCommand = true;
        void CanInitiateOnTapService(bool value)
        {
            _canTapServiceCommand = value;
            ((Command)OnTapServiceCommand).ChangeCanExecute();
        }

        public ICommand OnTapChecklistInfoCommand { get; }
        bool _canTapChecklistInfoCommand = true;
        void CanInitiateOnTapChecklistInfo(bool value)
        {
            _canTapChecklistInfoCommand = value;
            ((Command)OnTapChecklistInfoCommand).ChangeCanExecute();
        }

        public ICommand OnTapViewDocCommand { get; }
        bool _canTapViewDocCommand = true;
        void CanInitiateOnTapViewDoc(bool value)
        {
            _canTapViewDocCommand = value;
            ((Command)OnTapViewDocCommand).ChangeCanExecute();
        }

        public ICommand OnTapChecklistCommentsCommand { get; }
        bool _canTapChecklistCommentsCommand = true;
        void CanInitiateOnTapChecklistComments(bool value)
        {
            _canTapChecklistCommentsCommand = value;
            ((Command)OnTapChecklistCommentsCommand).ChangeCanExecute();
        }

        public ICommand OnTapAttachPhotoCommand { get; }
        bool _canTapOnTapAttachPhotoCommand = true;
        void CanInitiateOnTapChecklistAttachPhoto(bool value)
        {
            _canTapOnTapAttachPhotoCommand = value;
            ((Command)OnTapAttachPhotoCommand).ChangeCanExecute();
        }

        /// <summary>
        /// File handed back by the picker. OnSuccessPickChecklistFileAsync reads it afterwards, so
        /// the two steps share it through this field.
        /// </summary>
        public object FileToUpload;

    #endregion properties

    #region callbacks

        /// <summary>
        /// Unless the screen opens after a successful submission, it shows the summary, hides the
        /// currency list and loads operations for the overview tab. Services and the checklist load
        /// in every case.
        /// </summary>
        private async void GetData()
        {
            if (!isSubmitValorisedInventorySuccess)
            {
                CanselectCurrency = false;
                CanShowSummary = true;
                OnPropertyChanged(nameof(CanShowSummary));
                OnPropertyChanged(nameof(CanselectCurrency));
                string tabTitle = AppResource.MOVES_LIST_OVERVIEW;
                await LoadOperationList(tabTitle);
            }

            await LoadServiceAndCheckList();
        }

        /// <summary>
        /// Replaces four collections and both flags from one response. Each list in data must be
        /// non-null, because the ObservableCollection constructor throws on a null collection.
        /// </summary>
        public void onReturnOperationCommon(OperationCommon data)
        {
            AllOperations = new ObservableCollection<Operation>(data.operationList);
            AllMoves = new ObservableCollection<OperationStep>(data.operationStepList);
            AllCurrenciesForValInventory = new ObservableCollection<ValInventoryCurrencyModel>(data.currencyList);
            AllRoomSummary = new ObservableCollection<FileRoomItems>(data.summaryList);
            CanselectCurrency = data.showCurrencyList;
            CanShowSummary = data.showSummaryList;
            OnPropertyChanged(nameof(CanShowSummary));
            OnPropertyChanged(nameof(CanselectCurrency));
        }

        /// <summary>
        /// Replaces services and documents only when a response arrives; a null response keeps the
        /// current lists and visibility.
        /// </summary>
        public async Task LoadServiceAndCheckList()
        {
            // The first argument is 0 here, not SelectedDprNId, so this load is not tied to the
            // tapped service.
            var response = await BusinessLogic.SharedInstance().OnLoadGetServiceAndCheckList(PopupNavigation, Dialogs, 0, false, false);
            if (response != null)
            {
                AllServices = new ObservableCollection<Service>(response.serviceList);
                IsCheckListVisible = response.hasCheckList;
                AllDocs = new ObservableCollection<Document>(response.checkList);
            }
        }

        /// <summary>
        /// Passes the stored Settings.SelectedOperationId and the tab title to BusinessLogic, which
        /// reports back through onReturnOperationCommon rather than through a return value.
        /// </summary>
        public async Task LoadOperationList(string currentTabTitle)
        {
            await BusinessLogic.SharedInstance().OnLoadOperationList(this, PopupNavigation, Dialogs, Settings.SelectedOperationId, isSubmitValorisedInventorySuccess, false, currentTabTitle);
        }

        /// <summary>
        /// Stores the id and the operation before the request, because
        /// GetRequestGetListOperationSteps reads both. The tab title decides what happens: the
        /// overview tab fetches steps, the valued-inventory tab only highlights, and any other tab
        /// does nothing.
        /// </summary>
        async Task OnTapOperation(Operation selectedOperation)
        {
            CanInitiateOnTapOperation(false);
            SelectedOperationId = selectedOperation.OPE_N_ID;
            SelectedOperation = selectedOperation;
            string currentTabTitle = SFUtils.GetCurrentTabTitle(SfTabViewMoves);
            if (AppResource.MOVES_LIST_OVERVIEW.Equals(currentTabTitle))
            {
                await AppPostAndGetApiRequestUtils.GetDataList<OperationStep>(PopupNavigation, true, Dialogs, AppResource.LOADING_MSG, GetRequestGetListOperationSteps, OnRequestGetListOperationStepsSuccess, true);
            }
            else if (!AppResource.TAB_LIST_CHECKLIST.Equals(currentTabTitle))
            {
                if (AppResource.MOVES_LIST_VALUED_INVENTORY.Equals(currentTabTitle))
                {
                    SelectOperationTap(selectedOperation);
                }
            }
            CanInitiateOnTapOperation(true);
        }

        /// <summary>
        /// Highlights one operation. The LINQ Select calls only change state because ToList forces
        /// them to run. The collection is then rebuilt so the list redraws with the new colours.
        /// </summary>
        public void SelectOperationTap(Operation selectedOperation)
        {
            AppCenterUtils.TrackTriggerEvent(this, null, null);
            Device.BeginInvokeOnMainThread(() =>
            {

                // With a null argument the ?. comparison yields null, which is unequal to every
                // id, so all operations take the unselected colours and none is highlighted.
                AllOperations.Where((s) => s.OPE_N_ID != selectedOperation?.OPE_N_ID).Select((s) =>
                {
                    s.TextColor = "#1A1A1A";
                    s.BackgroundColor = "#FFFFFF";
                    return s;
                }).ToList();

                AllOperations.Where((s) => s.OPE_N_ID == selectedOperation?.OPE_N_ID).Select((s) =>
                {
                    s.TextColor = "#FFFFFF";
                    s.BackgroundColor = "#1A1A1A";
                    return s;
                }).ToList();

                // A new collection instance is assigned because changing item properties alone
                // raises no collection change for the list.
                AllOperations = new ObservableCollection<Operation>(AllOperations);
                OnPropertyChanged(nameof(AllOperations));
                ScrollToItem(selectedOperation);
            });
        }

        /// <summary>
        /// Highlights the operation before the request is sent. The helper calls this delegate,
        /// then passes the response to OnRequestGetListOperationStepsSuccess.
        /// </summary>
        public async Task<ApiResponseBase<List<OperationStep>>> GetRequestGetListOperationSteps()
        {
            AppCenterUtils.TrackTriggerEvent(this, null, null);
            SelectOperationTap(SelectedOperation);
            //get move steps list and load it
            return await _apiService.GetListOperationSteps(SelectedOperationId);
        }

        /// <summary>
        /// Returns the step count to the helper. For example, a response with 4 steps yields 4 and
        /// fills AllMoves with those 4.
        /// </summary>
        public async Task<double> OnRequestGetListOperationStepsSuccess(ApiResponseBase<List<OperationStep>> data)
        {
            int dataCount = data.Result.Count;
            AllMoves = new ObservableCollection<OperationStep>(data.Result);
            return dataCount;
        }

        /// <summary>
        /// Handles a tab change. The valued-inventory tab colours its title, reloads operations and
        /// can restore the stored operation. The checklist tab reloads services and returns early,
        /// leaving the tab colour untouched. Any other tab resets the colour and reloads
        /// operations. Any exception goes to HandleError.
        /// </summary>
        public async Task SelectionChangedSfTabViewMoves(object sender, EventArgs e)
        {
            try
            {
                string currentTabTitle = SFUtils.GetCurrentTabTitle(SfTabViewMoves);
                isValuedInventoryPage = false;
                if (AppResource.MOVES_LIST_VALUED_INVENTORY.Equals(currentTabTitle))
                {
                    AppCenterUtils.TrackTriggerEvent(this, null, null);
                    isValuedInventoryPage = true;
                    ValuedInventoryTabTxtColor = Constants.SfTabTextColorSelected;
                    await LoadOperationList(currentTabTitle);
                    if (isSubmitValorisedInventorySuccess)
                    {
                        // Searches AllOperations after the load. FirstOrDefault gives null when no
                        // operation matches the stored id, and the settings update and scroll are
                        // then skipped.
                        SelectedOperation = AllOperations.Where(c => c.OPE_N_ID == Settings.SelectedOperationId).FirstOrDefault();
                        if (SelectedOperation!=null)
                        {
                            Settings.VinNid = SelectedOperation.VIN_N_ID;
                            Settings.MoveSelectedVICurrency = SelectedOperation.CurrencySymbol;
                            ScrollToItem(SelectedOperation);
                        }
                    }
                }
                else
                {
                    if (currentTabTitle == AppResource.MOVES_LIST_CHECKLIST)
                    {
                        AppCenterUtils.TrackTriggerEvent(this, null, null);
                        await LoadServiceAndCheckList();
                        return;
                    }

                    AppCenterUtils.TrackTriggerEvent(this, null, null);
                    ValuedInventoryTabTxtColor = Constants.SfTabTextColorUnselected;
                    await LoadOperationList(currentTabTitle);

                }

            }
            catch (Exception error)
            {
                await Utils.Utils.HandleError(error);
            }
        }

        /// <summary>
        /// Hides both the currency list and the summary.
        /// </summary>
        public void ResetValueForValuedInventory()
        {
            CanselectCurrency = false;
            CanShowSummary = false;
        }

        /// <summary>
        /// Records the currency in Settings and in SelectedCurrency before loading the methods,
        /// because the later update body reads SelectedCurrency.
        /// </summary>
        async Task OnTapCurrency(ValInventoryCurrencyModel currencyType)
        {
            Settings.MoveSelectedVICurrency = currencyType.CurrencySymbol;
            RefreshSelectedCurrency(currencyType);
            SelectedCurrency = currencyType.CurrencyShortTxt;
            await AppPostAndGetApiRequestUtils.GetDataList<ValorisationMethod>(PopupNavigation, true, Dialogs, AppResource.LOADING_MSG, GetRequestMoveValorisationMethod, OnRequestMoveValorisationMethodSuccess, true);
        }

        public async Task<ApiResponseBase<List<ValorisationMethod>>> GetRequestMoveValorisationMethod()
        {
            return await _apiService.GetListValorisationMethods();
        }

        /// <summary>
        /// The number of methods decides where navigation goes. More than one opens the method
        /// chooser; exactly one skips the chooser and opens the items list; none leaves the user on
        /// this page. For example, 3 methods push MoveValorisationMethodsPage and 3 is returned.
        /// </summary>
        public async Task<double> OnRequestMoveValorisationMethodSuccess(ApiResponseBase<List<ValorisationMethod>> data)
        {
            int dataCount = data.Result.Count;
            AllValorisationMethods = new ObservableCollection<ValorisationMethod>(data.Result);
            if (AllValorisationMethods.Count > 1)//Go to next page where there are multiple valorisation
            {
                await Navigation?.PushAsync(new MoveValorisationMethodsPage(this), false);
            }
            else if (AllValorisationMethods.Count == 1)// if there is only one then direrct push on next page
            {
                await Navigation?.PushAsync(new AllPreciousItemsList(this), false);
            }
            return dataCount;
        }

        /// <summary>
        /// The three checklist handlers below share one shape: disable the command, log the tap,
        /// delegate to BusinessLogic, then re-enable.
        /// </summary>
        private async Task OnTapChecklistInfo(Document selectedChecklist)
        {
            CanInitiateOnTapChecklistInfo(false);
            AppCenterUtils.TrackTriggerEvent(this, null, null);
            await BusinessLogic.SharedInstance().OnTapChecklistInfo(selectedChecklist);
            CanInitiateOnTapChecklistInfo(true);

        }

        private async Task OnTapViewDoc(Document selectedChecklist)
        {
            CanInitiateOnTapViewDoc(false);
            AppCenterUtils.TrackTriggerEvent(this, null, null);
            await BusinessLogic.SharedInstance().OnTapChecklistViewDoc(Navigation, selectedChecklist);
            CanInitiateOnTapViewDoc(true);
        }

        private async Task OnTapChecklistComments(Document selectedChecklist)
        {
            CanInitiateOnTapChecklistComments(false);
            AppCenterUtils.TrackTriggerEvent(this, null, null);
            await BusinessLogic.SharedInstance().OnTapChecklistComments(selectedChecklist);
            CanInitiateOnTapChecklistComments(true);
        }

        /// <summary>
        /// Stores the document before the picker opens, because the picker reports back through
        /// OnSuccessPickFile, which only receives the file.
        /// </summary>
        private async Task OnTapChecklistOpenFilePopup(Document selectedChecklist)
        {
            CanInitiateOnTapChecklistAttachPhoto(false);
            AppCenterUtils.TrackTriggerEvent(this, null, null);
            DocToUpload = selectedChecklist;
            await BusinessLogic.SharedInstance().OnTapChecklistOpenFilePopup(OnSuccessPickFile, null);
            CanInitiateOnTapChecklistAttachPhoto(true);
        }

        /// <summary>
        /// Keeps the file in FileToUpload and starts the upload through the loading helper without
        /// awaiting it.
        /// </summary>
        public void OnSuccessPickFile(object file)
        {
            AppCenterUtils.TrackTriggerEvent(this, null, null);
            this.FileToUpload = file;
            AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, OnSuccessPickChecklistFileAsync);
        }

        /// <summary>
        /// Uploads the stored file against DocToUpload on CurrentPage. It always returns 0 to the
        /// helper.
        /// </summary>
        private async Task<double> OnSuccessPickChecklistFileAsync()
        {
            await BusinessLogic.SharedInstance().OnSuccessPickChecklistFile(CurrentPage, DocToUpload, FileToUpload);
            return 0;
        }

        /// <summary>
        /// Records the service id before ChangeCurrentService runs. From then on SelectedDprNId is
        /// non-zero, which freezes the checklist visibility in onReturnCheckList.
        /// </summary>
        private async Task OnTapService(Service selectedService)
        {
            CanInitiateOnTapService(false);
            AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string>() { { "selectedService?.DPR_N_ID", selectedService?.DPR_N_ID.ToString() }, { "selectedService?.TPAB_CH_LIBELLE", selectedService?.TPAB_CH_LIBELLE.ToString() } });
            SelectedDprNId = selectedService.DPR_N_ID;
            await ChangeCurrentService(selectedService);
            CanInitiateOnTapService(true);

        }

        /// <summary>
        /// Refetches the checklist for the service only on the checklist tab. On every tab it then
        /// highlights the service on the UI thread and rebuilds AllServices so the list redraws.
        /// </summary>
        public async Task ChangeCurrentService(Service selectedService)
        {
            string tabTitle = SFUtils.GetCurrentTabTitle(SfTabViewMoves);

            if (AppResource.TAB_LIST_CHECKLIST.Equals(tabTitle))
            {
                await BusinessLogic.SharedInstance().GetCheckList(PopupNavigation, Dialogs, selectedService.DPR_N_ID, false, false, this);
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                AllServices.Where((s) => s.DPR_N_ID != selectedService.DPR_N_ID).Select((s) =>
                {
                    s.TextColor = "#1A1A1A";
                    s.BackgroundColor = "#FFFFFF";
                    return s;
                }).ToList();

                AllServices.Where((s) => s.DPR_N_ID == selectedService.DPR_N_ID).Select((s) =>
                {
                    s.TextColor = "#FFFFFF";
                    s.BackgroundColor = "#1A1A1A";
                    return s;
                }).ToList();
                AllServices = new ObservableCollection<Service>(AllServices);
                ScrollToItem(selectedService);
            });
        }


        /// <summary>
        /// Always replaces the documents. Visibility only follows the count while no service has
        /// been tapped: with SelectedDprNId 0 and 3 documents the checklist becomes visible; with
        /// SelectedDprNId set, an empty list leaves visibility as it was.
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
        /// Implemented by the page so the view model can reach its list views for scrolling. View
        /// must be assigned by the page; while it is null, scrolling does nothing.
        /// </summary>
        public interface IHasSfListView
        {
            SfListView SfListview { get; }
            SfListView SfListviewForCustomServiceUI { get; }

            SfListView SfListviewValueInventory { get; }
            SfListView SfListviewForCustomServiceUIValueInventory { get; }
        }
        public interface IHasSfListViewModel
        {
            IHasSfListView View { get; set; }

        }
        public IHasSfListView View { get; set; }

        /// <summary>
        /// Always scrolls the main list to the service. The custom service list scrolls only while
        /// the checklist is visible.
        /// </summary>
        private void ScrollToItem(Service selService)
        {
            if (View != null)
            {
                if (View.SfListview != null)
                {
                    View.SfListview?.ScrollTo(selService, Syncfusion.ListView.XForms.ScrollToPosition.Start, false);
                }
                if (IsCheckListVisible && View.SfListviewForCustomServiceUI != null)
                {
                    View.SfListviewForCustomServiceUI?.ScrollTo(selService, Syncfusion.ListView.XForms.ScrollToPosition.Start, false);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. The valued-inventory tab scrolls its own list; any other tab
        /// scrolls the main list.
        /// </summary>
        private void ScrollToItem(Operation selOperation)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (View != null)
                {
                    string tabTitle = SFUtils.GetCurrentTabTitle(SfTabViewMoves);
                    if (AppResource.MOVES_LIST_VALUED_INVENTORY == tabTitle)//we can use this for valued invetory tab
                    {
                        if (View != null && View.SfListviewValueInventory != null)
                        {
                            SfListViewHelper.GetScrollView(View.SfListviewValueInventory);
                            View.SfListviewValueInventory?.ScrollTo(selOperation, Syncfusion.ListView.XForms.ScrollToPosition.Start, false);
                        }
                    }
                    else
                    {
                        if (View.SfListview != null)
                        {
                            SfListViewHelper.GetScrollView(View.SfListview);
                            View.SfListview?.ScrollTo(selOperation, Syncfusion.ListView.XForms.ScrollToPosition.Start, false);
                        }
                    }

                }
            });
        }

        /// <summary>
        /// Stores the method before posting, because PostRequestUpdateValorisedInvetory builds its
        /// body from SelectedValorisationMethod.
        /// </summary>
        async Task OnTapValorisationMethod(ValorisationMethod valorisationMethod)
        {
            CanInitiateOnTapValorisationMethod(false);
            SelectedValorisationMethod = valorisationMethod;
            await AppPostAndGetApiRequestUtils.PostDataObj<ApiResponseBaseResult<string>>(PopupNavigation, true, Dialogs, AppResource.LOADING_MSG, PostRequestUpdateValorisedInvetory, OnRequestUpdateValorisedInvetorySuccess, false);
            CanInitiateOnTapValorisationMethod(true);
        }

        public async Task<ApiResponseBase<ApiResponseBaseResult<string>>> PostRequestUpdateValorisedInvetory()
        {
            // movesId comes from Settings.VinNid, so an earlier step must have set it: the
            // inventory fetch, the submitted-operation branch or the tab-change restore.
            var body = new { praiseDegree = SelectedCurrency, methodId = SelectedValorisationMethod.VME_N_ID, movesId = Settings.VinNid, ValorizationMethodLabel = SelectedValorisationMethod.VME_CH_TITRE };
            return await _apiService.UpdateValorisedInventory(body);
        }

        /// <summary>
        /// Navigates to the precious items list only when the result equals "OK"; any other result
        /// stays on the page. The helper always receives 0.
        /// </summary>
        public async Task<double> OnRequestUpdateValorisedInvetorySuccess(ApiResponseBase<ApiResponseBaseResult<string>> data)
        {
            if (data.Result.res == "OK")
            {
                AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string>() { { "Navigation?.PushAsync", "new AllPreciousItemsList()" } });
                await Navigation?.PushAsync(new AllPreciousItemsList(this), false);
            }
            return 0;
        }

        /// <summary>
        /// First clears the selection on every currency, then marks those whose CurrencyTitle
        /// matches, so two currencies with the same title would both be marked. The rebuilt
        /// collection makes the list redraw.
        /// </summary>
        public void RefreshSelectedCurrency(ValInventoryCurrencyModel currencyType)
        {
            AllCurrenciesForValInventory.Select(c =>
            {
                c.TextColor = "#1A1A1A";
                c.BackgroundColor = "#FFFFFF";
                c.isSelectedItem = false;
                return c;
            }).ToList();

            AllCurrenciesForValInventory.Where(c => c.CurrencyTitle == currencyType.CurrencyTitle).Select(c =>
            {
                c.TextColor = "#FFFFFF";
                c.BackgroundColor = "#1A1A1A";
                c.isSelectedItem = true;
                return c;
            }).ToList();

            AllCurrenciesForValInventory = new ObservableCollection<ValInventoryCurrencyModel>(AllCurrenciesForValInventory);
            OnPropertyChanged(nameof(AllCurrenciesForValInventory));
        }

        /// <summary>
        /// Persists the operation id in Settings so later loads and the tab-change restore find it.
        /// Submitted operations show the summary, which arrives through onReturnSummaryList.
        /// Unsubmitted ones show the currency list and fetch their valorized inventory.
        /// </summary>
        public async Task GetValorizedInventorybyOperation(Operation operation)
        {
            SelectedOperation = operation;
            SelectedOperationId = operation.OPE_N_ID;
            Settings.SelectedOperationId = SelectedOperationId;
            AppCenterUtils.TrackTriggerEvent(this, null, null);
            SelectOperationTap(SelectedOperation);
            if (SelectedOperation.IsSubmitted)
            {
                CanselectCurrency = false;
                CanShowSummary = true;
                Settings.VinNid = SelectedOperation.VIN_N_ID;
                Settings.MoveSelectedVICurrency = SelectedOperation.CurrencySymbol;
                await BusinessLogic.SharedInstance().GetServiceMoveSummaryList(PopupNavigation, Dialogs, this);
            }
            else
            {
                CanselectCurrency = true;
                CanShowSummary = false;
                await AppPostAndGetApiRequestUtils.GetDataObj<ValorizedInventory>(PopupNavigation, true, Dialogs, AppResource.LOADING_MSG, GetRequestGetVIByOPeration, OnRequestGetVIByOPerationSuccess);
            }
            OnPropertyChanged(nameof(CanShowSummary));
            OnPropertyChanged(nameof(CanselectCurrency));
        }

        public async Task<ApiResponseBase<ValorizedInventory>> GetRequestGetVIByOPeration()
        {
            return await _apiService.GetGetVIByOPeration(SelectedOperationId);
        }

        public async Task<double> OnRequestGetVIByOPerationSuccess(ApiResponseBase<ValorizedInventory> data)
        {
            // Stores VIN_N_ID in Settings before anything else, because the update body later
            // sends it as movesId.
            ValorizedInventory valorizedInventory = data.Result;
            Settings.VinNid = valorizedInventory.VIN_N_ID;

            // A null submission date is replaced with the default date, so the single comparison
            // below covers both the null and the default cases.
            if (valorizedInventory.VIN_DT_SUBMISSION == null)
            {
                valorizedInventory.VIN_DT_SUBMISSION = Constants.DEFAULT_DATE_PICKER_DATE;
            }

            if (SelectedOperation != null)
            {
                // For an unsubmitted inventory that already has a currency, it selects that
                // currency again. The match ignores case, so "eur" matches a CurrencyShortTxt of
                // "EUR". Running the currency command then loads the methods as a manual tap
                // would.
                if (valorizedInventory.VIN_DT_SUBMISSION == Constants.DEFAULT_DATE_PICKER_DATE && !string.IsNullOrEmpty(valorizedInventory.CUR_CH_ISO3))
                {
                    ValInventoryCurrencyModel selectedValInventoryCurrencyModel = AllCurrenciesForValInventory.Where(x => x.CurrencyShortTxt.ToLower() == valorizedInventory.CUR_CH_ISO3.ToLower()).FirstOrDefault();
                    if (selectedValInventoryCurrencyModel != null)
                    {
                        OnTapCurrencyCommand.Execute(selectedValInventoryCurrencyModel);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Wraps the reload with event tracking. DeletePreciousItemAsync calls it after a
        /// successful delete.
        /// </summary>
        public async Task<double> GetAllPreciousItems()
        {
            AppCenterUtils.TrackTriggerEvent(this, null, null);
            await GetRequestGetAllPreciousItems();
            return 0;
        }

        public async Task<double> GetRequestGetAllPreciousItems()
        {
            try
            {
                // Empties the list first so stale items disappear while the request runs. A null
                // response makes the ObservableCollection constructor throw, and the catch hands
                // that to HandleError.
                AllPreciousItems = new ObservableCollection<ItemFile>();
                ApiResponseBase<List<ItemFile>> data = await _apiService.GetListVIPreciousItems();
                AllPreciousItems = new ObservableCollection<ItemFile>(data?.Result);
                OnPropertyChanged(nameof(AllPreciousItems));
            }
            catch (Exception error)
            {
                await Utils.Utils.HandleError(error);
            }

            return 0;
        }

        /// <summary>
        /// Replaces the items and returns their count, for example 5 items gives 5.
        /// </summary>
        public async Task<double> OnRequestGetAllPreciousItemsSuccess(ApiResponseBase<List<ItemFile>> data)
        {
            int dataCount = data.Result.Count;
            AllPreciousItems = new ObservableCollection<ItemFile>(data.Result);

            return dataCount;
        }

        /// <summary>
        /// Popup of the option button tapped last. The edit and delete handlers dismiss it before
        /// they act.
        /// </summary>
        Syncfusion.XForms.PopupLayout.SfPopupLayout _currentSfPopupLayoutOptionBtn;

        public void OnTapOption(object sender, EventArgs e)
        {
            // The popup is taken as the parent of the tapped StackLayout. Any other sender or
            // parent leaves it null, and nothing is shown.
            _currentSfPopupLayoutOptionBtn = (sender as StackLayout)?.Parent as Syncfusion.XForms.PopupLayout.SfPopupLayout;
            // iOS uses Show; other platforms open the popup at the touch point.
            if (Device.RuntimePlatform == Device.iOS)
            {
                _currentSfPopupLayoutOptionBtn?.Show(false);
            }
            else
            {
                _currentSfPopupLayoutOptionBtn?.ShowAtTouchPoint();
            }
        }

        /// <summary>
        /// Opens the item page for the existing item, with a null room and the final flag true;
        /// OnLoadAddPreciousItem passes a new RoomFile and false instead.
        /// </summary>
        private async Task OnTapOptionEdit(ItemFile selectedItemFile)
        {
            CanInitiateOnTapOptionEdit(false);
            _currentSfPopupLayoutOptionBtn?.Dismiss();
            AppCenterUtils.TrackTriggerEvent(this, null, null);
            await Navigation?.PushAsync(new AddPreciousItemPage(CurrentPage, null, selectedItemFile, null, null, true), false);
            CanInitiateOnTapOptionEdit(true);
        }

        /// <summary>
        /// Stores the item before the confirmation popup opens, because DeletePreciousItem later
        /// deletes SelectedItemFile, not an argument.
        /// </summary>
        private async Task OnTapOptionDelete(ItemFile selectedItemFile)
        {
            CanInitiateOnTapOptionDelete(false);
            _currentSfPopupLayoutOptionBtn?.Dismiss();
            SelectedItemFile = selectedItemFile;
            AppCenterUtils.TrackTriggerEvent(this, null, null);
            await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.DO_YOU_WANT_TO_DELETE_PRECIOUS_ITEM, string.Empty, "confirmation"));
            CanInitiateOnTapOptionDelete(true);
        }

        public async Task DeletePreciousItem()
        {
            // Runs the delete through the loading helper and waits for it to finish.
            await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, DeletePreciousItemAsync);
        }

        /// <summary>
        /// Returns 1 when no response arrives or the error code maps to a message, each case
        /// showing an alert. An empty message counts as success: the delete is logged, the list
        /// reloads and 0 is returned.
        /// </summary>
        private async Task<double> DeletePreciousItemAsync()
        {
            ApiResponseBase<List<ItemFile>> data = await _apiService.DeleteItemFile(SelectedItemFile.IdItem);
            if (data == null)
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup("apiResponseBase null", "CLOSE", this));
                return 1;
            }
            string errorMessage = AppPostAndGetApiRequestUtils.GetErrorMsg(data.ReferenceErrorCode);
            if (errorMessage == "")
            {
                AppCenterUtils.TrackEvent(nameof(MovesListViewModel) + "." + nameof(DeletePreciousItemAsync), new Dictionary<string, string>() { { nameof(SelectedItemFile) + "." + nameof(SelectedItemFile.IdItem), SelectedItemFile.IdItem.ToString() } });
                await GetAllPreciousItems();
                return 0;
            }
            else
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(errorMessage, "CLOSE", this));
                return 1;
            }
        }

        public async Task OnLoadAddPreciousItem()
        {
            await Navigation?.PushAsync(new AddPreciousItemPage(CurrentPage, new RoomFile(), null, null, null, false), false);
        }

        /// <summary>
        /// Highlights SelectedOperation again before replacing the summary rooms, so the operation
        /// list keeps its selection once the summary arrives.
        /// </summary>
        public void onReturnSummaryList(List<FileRoomItems> dataList)
        {
            SelectOperationTap(SelectedOperation);
            AllRoomSummary = new ObservableCollection<FileRoomItems>(dataList);
        }
    #endregion callbacks

    }
}
