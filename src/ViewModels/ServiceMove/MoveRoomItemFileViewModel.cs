/*
 * Backs a screen that lists the item files of one room file inside the selected room, and lets the
 * user add, edit or delete them. The constructor either takes room files and items the caller
 * already has, or fetches the room files for the room through GetData. Changing the room-file
 * selection reloads AllItems from the API through GetAllRoomFileItems. Edit and delete start from
 * a per-row options popup that OnTapOption remembers and later dismisses. Delete only asks for
 * confirmation and records the item in SelectedItemFile, which DeleteItemFile then sends to the
 * API.
 */
namespace SollaRia.ViewModels.ServiceMove
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using SollaRia.Models;
    using SollaRia.Models.Zenvivan.ServiceMove;
    using SollaRia.Services;
    using SollaRia.Utils;
    using SollaRia.Views.ServiceMove;
    using Syncfusion.XForms.ComboBox;
    using Syncfusion.XForms.PopupLayout;
    using Xamarin.Forms;
    using SollaRia.Views.Popups;
    using SollaRia.i18n;

    public class MoveRoomItemFileViewModel : BaseViewModel
    {
        private IApiService _apiService;
        private Room _selectedRoom = new Room();
        private ItemFile _selectedItemFile = new ItemFile();
        /// <summary>
        /// Popup of the row whose options button was tapped last; set in OnTapOption and dismissed
        /// by the edit and delete handlers.
        /// </summary>
        private SfPopupLayout _currentSfPopupLayoutOptionBtn;
        private ObservableCollection<string> _roomFileList = new ObservableCollection<string>();
        private ObservableCollection<RoomFile> _allRoomFiles = new ObservableCollection<RoomFile>();
        private RoomFile _selectedRoomFile = new RoomFile();
        private ObservableCollection<ItemFile> _allItems = new ObservableCollection<ItemFile>();
        public Page CurrentPage;
        public bool CanInitiateGetListRoomFileAsync = true;
        /// <summary>
        /// Read by the CanExecute predicates of the edit and delete commands; cleared while a
        /// handler runs so repeated taps are ignored.
        /// </summary>
        private bool _canTapOptionEditCommand = true;
        private bool _canTapOptionDeleteCommand = true;

        public MoveRoomItemFileViewModel(INavigation navigation, Acr.UserDialogs.IUserDialogs dialogs,
                                            Rg.Plugins.Popup.Contracts.IPopupNavigation popupNavigation,
                                            IApiService apiService, Room selectedRoom,
                                            List<RoomFile> roomFileList = null,
                                            List<ItemFile> itemsList = null,
                                            RoomFile preSelectedRoomFile = null)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            SelectedRoom = selectedRoom;

            OnTapOptionEditCommand = new Command<ItemFile>(async (selectedItemFile) =>
                                                {
                                                    await OnTapOptionEdit(selectedItemFile);
                                                }, (selectedItemFile) => _canTapOptionEditCommand);

            OnTapOptionDeleteCommand = new Command<ItemFile>(async (selectedItemFile) =>
                                                {
                                                    await OnTapOptionDelete(selectedItemFile);
                                                }, (selectedItemFile) => _canTapOptionDeleteCommand);

            // The preloaded path is taken only when itemsList has at least one entry; in that case
            // roomFileList and preSelectedRoomFile are dereferenced, so both must be non-null. A
            // null or empty itemsList fetches room files instead and leaves AllItems empty.
            if (itemsList?.Count > 0)
            {
                AllRoomFiles = new ObservableCollection<RoomFile>(roomFileList);
                // The selection is looked up by VIR_N_ID so that SelectedRoomFile is the instance
                // held in AllRoomFiles; it becomes null if no entry matches.
                SelectedRoomFile = AllRoomFiles.Where(s => s.VIR_N_ID == preSelectedRoomFile.VIR_N_ID).FirstOrDefault();
                AllItems = new ObservableCollection<ItemFile>(itemsList);
            }
            else
                GetData();
        }

        public Room SelectedRoom { get => _selectedRoom; set => SetProperty(ref _selectedRoom, value); }
        public ItemFile SelectedItemFile { get => _selectedItemFile; set => SetProperty(ref _selectedItemFile, value); }
        public ObservableCollection<string> AllRoomFileList { get => _roomFileList; set => SetProperty(ref _roomFileList, value); }
        public ObservableCollection<RoomFile> AllRoomFiles {
            get => _allRoomFiles;
            set {
                SetProperty(ref _allRoomFiles, value);
            }
        }
        public RoomFile SelectedRoomFile { get => _selectedRoomFile; set => SetProperty(ref _selectedRoomFile, value); }
        public ObservableCollection<ItemFile> AllItems { get => _allItems; set => SetProperty(ref _allItems, value); }

        public ICommand OnTapOptionEditCommand { get; }
        /// <summary>
        /// Stores the flag and calls ChangeCanExecute so bound controls query the command's
        /// CanExecute again and enable or disable themselves.
        /// </summary>
        void CanInitiateOnTapOptionEdit(bool value)
        {
            _canTapOptionEditCommand = value;
            ((Command)OnTapOptionEditCommand).ChangeCanExecute();
        }

        public ICommand OnTapOptionDeleteCommand { get; }
        void CanInitiateOnTapOptionDelete(bool value)
        {
            _canTapOptionDeleteCommand = value;
            ((Command)OnTapOptionDeleteCommand).ChangeCanExecute();
        }

        /// <summary>
        /// The tapped StackLayout's parent is expected to be an SfPopupLayout; any other parent
        /// leaves the field null and nothing is shown. iOS calls Show(false), while other platforms
        /// open the popup at the touch point.
        /// </summary>
        public void OnTapOption(object sender, EventArgs e)
        {
            _currentSfPopupLayoutOptionBtn = ((sender as StackLayout)?.Parent as SfPopupLayout);

            if (Device.RuntimePlatform == "iOS")
                _currentSfPopupLayoutOptionBtn?.Show(false);
            else
                _currentSfPopupLayoutOptionBtn?.ShowAtTouchPoint();
        }

        async Task OnTapOptionEdit(ItemFile selectedItemFile)
        {
            CanInitiateOnTapOptionEdit(false);
            _currentSfPopupLayoutOptionBtn?.Dismiss();

            AppCenterUtils.TrackEvent("MoveRoomItemFileViewModel.OnTapOptionEdit");

            // Passes a new list holding the same RoomFile references as AllRoomFiles, together
            // with the current room file and room, and true as the last argument. This differs
            // from the add flow in OnLoadAddItem.
            await Navigation?.PushAsync(new AddPreciousItemPage(CurrentPage, SelectedRoomFile, selectedItemFile, new List<RoomFile>(AllRoomFiles), SelectedRoom, true), false);

            CanInitiateOnTapOptionEdit(true);
        }

        /// <summary>
        /// Performs no deletion. It stores the item in SelectedItemFile and shows a confirmation
        /// popup; DeleteItemFileAsync later reads SelectedItemFile.
        /// </summary>
        async Task OnTapOptionDelete(ItemFile selectedItemFile)
        {
            CanInitiateOnTapOptionDelete(false);
            _currentSfPopupLayoutOptionBtn?.Dismiss();

            SelectedItemFile = selectedItemFile;

            AppCenterUtils.TrackEvent("MoveRoomItemFileViewModel.OnTapOptionDelete");
            await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.DO_YOU_WANT_TO_DELETE_ITEM_FILE, string.Empty,
                                                                           "confirmation"), false);
            CanInitiateOnTapOptionDelete(true);
        }

        /// <summary>
        /// Runs DeleteItemFileAsync inside the shared request helper, which displays the loading
        /// message while it runs.
        /// </summary>
        public async Task DeleteItemFile() => await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, DeleteItemFileAsync);

        /// <summary>
        /// The call is not awaited, and it uses the static UserDialogs.Instance rather than the
        /// injected Dialogs.
        /// </summary>
        public void GetData() => AppPostAndGetApiRequestUtils.GetData(Acr.UserDialogs.UserDialogs.Instance, AppResource.LOADING_MSG, GetDataAsync);

        async Task<double> GetDataAsync() => await GetListRoomFileAsync();

        /// <summary>
        /// Fetches the room files for SelectedRoom.TPI_N_ID. Any exception goes to
        /// Utils.HandleError, and 0 is returned in every case.
        /// </summary>
        async Task<double> GetListRoomFileAsync()
        {
            AppCenterUtils.TrackEvent("MoveRoomItemFileViewModel.GetListRoomFileAsync");

            try
            {
                ApiResponseBase<List<RoomFile>> apiResponseBase = await _apiService.GetListRoomFile(SelectedRoom.TPI_N_ID);

                // A null response or a null Result makes the ObservableCollection constructor
                // throw ArgumentNullException, which the catch below handles; AllRoomFiles then
                // keeps its previous value.
                AllRoomFiles = new ObservableCollection<RoomFile>(apiResponseBase?.Result);
            }
            catch (Exception ex) { await Utils.HandleError(ex); }

            return 0;
        }

        public async Task<double> GetAllRoomFileItems()
        {
            AppCenterUtils.TrackEvent("MoveRoomItemFileViewModel.GetAllRoomFileItems");

            try
            {
                // AllItems is cleared before the fetch, so with no room file selected the list
                // ends up empty rather than stale.
                AllItems = new ObservableCollection<ItemFile>();
                if (SelectedRoomFile != null)
                {
                    ApiResponseBase<List<ItemFile>> apiResponseBase = await _apiService.GetListItemFile(SelectedRoomFile.VIR_N_ID);
                    AllItems = new ObservableCollection<ItemFile>(apiResponseBase.Result);
                }
                OnPropertyChanged("AllItems");
            }
            catch (Exception ex) { await Utils.HandleError(ex); }

            return 0;
        }

        /// <summary>
        /// Returns 1 on failure and 0 on success. A null response shows a fixed alert text.
        /// Otherwise GetErrorMsg maps ReferenceErrorCode to a message, and an empty message means
        /// success.
        /// </summary>
        async Task<double> DeleteItemFileAsync()
        {
            ApiResponseBase<List<ItemFile>> apiResponseBase = await _apiService.DeleteItemFile(SelectedItemFile.IdItem);

            // handle API Error
            if (apiResponseBase == null)
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup("apiResponseBase null", "CLOSE", this, ""), false);
                return 1;
            }

            string ErrorMsg = AppPostAndGetApiRequestUtils.GetErrorMsg(apiResponseBase.ReferenceErrorCode);

            if (ErrorMsg == "")
            {
                // The delete endpoint returns the remaining item list, and that list replaces
                // AllItems directly, so no second fetch is made.
                AllItems = new ObservableCollection<ItemFile>(apiResponseBase.Result);
                OnPropertyChanged("AllItems");
            }
            else
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(ErrorMsg, "CLOSE", this, ""), false);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// The sender and event args are ignored; the items are reloaded for whatever
        /// SelectedRoomFile holds when the call runs.
        /// </summary>
        public async Task OnRoomFileSelectionChanged(object sender, SelectionChangedEventArgs e) => await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetAllRoomFileItems);
        

        public async Task OnLoadAddItem()
        {
            if (ValidateReqFields())
            {
                // Passing null as the item file opens the page to add a new item in the selected
                // room file.
                await Navigation?.PushAsync(new AddPreciousItemPage(CurrentPage, SelectedRoomFile, null, new List<RoomFile>(AllRoomFiles), SelectedRoom), false);
            }
            else
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.MOVE_ROOM_ITEM_FILE_ROOM_SELECTION_MISSING, "CLOSE", this, ""), false);
            }
        }
        
        /// <summary>
        /// Fails when no room file is selected or the selected one has a TPI_N_ID of 0, for example
        /// the empty RoomFile the field starts with.
        /// </summary>
        bool ValidateReqFields()
        {
            if (SelectedRoomFile == null || SelectedRoomFile.TPI_N_ID == 0)
            {
                return false;
            }
            return true;
        }
    }
}
