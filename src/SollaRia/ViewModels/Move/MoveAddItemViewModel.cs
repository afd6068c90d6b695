/*
 * View model for the page that adds or edits one item in a move inventory, in one of two modes: an
 * ordinary or precious item (category, item, quantity, amount, extra info) or a vehicle (type,
 * energy, make, model, year, registration, VIN). The constructor fixes the mode and starts
 * GetData, which fills the lookup lists and preselects the values of an item being edited. Unfocus
 * and selection handlers bound from the view set the Is...Invalid flags field by field. Save runs
 * ValidateReqFields, builds an ItemFile and posts it, and delete goes through a confirmation
 * popup. After either succeeds, the navigation stack is rebuilt according to the type of PageFrom.
 */
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan.ServiceMove;
using SollaRia.Models.Local;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views;
using SollaRia.Views.Popups;
using SollaRia.Views.ServiceMove;
using Rg.Plugins.Popup.Contracts;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace SollaRia.ViewModels
{
    public class MoveAddItemViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Service for every remote call made here: item categories, items, vehicle types,
        /// energies, and saving or deleting an item file.
        /// </summary>
        private IApiService _apiService { get; }

        /// <summary>
        /// Amount is kept as raw text. It starts from the edited item's VIRI_N_AMOUNT or empty, is
        /// validated as a string, and is sent with commas turned into dots.
        /// </summary>
        private string amount = string.Empty;
        public string Amount
        {
            get => amount;
            set { SetProperty(ref amount, value); }
        }
        private bool _isCreate;
        public bool IsCreate
        {
            get => _isCreate;
            set { SetProperty(ref _isCreate, value); }
        }
        private bool _editMode;
        public bool EditMode
        {
            get => _editMode;
            set { SetProperty(ref _editMode, value); }
        }
        private string _amtErrTxt;
        public string AmtErrTxt
        {
            get => _amtErrTxt;
            set { SetProperty(ref _amtErrTxt, value); }
        }
        /// <summary>
        /// SelectedRoom and RoomFileList are only passed on when MoveRoomItemFilePage is rebuilt
        /// after a save or delete. No code here fills them, so the caller has to set them before
        /// that happens.
        /// </summary>
        private Room _selectedRoom = new Room();
        public Room SelectedRoom
        {
            get => _selectedRoom;
            set { SetProperty(ref _selectedRoom, value); }
        }
        /// <summary>
        /// Supplies VIR_N_ID for a non-vehicle item. A vehicle item is always sent with VIR_N_ID 0.
        /// </summary>
        private RoomFile _currentRoomFile = new RoomFile();
        public RoomFile CurrentRoomFile
        {
            get => _currentRoomFile;
            set { SetProperty(ref _currentRoomFile, value); }
        }
        /// <summary>
        /// Item under edit, where IdItem 0 means a new item. On save it is replaced by the object
        /// BuildItemFileObj returns, so values held only in the old instance are not kept.
        /// </summary>
        private ItemFile _currentItemFile = new ItemFile();
        public ItemFile CurrentItemFile
        {
            get => _currentItemFile;
            set { SetProperty(ref _currentItemFile, value); }
        }
        private List<RoomFile> _roomFileList = new List<RoomFile>();
        public List<RoomFile> RoomFileList
        {
            get => _roomFileList;
            set { SetProperty(ref _roomFileList, value); }
        }
        private ObservableCollection<ItemCategory> _allItemCategories = new ObservableCollection<ItemCategory>();
        public ObservableCollection<ItemCategory> AllItemCategories
        {
            get => _allItemCategories;
            set { SetProperty(ref _allItemCategories, value); }
        }
        private ItemCategory _selectedItemCat = new ItemCategory();
        public ItemCategory SelectedItemCat
        {
            get => _selectedItemCat;
            set { SetProperty(ref _selectedItemCat, value); }
        }
        /// <summary>
        /// Each Is...Invalid flag drives an error state in the view. Unfocus and selection handlers
        /// set it per field, and ValidateReqFields sets all of them together when a save is
        /// refused.
        /// </summary>
        private bool _isItemCatInvalid;
        public bool IsItemCatInvalid
        {
            get => _isItemCatInvalid;
            set { SetProperty(ref _isItemCatInvalid, value); }
        }
        private bool _isVIRI_N_QTYInvalid;
        public bool IsVIRI_N_QTYInvalid
        {
            get => _isVIRI_N_QTYInvalid;
            set { SetProperty(ref _isVIRI_N_QTYInvalid, value); }
        }
        private bool _is_AmountInvalid;
        public bool Is_AmountInvalid
        {
            get => _is_AmountInvalid;
            set { SetProperty(ref _is_AmountInvalid, value); }
        }
        private bool _isVIRI_CH_COMPL_INFO_Invalid;
        public bool IsVIRI_CH_COMPL_INFO_Invalid
        {
            get => _isVIRI_CH_COMPL_INFO_Invalid;
            set { SetProperty(ref _isVIRI_CH_COMPL_INFO_Invalid, value); }
        }

        private ObservableCollection<Item> _allItems = new ObservableCollection<Item>();
        public ObservableCollection<Item> AllItems
        {
            get => _allItems;
            set { SetProperty(ref _allItems, value); }
        }
        private Item _selectedItem = new Item();
        public Item SelectedItem
        {
            get => _selectedItem;
            set { SetProperty(ref _selectedItem, value); }
        }
        private bool _isItemInvalid;
        public bool IsItemInvalid
        {
            get => _isItemInvalid;
            set { SetProperty(ref _isItemInvalid, value); }
        }
        /// <summary>
        /// False while GetListItemsAsync is loading, so OnItemCatSelectionChanged does not start a
        /// second item load at the same time. GetArcaniaEnergies also clears it.
        /// </summary>
        public bool CanInitiateGetListItemsAsync;
        /// <summary>
        /// The runtime type of PageFrom picks the navigation branch after a save or delete. The
        /// default plain Page matches no branch, so nothing is pushed or removed.
        /// </summary>
        public Page PageFrom = new Page();


        /// <summary>
        /// Vehicle fields edited in the view. When editing, they are filled by splitting the stored
        /// VIRI_CH_COMPL_INFO, and on save ConcatVehicleInfo joins them back into that string.
        /// </summary>
        private VehicleItemFile _vehicleItemFile = new VehicleItemFile();
        public VehicleItemFile VehicleItemFile
        {
            get => _vehicleItemFile;
            set { SetProperty(ref _vehicleItemFile, value); }
        }
        private ObservableCollection<ArcaniaTypeVehicule> _allArcaniaTypeVehicle = new ObservableCollection<ArcaniaTypeVehicule>();
        public ObservableCollection<ArcaniaTypeVehicule> AllArcaniaTypeVehicle
        {
            get => _allArcaniaTypeVehicle;
            set { SetProperty(ref _allArcaniaTypeVehicle, value); }
        }
        private ObservableCollection<ArcaniaVehiculeEnergy> _allArcaniaEnergies = new ObservableCollection<ArcaniaVehiculeEnergy>();
        public ObservableCollection<ArcaniaVehiculeEnergy> AllArcaniaEnergies
        {
            get => _allArcaniaEnergies;
            set { SetProperty(ref _allArcaniaEnergies, value); }
        }

        private ArcaniaTypeVehicule _selectedTypeVehicle = new ArcaniaTypeVehicule();
        public ArcaniaTypeVehicule SelectedTypeVehicle
        {
            get => _selectedTypeVehicle;
            set { SetProperty(ref _selectedTypeVehicle, value); }
        }
        private ArcaniaVehiculeEnergy _selectedEnergy = new ArcaniaVehiculeEnergy();
        public ArcaniaVehiculeEnergy SelectedEnergy
        {
            get => _selectedEnergy;
            set { SetProperty(ref _selectedEnergy, value); }
        }
        /// <summary>
        /// Both flags are fixed by the constructor. They decide which lists GetDataAsync loads,
        /// which fields ValidateReqFields checks and which shape BuildItemFileObj produces.
        /// </summary>
        private bool isPrecious;
        private bool isVehicle;
        private bool _isTypeVehicleInvalid;
        public bool IsTypeVehicleInvalid
        {
            get => _isTypeVehicleInvalid;
            set { SetProperty(ref _isTypeVehicleInvalid, value); }
        }
        private bool _isEnergyInvalid;
        public bool IsEnergyInvalid
        {
            get => _isEnergyInvalid;
            set { SetProperty(ref _isEnergyInvalid, value); }
        }
        private bool _isMakeVehicleInvalid;
        public bool IsMakeVehicleInvalid
        {
            get => _isMakeVehicleInvalid;
            set { SetProperty(ref _isMakeVehicleInvalid, value); }
        }
        private bool _isModelVehicleInvalid;
        public bool IsModelVehicleInvalid
        {
            get => _isModelVehicleInvalid;
            set { SetProperty(ref _isModelVehicleInvalid, value); }
        }
        private bool _isRegVehicleInvalid;
        public bool IsRegVehicleInvalid
        {
            get => _isRegVehicleInvalid;
            set { SetProperty(ref _isRegVehicleInvalid, value); }
        }
        private bool _isYearVehicleInvalid;
        public bool IsYearVehicleInvalid
        {
            get => _isYearVehicleInvalid;
            set { SetProperty(ref _isYearVehicleInvalid, value); }
        }


        /// <summary>
        /// Save and delete each have a flag read by their command's CanExecute. The CanInitiate
        /// helpers flip the flag and raise ChangeCanExecute, so a bound button is disabled while
        /// its command runs and a second tap does nothing.
        /// </summary>
        private bool _canTapSaveCommand = true;
        public ICommand OnTapSaveCommand { get; private set; }
        private void CanInitiateOnTapSave(bool value)
        {
            _canTapSaveCommand = value;
            ((Command)OnTapSaveCommand).ChangeCanExecute();
        }
        public ICommand OnTapDeleteCommand { get; private set; }

        bool _canTapDeleteCommand = true;
        private void CanInitiateOnTapDelete(bool value)
        {
            _canTapDeleteCommand = value;
            ((Command)OnTapDeleteCommand).ChangeCanExecute();
        }
        /// <summary>
        /// CurrentPage is handed to the confirmation popups opened by OnTapDelete and LeavePg.
        /// </summary>
        public Label RoomFileLbl;
        public Page CurrentPage;

        #endregion

        #region Constructors

        /// <summary>
        /// A null selectedItemFile means a new item: CurrentItemFile becomes an empty ItemFile with
        /// IdItem 0, and Amount starts empty. The commands are created before GetData starts
        /// loading. GetData is not awaited, so the constructor returns before the lists arrive.
        /// </summary>
        public MoveAddItemViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService, bool preciousItmBool, bool vehicleItemBool, RoomFile selectedRoomFile, ItemFile selectedItemFile)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            isPrecious = preciousItmBool;
            isVehicle = vehicleItemBool;
            CurrentRoomFile = selectedRoomFile;
            CurrentItemFile = selectedItemFile != null ? selectedItemFile : new ItemFile();
            Amount = selectedItemFile != null ? selectedItemFile.VIRI_N_AMOUNT : string.Empty;
            OnTapSaveCommand = new Command(async () => await OnTapSave(), () => _canTapSaveCommand);
            OnTapDeleteCommand = new Command(async () => await OnTapDelete(), () => _canTapDeleteCommand);
            GetData();
        }
        #endregion
        #region OnTap Events

        async Task OnTapSave()
        {
            // Disabled first and re-enabled at the end whether validation passes or the post ends,
            // so one save runs at a time.
            CanInitiateOnTapSave(false);
            // When validation fails, ValidateReqFields has already set the error flags and nothing
            // is sent.
            if (ValidateReqFields())
            {
                AppCenterUtils.TrackEvent("MoveAddItemViewModel.OnTapSave", null);
                // The helper takes a request delegate and a success callback:
                // PostRequestAddOrUpdateItemFile builds and sends the item, and
                // OnRequestAddOrUpdateItemFileSuccess gets the returned list and rebuilds
                // navigation.
                await AppPostAndGetApiRequestUtils.PostDataObj<List<ItemFile>>(PopupNavigation, true, Dialogs, AppResource.LOADING_MSG,
                    () => PostRequestAddOrUpdateItemFile(), (ApiResponseBase<List<ItemFile>> responeData) => OnRequestAddOrUpdateItemFileSuccess(responeData));
            }
            CanInitiateOnTapSave(true);
        }
        async Task OnTapDelete()
        {
            CanInitiateOnTapDelete(false);
            // Only asks for confirmation. The deletion itself is in DeleteMoveItem, which this
            // method does not call.
            await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.DO_YOU_WANT_TO_DELETE_ITEM));
            CanInitiateOnTapDelete(true);
        }
        #endregion
        #region Data Get Post
        /// <summary>
        /// Runs DeleteMoveItemAsync through the shared loading helper, which shows
        /// AppResource.LOADING_MSG during the call.
        /// </summary>
        public async Task DeleteMoveItem()
        {
            await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG,
                () => DeleteMoveItemAsync());
        }
        /// <summary>
        /// Returns 1 on a null response or a mapped error, after showing an alert, and 0 after a
        /// successful delete and navigation.
        /// </summary>
        private async Task<double> DeleteMoveItemAsync()
        {
            var apiResponseBase = await _apiService.DeleteItemFile(CurrentItemFile.IdItem);
            if (apiResponseBase == null)
            {
                #region History Store
                await PopupNavigationUtils.PushPopupPage(new AlertPopup("apiResponseBase null", "CLOSE", this), false);
                return 1;
                #endregion
            }
            // GetErrorMsg maps the response's error code to a message. An empty string is treated
            // as success.
            var err_message = AppPostAndGetApiRequestUtils.GetErrorMsg(apiResponseBase.ReferenceErrorCode);
            if (err_message == "")
            {
                #region History Store
                // The list returned by the delete is passed to a rebuilt MoveRoomItemFilePage, so
                // that page shows the items left after the deletion.
                var responseData = new List<ItemFile>(apiResponseBase.Result);
                var pagesToRemove = new List<Page>();
                // The pages to drop are collected before the fresh MoveRoomItemFilePage is pushed,
                // so the new page is not in the list and survives the removal loop.
                if (PageFrom is MoveRoomItemFilePage)
                {
                    pagesToRemove = Navigation?.NavigationStack
                    .Where(pg => (typeof(AddPreciousItemPage)).Equals(pg?.GetType())  ||
                    (typeof(MoveRoomItemFilePage).Equals(pg?.GetType()))).ToList();
                    await Navigation?.PushAsync(new MoveRoomItemFilePage(SelectedRoom,
                     RoomFileList, responseData, CurrentRoomFile));
                }
                // No page is pushed here. Only AddPreciousItemPage entries are removed, which
                // leaves the existing list page on top.
                if (PageFrom is AllPreciousItemsList)
                {
                    pagesToRemove = Navigation?.NavigationStack
                    .Where(pg => (typeof(AddPreciousItemPage)).Equals(pg?.GetType())).ToList();
                }
                // Same pattern as above: earlier summary pages and add-item pages are captured
                // first, then a new MoveRoomSummaryPage is pushed.
                if (PageFrom is MoveRoomSummaryPage)
                {
                    pagesToRemove = Navigation?.NavigationStack
                    .Where(pg => (typeof(AddPreciousItemPage)).Equals(pg?.GetType()) || (typeof(AddVehicleItemPage)).Equals(pg?.GetType())
                    || (typeof(MoveRoomSummaryPage)).Equals(pg?.GetType())).ToList();
                    await Navigation?.PushAsync(new MoveRoomSummaryPage());
                }
                // In this branch the push happens before the stack is read, and AllVehicleListPage
                // is among the types matched.
                if (PageFrom is AllVehicleListPage)
                {
                    await Navigation?.PushAsync(new AllVehicleListPage());
                    pagesToRemove = Navigation?.NavigationStack
                    .Where(pg => (typeof(AddVehicleItemPage)).Equals(pg?.GetType()) || (typeof(AddPreciousItemPage)).Equals(pg?.GetType()) || (typeof(AllVehicleListPage)).Equals(pg?.GetType())).ToList();
                }
                // Pages are removed one at a time, after any push, so the stack never becomes
                // empty during the swap.
                if (pagesToRemove.Count > 0)
                {
                    foreach (var page in pagesToRemove)
                    {
                        Navigation?.RemovePage(page);
                    }
                }
                return 0;
                #endregion
            }
            else
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(err_message, "CLOSE", this));
                return 1;
            }
        }

        /// <summary>
        /// When editing a vehicle (IdItem not 0), its stored info has six ';'-separated parts. For
        /// example "M;X;2015;R1;V1;E" gives Make M, Model X, Year 2015, RegNo R1, Vin V1 and
        /// EnergyLabel E.
        /// </summary>
        private async Task<VehicleItemFile> ItemFileToVehicleUIObj()
        {
            VehicleItemFile localVehicleItemFile = new VehicleItemFile();
            if (CurrentItemFile.IdItem != 0)
            {
                var viriChCompleteSplit = CurrentItemFile.VIRI_CH_COMPL_INFO.Split(';');
                // Any other part count, for instance because a field itself contains ';', leaves
                // the text fields empty. TYP_N_ID is still copied, so the vehicle type can be
                // preselected.
                if (viriChCompleteSplit.Length == 6)
                {
                    localVehicleItemFile = new VehicleItemFile()
                    {
                        Make = viriChCompleteSplit[0],
                        Model = viriChCompleteSplit[1],
                        Year = viriChCompleteSplit[2],
                        RegNo = viriChCompleteSplit[3],
                        Vin = viriChCompleteSplit[4],
                        EnergyLabel = viriChCompleteSplit[5]
                    };
                }
                localVehicleItemFile.TYP_N_ID = CurrentItemFile.TYP_N_ID;
            }
            return localVehicleItemFile;
        }
        /// <summary>
        /// This is the inverse of ItemFileToVehicleUIObj: six fields joined by ';'. The energy
        /// comes from the label of SelectedEnergy, not from VehicleItemFile.EnergyLabel.
        /// </summary>
        private string ConcatVehicleInfo()
        {
            return VehicleItemFile.Make + ";" + VehicleItemFile.Model + ";" + VehicleItemFile.Year +
                ";" + VehicleItemFile.RegNo + ";" + VehicleItemFile.Vin + ";" + SelectedEnergy.TTVE_CH_LABEL;
        }
        /// <summary>
        /// Returns the second '-' segment when a dash is present: "Car-AB12" gives "AB12", and
        /// "A-B-C" gives "B". Text with no dash is returned unchanged.
        /// </summary>
        public string ExtractRegNoFromString(string title)
        {
            if (title.Contains("-"))
            {
                return title.Split('-')[1];
            }
            return title;
        }
        /// <summary>
        /// Builds the object sent to AddOrUpdateItemFileR. IdItem 0 asks for a new item, and any
        /// other IdItem updates that item.
        /// </summary>
        private async Task<ItemFile> BuildItemFileObj()
        {
            ItemFile itemFileObj = new ItemFile();
            if (!isVehicle)
            {
                // For a new ordinary item, the precious flag comes from the constructor. For an
                // existing one, the stored flag is kept. The amount is normalised, so "12,50"
                // becomes "12.50".
                itemFileObj = new ItemFile()
                {
                    IdItem = CurrentItemFile.IdItem.Equals(0) ? 0 : CurrentItemFile.IdItem,
                    VIRI_N_ID = 0,
                    TYPT_CH_TITRE = "",
                    VIRI_B_PRECIOUS = CurrentItemFile.IdItem.Equals(0) ? isPrecious : CurrentItemFile.VIRI_B_PRECIOUS,
                    VIRI_B_VEHICULE = false,
                    VIR_N_ID = CurrentRoomFile != null ? CurrentRoomFile.VIR_N_ID : 0,
                    VIRI_N_AMOUNT = Amount.Replace(",", "."),
                    TYP_N_ID = SelectedItem.IdItem,
                    TYP_CH_IMAGESVG = "",
                    VIN_N_ID = Settings.VinNid,
                    RUB_N_ID = SelectedItemCat.IdCategory,
                    VIRI_N_QTY = CurrentItemFile.VIRI_N_QTY,
                    VIRI_CH_COMPL_INFO = CurrentItemFile.VIRI_CH_COMPL_INFO,
                    lang = Settings.Language
                };
            }
            else
            {
                // A vehicle item has no room, category or quantity, so those are sent as 0. Its
                // details go as one string in VIRI_CH_COMPL_INFO.
                itemFileObj = new ItemFile()
                {
                    IdItem = CurrentItemFile.IdItem.Equals(0) ? 0 : CurrentItemFile.IdItem,
                    VIRI_N_ID = 0,
                    TYPT_CH_TITRE = "",
                    VIRI_B_PRECIOUS = false,
                    VIRI_B_VEHICULE = true,
                    VIR_N_ID = 0,
                    VIRI_N_AMOUNT = Amount.Replace(",", "."),
                    TYP_N_ID = SelectedTypeVehicle.TYP_N_ID,
                    TYP_CH_IMAGESVG = "",
                    VIN_N_ID = Settings.VinNid,
                    RUB_N_ID = 0,
                    VIRI_N_QTY = 0,
                    VIRI_CH_COMPL_INFO = ConcatVehicleInfo(),
                    lang = Settings.Language
                };
            }
            return itemFileObj;
        }

        /// <summary>
        /// Request delegate for OnTapSave. It stores the built object in CurrentItemFile first, so
        /// the success callback reports what was sent.
        /// </summary>
        public async Task<ApiResponseBase<List<ItemFile>>> PostRequestAddOrUpdateItemFile()
        {
            CurrentItemFile = await BuildItemFileObj();
            return await _apiService.AddOrUpdateItemFileR(CurrentItemFile);
        }
        /// <summary>
        /// Success callback: logs the sent item, then uses PageFrom to decide which page to push
        /// and which pages to pop. It follows the same branches as DeleteMoveItemAsync. It returns
        /// 0.
        /// </summary>
        public async Task<double> OnRequestAddOrUpdateItemFileSuccess(ApiResponseBase<List<ItemFile>> data)
        {
            AppCenterUtils.TrackEvent("MoveAddItemViewModel.AddOrUpdateItemFileAsync", new Dictionary<string, string>
            {
                { "CurrentItemFile", CurrentItemFile.ToString() }
            });
            // The server's updated list for the room is passed to a rebuilt MoveRoomItemFilePage,
            // so that page shows the saved item without another request.
            List<ItemFile> responseData = data.Result;
            var pagesToRemove = new List<Page>();
            // The stack is captured before the push, so only the older MoveRoomItemFilePage and
            // AddPreciousItemPage instances are removed.
            if (PageFrom is MoveRoomItemFilePage)
            {
                AppCenterUtils.TrackEvent("MoveAddItemViewModel.AddOrUpdateItemFileAsync", new Dictionary<string, string>
                {
                    { "Navigation?.PushAsync", "new MoveRoomItemFilePage()" }
                });
                pagesToRemove = Navigation?.NavigationStack
                .Where(pg => (typeof(AddPreciousItemPage)).Equals(pg?.GetType()) || (typeof(MoveRoomItemFilePage).Equals(pg?.GetType()))).ToList();
                await Navigation?.PushAsync(new MoveRoomItemFilePage(SelectedRoom, RoomFileList, responseData, CurrentRoomFile));
            }
            // This branch pushes nothing. It only pops AddPreciousItemPage, which uncovers the
            // list page that opened it.
            if (PageFrom is AllPreciousItemsList)
            {
                AppCenterUtils.TrackEvent("MoveAddItemViewModel.AddOrUpdateItemFileAsync", new Dictionary<string, string>
                {
                    { "Navigation?.PushAsync", "new AllPreciousItemsList()" }
                });
                pagesToRemove = Navigation?.NavigationStack
                .Where(pg => (typeof(AddPreciousItemPage)).Equals(pg?.GetType())).ToList();
            }
            // Earlier summary pages and add pages are captured, then a fresh MoveRoomSummaryPage
            // is pushed. That way the summary is rebuilt instead of showing a stale instance.
            if (PageFrom is MoveRoomSummaryPage)
            {
                AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string>
                {
                    { "Navigation?.PushAsync", "new MoveRoomSummaryPage()" }
                });
                pagesToRemove = Navigation?.NavigationStack
                .Where(pg => (typeof(AddPreciousItemPage)).Equals(pg?.GetType()) || (typeof(AddVehicleItemPage)).Equals(pg?.GetType())
                || (typeof(MoveRoomSummaryPage)).Equals(pg?.GetType())).ToList();
                await Navigation?.PushAsync(new MoveRoomSummaryPage());
            }
            // Here the new AllVehicleListPage is pushed before the stack is read.
            if (PageFrom is AllVehicleListPage)
            {
                AppCenterUtils.TrackEvent("MoveAddItemViewModel.AddOrUpdateItemFileAsync", new Dictionary<string, string>
                {
                    { "Navigation?.PushAsync", "new AllVehicleListPage()" }
                });
                await Navigation?.PushAsync(new AllVehicleListPage());
                pagesToRemove = Navigation?.NavigationStack
                .Where(pg => (typeof(AddVehicleItemPage)).Equals(pg?.GetType()) || (typeof(AddPreciousItemPage)).Equals(pg?.GetType()) ||
                (typeof(AllVehicleListPage)).Equals(pg?.GetType())).ToList();
            }
            // Removal comes last, after any new page is already on top.
            if (pagesToRemove.Count > 0)
            {
                foreach (var page in pagesToRemove)
                {
                    Navigation?.RemovePage(page);
                }
            }
            return 0;
        }
        public void GetData()
        {
            // The loader is started but not awaited, so the caller continues while lists load
            // behind the loading message.
            AppPostAndGetApiRequestUtils.GetData(Acr.UserDialogs.UserDialogs.Instance, AppResource.LOADING_MSG, () => GetDataAsync());
        }
        private async Task<double> GetDataAsync()
        {
            // Ordinary and precious items only need the category list, and their items load from
            // it. A vehicle that is also flagged precious loads nothing and returns 0.
            if (!isVehicle)
            {
                return await GetListItemCategoryAsync();
            }
            else if (isVehicle && !isPrecious)
            {
                // Vehicle fields are parsed before the lists load, because GetArcaniaEnergies
                // matches the stored energy by VehicleItemFile.EnergyLabel.
                VehicleItemFile = await ItemFileToVehicleUIObj();
                double resListEnergy = await GetArcaniaEnergies();
                double resListType = await GetTypeVehicules();
                // Each loader returns 1 for an empty list, so the sum counts empty lists: 0, 1 or
                // 2.
                return resListEnergy + resListType;
            }
            return 0;
        }

        /// <summary>
        /// Returns 1 when no categories come back, and 0 otherwise or after an error has been
        /// handled.
        /// </summary>
        private async Task<double> GetListItemCategoryAsync()
        {
            try
            {
                ApiResponseBase<List<ItemCategory>> apiResponseBase = await _apiService.GetListItemCategory();
                AllItemCategories = new ObservableCollection<ItemCategory>(apiResponseBase?.Result);
                // When editing (RUB_N_ID above 0), the stored category is preselected and its
                // items are loaded, so the item can be preselected too.
                if (CurrentItemFile?.RUB_N_ID > 0)
                {
                    SelectedItemCat = AllItemCategories.Where(x => x.IdCategory == CurrentItemFile.RUB_N_ID).FirstOrDefault();
                    await GetListItemsAsync();
                }
                return AllItemCategories.Count <= 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            return 0;
        }
        /// <summary>
        /// Loads the items of SelectedItemCat. When editing, it also selects the stored item by
        /// TYP_N_ID.
        /// </summary>
        public async Task<double> GetListItemsAsync()
        {
            try
            {
                // Marks a load in progress. It is set back to true after the try block, on success
                // and after a handled error alike.
                CanInitiateGetListItemsAsync = false;
                // The list is cleared first, so the view never shows the previous category's items
                // while the request runs.
                AllItems = new ObservableCollection<Item>();
                ApiResponseBase<List<Item>> apiResponseBase = await _apiService.GetListItem(SelectedItemCat.IdCategory);
                AllItems = new ObservableCollection<Item>(apiResponseBase?.Result);
                if (AllItems != null)
                {
                    if (CurrentItemFile?.RUB_N_ID > 0)
                    {
                        // Finds no match, and so sets null, when the stored item is not in this
                        // category's list.
                        SelectedItem = AllItems?.Where(x => x.IdItem == CurrentItemFile?.TYP_N_ID).FirstOrDefault();
                    }
                    // Raised again explicitly so the combo box refreshes after the new collection
                    // and selection are in place.
                    OnPropertyChanged(nameof(AllItems));
                }

            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            CanInitiateGetListItemsAsync = true;
            return 0;
        }
        #endregion
        #region Validations, PropertyChanged events
        /// <summary>
        /// Checks all required fields for the current mode in one condition. If any fails, each
        /// field is re-checked on its own, so every error shows at once rather than only the first.
        /// </summary>
        private bool ValidateReqFields()
        {
            if (!isVehicle)
            {
                // Quantity has to be present and not 0. Amount has to be non-empty and not start
                // with "0", so "0", "05" and "0,5" are all refused.
                if (SelectedItemCat == null || String.IsNullOrEmpty(SelectedItemCat?.TRUB_CH_TITRE) ||
                SelectedItem == null || String.IsNullOrEmpty(SelectedItem?.TYPT_CH_TITRE) ||
                !CurrentItemFile.VIRI_N_QTY.HasValue || CurrentItemFile.VIRI_N_QTY.Equals(0d) ||
                String.IsNullOrEmpty(Amount) || (Amount).StartsWith("0") || String.IsNullOrEmpty(CurrentItemFile?.VIRI_CH_COMPL_INFO))
                {
                    // On this failure path every item flag is set, including to false for fields
                    // that are valid. On success, the flags are left as they were.
                    IsItemCatInvalid = !ValidateItemCat();
                    IsItemInvalid = !ValidateItem();
                    IsVIRI_N_QTYInvalid = !ViriNQtyValid();
                    Is_AmountInvalid = !AmtValid();
                    IsVIRI_CH_COMPL_INFO_Invalid = !ComplInfoValid();
                    return false;
                }
            }
            else
            {
                // Vehicle mode checks type, make, model, year, registration, energy and amount.
                // VIN is not required.
                if (SelectedTypeVehicle == null || String.IsNullOrEmpty(SelectedTypeVehicle.TYPT_CH_TITRE) ||
                String.IsNullOrEmpty(VehicleItemFile.Make) || String.IsNullOrEmpty(VehicleItemFile.Model) ||
                String.IsNullOrEmpty(VehicleItemFile.Year) || String.IsNullOrEmpty(VehicleItemFile.RegNo) ||
                SelectedEnergy == null || String.IsNullOrEmpty(SelectedEnergy.TTVE_CH_LABEL) ||
                String.IsNullOrEmpty(Amount) || (Amount).StartsWith("0"))
                {
                    // Each failing check is re-run to set its own flag. Quantity and extra info
                    // are not checked for vehicles.
                    IsTypeVehicleInvalid = !ValidateTypeVehicle();
                    IsMakeVehicleInvalid = !MakeVehicleValid();
                    IsModelVehicleInvalid = !ModelVehicleValid();
                    IsYearVehicleInvalid = !YearVehicleValid();
                    IsRegVehicleInvalid = !RegVehicleValid();
                    IsEnergyInvalid = !ValidateVehicleEnergy();
                    

                    Is_AmountInvalid = !AmtValid();


                    return false;
                }
            }
            return true;
        }
        #region validate fields
        private bool ValidateItemCat()
        {
            return SelectedItemCat != null && !String.IsNullOrEmpty(SelectedItemCat.TRUB_CH_TITRE);
        }
        private bool ValidateItem()
        {
            return SelectedItem != null && !String.IsNullOrEmpty(SelectedItem.TYPT_CH_TITRE);
        }
        private bool ViriNQtyValid()
        {
            // Invalid when the quantity is null or exactly 0. Any other value, including a
            // negative one, passes.
            return (CurrentItemFile.VIRI_N_QTY.Equals(0d) || !CurrentItemFile.VIRI_N_QTY.HasValue) ? false : true;
        }
        /// <summary>
        /// Also picks the error text: an empty amount gets the "required" message, and an amount
        /// with a leading "0" gets the "valid amount" message.
        /// </summary>
        private bool AmtValid()
        {
            if (String.IsNullOrEmpty(Amount))
            {
                AmtErrTxt = AppResource.COMMON_REQUIRED;
                return false;
            }
            if ((Amount).StartsWith("0"))
            {
                AmtErrTxt = AppResource.MOVE_PLEASE_INSERT_VALID_AMOUT;
                return false;
            }
            return true;
        }
        private bool ComplInfoValid()
        {
            return !String.IsNullOrEmpty(CurrentItemFile.VIRI_CH_COMPL_INFO);
        }

        private bool MakeVehicleValid()
        {
            return !string.IsNullOrEmpty(VehicleItemFile.Make);
        }
        private bool ModelVehicleValid()
        {
            return !string.IsNullOrEmpty(VehicleItemFile.Model);
        }
        private bool RegVehicleValid()
        {
            return !string.IsNullOrEmpty(VehicleItemFile.RegNo);
        }
        private bool YearVehicleValid()
        {
            return !string.IsNullOrEmpty(VehicleItemFile.Year);
        }
        private bool ValidateTypeVehicle()
        {
            return SelectedTypeVehicle != null && !String.IsNullOrEmpty(SelectedTypeVehicle.TYPT_CH_TITRE);
        }
        private bool ValidateVehicleEnergy()
        {
            return SelectedEnergy != null && !String.IsNullOrEmpty(SelectedEnergy.TTVE_CH_LABEL);
        }
        #endregion
        /// <summary>
        /// Copies the current category and item selections into CurrentItemFile's RUB_N_ID and
        /// TYP_N_ID. A null selection leaves the old id in place.
        /// </summary>
        private async Task UIToObj()
        {
            try
            {
                if (SelectedItemCat != null)
                {
                    CurrentItemFile.RUB_N_ID = SelectedItemCat.IdCategory;
                }
                if (SelectedItem != null)
                {
                    CurrentItemFile.TYP_N_ID = SelectedItem.IdItem;
                }
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
        }
        /// <summary>
        /// Unfocus handlers re-check one vehicle text field each, so its error shows as soon as the
        /// user leaves it.
        /// </summary>
        public void OnMakeVehicleUnfocused(object sender, FocusEventArgs e)
        {
            IsMakeVehicleInvalid = !MakeVehicleValid();
        }
        public void OnModelVehicleUnfocused(object sender, FocusEventArgs e)
        {
            IsModelVehicleInvalid = !ModelVehicleValid();
        }
        public void OnRegVehicleUnfocused(object sender, FocusEventArgs e)
        {
            IsRegVehicleInvalid = !RegVehicleValid();
        }
        public void OnYearVehicleUnfocused(object sender, FocusEventArgs e)
        {
            IsYearVehicleInvalid = !YearVehicleValid();
        }
        public void OnTypeVehicleSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                IsTypeVehicleInvalid = !ValidateTypeVehicle();
            }
            catch (Exception ex)
            {
                Utils.Utils.HandleError(ex);
            }
        }
        public void OnEnergySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The flag is set on the main thread, so the bound error state changes on the UI
                // thread whatever thread raised the event.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsEnergyInvalid = !ValidateVehicleEnergy();
                });
            }
            catch (Exception ex)
            {
                Utils.Utils.HandleError(ex);
            }
        }
        public void OnTypeVehicleUnfocused(object sender, FocusEventArgs e)
        {
            IsTypeVehicleInvalid = !ValidateTypeVehicle();
        }
        public void OnEnergyUnfocused(object sender, FocusEventArgs e)
        {
            IsEnergyInvalid = !ValidateVehicleEnergy();
        }
        /// <summary>
        /// A non-empty value re-validates the category and reloads its items. An empty value clears
        /// the selected item and refreshes the item list.
        /// </summary>
        public void OnItemCatSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (string.Empty != e.Value)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsItemCatInvalid = !ValidateItemCat();
                    });
                    // Skipped while a load is running, which stops a second load when the category
                    // changes again. The load is started without awaiting.
                    if (CanInitiateGetListItemsAsync)
                    {
                        GetListItemsAsync();
                    }
                }
                else
                {
                    // Clearing the category also clears the item, so an item from another category
                    // can't stay selected.
                    SelectedItem = null;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsItemCatInvalid = !ValidateItemCat();
                    });
                    OnPropertyChanged(nameof(AllItems));
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.HandleError(ex);
            }
        }
        /// <summary>
        /// Copies the chosen category id into CurrentItemFile before validating, so the stored id
        /// follows the last category left.
        /// </summary>
        public void OnItemCatUnfocused(object sender, FocusEventArgs e)
        {
            if (SelectedItemCat != null)
            {
                CurrentItemFile.RUB_N_ID = SelectedItemCat.IdCategory;
            }
            IsItemCatInvalid = !ValidateItemCat();
        }
        public void OnItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsItemInvalid = !ValidateItem();
                });
            }
            catch (Exception ex)
            {
                Utils.Utils.HandleError(ex);
            }
        }
        /// <summary>
        /// Stores the chosen item's id as TYP_N_ID, then updates the item error flag.
        /// </summary>
        public void OnItemUnfocused(object sender, FocusEventArgs e)
        {
            if (SelectedItem != null)
            {
                CurrentItemFile.TYP_N_ID = SelectedItem.IdItem;
            }
            IsItemInvalid = !ValidateItem();
        }
        public void OnViriNQtyUnfocused(object sender, FocusEventArgs e)
        {
            IsVIRI_N_QTYInvalid = !ViriNQtyValid();
        }
        public void OnAmtUnfocused(object sender, FocusEventArgs e)
        {
            Is_AmountInvalid = !AmtValid();
        }
        public void OnViriChComplInfoUnfocused(object sender, FocusEventArgs e)
        {
            IsVIRI_CH_COMPL_INFO_Invalid = !ComplInfoValid();
        }
        /// <summary>
        /// Loads vehicle types. When editing (IdItem above 0), it preselects the type whose
        /// TYP_N_ID matches the stored item. It returns 1 when the list is empty.
        /// </summary>
        public async Task<double> GetTypeVehicules()
        {
            try
            {
                AllArcaniaTypeVehicle = new ObservableCollection<ArcaniaTypeVehicule>();
                var data = await _apiService.ArcaniaGetListTypeVehicules();
                AllArcaniaTypeVehicle = new ObservableCollection<ArcaniaTypeVehicule>(data);
                if (CurrentItemFile?.IdItem > 0)
                {
                    SelectedTypeVehicle = AllArcaniaTypeVehicle.Where(x => x.TYP_N_ID == CurrentItemFile.TYP_N_ID).FirstOrDefault();
                }
                return AllArcaniaTypeVehicle.Count <= 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            return 0;
        }
        /// <summary>
        /// Loads energies. When editing, it preselects by label, so it needs VehicleItemFile filled
        /// first, as GetDataAsync does.
        /// </summary>
        public async Task<double> GetArcaniaEnergies()
        {
            try
            {
                // Cleared here as well. It is set back to true only on the path after a handled
                // error, because both other paths return inside the try.
                CanInitiateGetListItemsAsync = false;
                AllArcaniaEnergies = new ObservableCollection<ArcaniaVehiculeEnergy>();
                List<ArcaniaVehiculeEnergy> energies = await _apiService.ArcaniaGetEnergies();
                AllArcaniaEnergies = new ObservableCollection<ArcaniaVehiculeEnergy>(energies);

                if (CurrentItemFile?.IdItem > 0)
                {
                    SelectedEnergy = AllArcaniaEnergies.Where(x => x.TTVE_CH_LABEL == VehicleItemFile.EnergyLabel).FirstOrDefault();
                }
                return AllArcaniaEnergies.Count <= 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            CanInitiateGetListItemsAsync = true;
            return 0;
        }

        /// <summary>
        /// Opens the leave-page confirmation on the main thread. The tab-reselected flag goes to
        /// the popup through ConfirmationPopupOptions, and the leave constants identify the action
        /// to confirm.
        /// </summary>
        public async Task LeavePg(bool isOnTabReselected)
        {
            ConfirmationPopupOptions _popupOptions = new ConfirmationPopupOptions { IsOnTabReselected = isOnTabReselected };
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, _popupOptions));
                });
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
        }
        #endregion

    }
}
