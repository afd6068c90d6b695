/*
 * Lists the files of one room and lets the user add, rename and delete them through popups backed
 * by IApiService. The constructor stores the services and the room, builds the three tap commands
 * and starts the first load, which replaces AllRoomFiles and recomputes AllRoomFilesHeight. Each
 * tap handler first stores its target in SelectedRoomFile and then opens a popup.
 * SaveSelectedRoomFile and DeleteRoomFile later act on whatever SelectedRoomFile holds at that
 * moment, so that property is the state shared between a tap and the follow-up call. Every server
 * call is routed through AppPostAndGetApiRequestUtils.GetData with the loading message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;

using Xamarin.Forms;

using Acr.UserDialogs;

using Rg.Plugins.Popup.Contracts;

using SollaRia.Models;
using SollaRia.Models.Zenvivan.ServiceMove;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.i18n;
using SollaRia.Helpers;
using SollaRia.Views.Popups;

using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace SollaRia.ViewModels
{
    public class MoveRoomFileViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Source of every list, save and delete call; set once in the constructor.
        /// </summary>
        IApiService _apiService;

        private string _buttonAddRoomFileTxt = string.Empty;

        /// <summary>
        /// Starts empty so the view can bind before the first load. Each load replaces the whole
        /// collection rather than editing it, so bindings are notified through the property setter.
        /// </summary>
        private ObservableCollection<RoomFile> _allRoomFiles = new ObservableCollection<RoomFile>();

        private Room _selectedRoom = new Room();

        private string _selectedRoomTitle = string.Empty;

        /// <summary>
        /// Holds the file that the next save or delete acts on; replaced on every update, add or
        /// delete tap.
        /// </summary>
        private RoomFile _selectedRoomFile = new RoomFile();

        /// <summary>
        /// Derived from AllRoomFiles by setHeightRequest; see the worked numbers there.
        /// </summary>
        private double _allRoomFilesHeight;

        /// <summary>
        /// Gate flags read by each command's CanExecute; a flag is cleared while its handler runs
        /// so a second tap cannot open a second popup.
        /// </summary>
        private bool _canTapUpdateRoomFileCommand = true;

        private bool _canTapAddRoomFileCommand = true;

        private bool _canTapDeleteRoomFileCommand = true;

        /// <summary>
        /// Set only by ValidateReqFields.
        /// </summary>
        private bool _is_VIR_CH_COMMENT_Invalid;

        #endregion


        #region Properties

        public Label RoomFileLbl;

        /// <summary>
        /// Host page handed to every popup the tap handlers open; as a public field it raises no
        /// change notification when the owning page assigns it.
        /// </summary>
        public Page CurrentPage;

        public string ButtonAddRoomFileTxt
        {
            get => _buttonAddRoomFileTxt;
            set
            {
                _ = SetProperty(ref _buttonAddRoomFileTxt, value);
            }
        }

        public ObservableCollection<RoomFile> AllRoomFiles
        {
            get => _allRoomFiles;
            set
            {
                _ = SetProperty(ref _allRoomFiles, value);
            }
        }

        public double AllRoomFilesHeight
        {
            get => _allRoomFilesHeight;
            set
            {
                _ = SetProperty(ref _allRoomFilesHeight, value);
            }
        }

        public Room SelectedRoom
        {
            get => _selectedRoom;
            set
            {
                _ = SetProperty(ref _selectedRoom, value);
            }
        }

        public string SelectedRoomTitle
        {
            get => _selectedRoomTitle;
            set
            {
                _ = SetProperty(ref _selectedRoomTitle, value);
            }
        }

        public RoomFile SelectedRoomFile
        {
            get => _selectedRoomFile;
            set
            {
                _ = SetProperty(ref _selectedRoomFile, value);
            }
        }

        public bool Is_VIR_CH_COMMENT_Invalid
        {
            get => _is_VIR_CH_COMMENT_Invalid;
            set => SetProperty(ref _is_VIR_CH_COMMENT_Invalid, value);
        }
        #endregion

        #region Commands
        public ICommand OnTapUpdateRoomFileCommand { get; }
        /// <summary>
        /// Stores the flag and raises CanExecuteChanged so bound controls re-read
        /// _canTapUpdateRoomFileCommand; the other two CanInitiate methods follow the same pattern.
        /// </summary>
        private void CanInitiateOnTapUpdateRoomFile(bool value)
        {
            _canTapUpdateRoomFileCommand = value;
            ((Command)OnTapUpdateRoomFileCommand).ChangeCanExecute();
        }

        public ICommand OnTapAddRoomFileCommand { get; }
        private void CanInitiateOnTapAddRoomFile(bool value)
        {
            _canTapAddRoomFileCommand = value;
            ((Command)OnTapAddRoomFileCommand).ChangeCanExecute();
        }

        public ICommand OnTapDeleteRoomFileCommand { get; }
        private void CanInitiateOnTapDeleteRoomFile(bool value)
        {
            _canTapDeleteRoomFileCommand = value;
            ((Command)OnTapDeleteRoomFileCommand).ChangeCanExecute();
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor with required arguments
        /// </summary>
        public MoveRoomFileViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService, Room selectedRoom)
        {
            _apiService = apiService;

            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            SelectedRoom = selectedRoom;
            try
            {
                SelectedRoomTitle = selectedRoom.TPIT_CH_TITRE;
                // Fills the {roomTypeVariable} placeholder of the create-button resource with the
                // room title and upper-cases the whole text. A null room or title throws here, is
                // reported through HandleError, and construction carries on.
                ButtonAddRoomFileTxt = AppResource.EDIT_NAME_POPUP_CREATE.Replace("{roomTypeVariable}", SelectedRoomTitle).ToUpper();
            }
            catch (Exception ex)
            {
                Utils.Utils.HandleError(ex);
            }


            // Update and delete receive the tapped RoomFile as command parameter; add takes none
            // and starts from a fresh RoomFile.
            OnTapUpdateRoomFileCommand = new Command<RoomFile>(async (selectedRoomFile) => { await OnTapUpdateRoomFile(selectedRoomFile); }, (selectedRoomFile) => { return _canTapUpdateRoomFileCommand; });
            OnTapAddRoomFileCommand = new Command(() => { OnTapAddRoomFile(); }, () => { return _canTapAddRoomFileCommand; });
            OnTapDeleteRoomFileCommand = new Command<RoomFile>(async (selectedRoomFile) => { await OnTapDeleteRoomFile(selectedRoomFile); }, (selectedRoomFile) => { return _canTapDeleteRoomFileCommand; });

            // GetData does not await the request, so the constructor returns before AllRoomFiles
            // is filled.
            GetData();
        }
        #endregion

        #region Public/Internal methods
        public void GetData()
        {
            // Uses UserDialogs.Instance for the loading message, while the save and delete paths
            // use the injected Dialogs.
            AppPostAndGetApiRequestUtils.GetData(UserDialogs.Instance, AppResource.LOADING_MSG, new GetRequest(GetDataAsync));
        }

        /// <summary>
        /// Updates the selected RoomFile
        /// </summary>
        public async Task SaveSelectedRoomFile()
        {
            // Runs AddOrUpdateRoomFileAsync behind the loading message; the edited file must
            // already be in SelectedRoomFile.
            await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, new GetRequest(AddOrUpdateRoomFileAsync));
        }

        public async Task DeleteRoomFile()
        {
            // Deletes whatever SelectedRoomFile holds, which OnTapDeleteRoomFile sets before
            // showing the confirmation.
            await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, new GetRequest(DeleteRoomFileAsync));
        }


        private async Task OnTapUpdateRoomFile(RoomFile selectedRoomFile)
        {
            // Disabled until the popup push completes, so a double tap cannot stack two edit
            // popups.
            CanInitiateOnTapUpdateRoomFile(false);

            // Stored before the popup opens so a later SaveSelectedRoomFile sends this same
            // object.
            SelectedRoomFile = selectedRoomFile;
            await PopupNavigationUtils.PushPopupPage(new EditNamePopup(CurrentPage, selectedRoomFile, this.SelectedRoomTitle));

            CanInitiateOnTapUpdateRoomFile(true);
        }

        private async Task OnTapDeleteRoomFile(RoomFile selectedRoomFile)
        {
            CanInitiateOnTapDeleteRoomFile(false);
            // Stored before the confirmation opens because DeleteRoomFile reads SelectedRoomFile,
            // not a parameter.
            SelectedRoomFile = selectedRoomFile;
            await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(this.CurrentPage, AppResource.DO_YOU_WANT_TO_DELETE_ROOM_FILE));
            CanInitiateOnTapDeleteRoomFile(true);
        }

        private void OnTapAddRoomFile()
        {
            CanInitiateOnTapAddRoomFile(false);

            // AddOrUpdateRoomFileAsync treats a file whose VIR_N_ID is 0 as new and fills in its
            // room and VIN_N_ID links.
            SelectedRoomFile = new RoomFile();
            // The push is not awaited, so the command is enabled again straight after the popup
            // starts opening.
            PopupNavigationUtils.PushPopupPage(new EditNamePopup(CurrentPage, SelectedRoomFile, this.SelectedRoomTitle));

            CanInitiateOnTapAddRoomFile(true);
        }

        /// <summary>
        /// Adds or updates the selected room file and refreshes the room file list.
        /// </summary>
        /// <returns>1 if the returned list is empty, otherwise 0.</returns>
        public async Task<double> AddOrUpdateRoomFileAsync()
        {
            // A VIR_N_ID of 0 marks a file not yet on the server. It gets the room's TPI_N_ID and
            // title and the VIN_N_ID from Settings before the call, while existing files are sent
            // as they are.
            if (this.SelectedRoomFile.VIR_N_ID == 0)
            {
                this.SelectedRoomFile.TPI_N_ID = this.SelectedRoom.TPI_N_ID;
                this.SelectedRoomFile.TPIT_CH_TITRE = this.SelectedRoom.TPIT_CH_TITRE;
                this.SelectedRoomFile.VIN_N_ID = Settings.VinNid;
            }
            
            ApiResponseBase<List<RoomFile>> result = await _apiService.AddOrUpdateRoomFile(this.SelectedRoomFile);

            if (result != null)
            {
                // GetErrorMsg maps the reference code to a message; an empty string means the call
                // succeeded.
                string referenceErrorCode = AppPostAndGetApiRequestUtils.GetErrorMsg(result.ReferenceErrorCode);

                if (referenceErrorCode == "")
                {
                    // The list swap is posted to the main thread, so the value returned below can
                    // be computed before the UI update has run.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.AllRoomFiles = new ObservableCollection<RoomFile>(result?.Result);
                        setHeightRequest();
                    });

                    // Example: the server returns 3 files, so 0 is returned; it returns none, so 1
                    // is returned. The error paths below show an alert and fall through to 0.
                    return result?.Result.Count == 0 ? 1 : 0;
                }
                else
                {
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(referenceErrorCode, "CLOSE", this));
                }
            }
            else
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup("apiResponseBase null", "CLOSE", this));
            }
            return 0;
        }

        /// <summary>
        /// Deletes the selected room file and reloads the room file list.
        /// </summary>
        /// <returns>0 on success, 1 on failure.</returns>
        public async Task<double> DeleteRoomFileAsync()
        {
            // The reply carries no list, so success is followed by a fresh fetch.
            ApiResponseBase<object> result = await _apiService.DeleteRoomFile(this.SelectedRoomFile);

            if (result == null)
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup("apiResponseBase null", "CLOSE", this));
                return 1;
            }

            string referenceErrorCode = AppPostAndGetApiRequestUtils.GetErrorMsg(result.ReferenceErrorCode);

            if (referenceErrorCode == "")
            {
                // Reloads from the server instead of removing the item locally, so AllRoomFiles
                // and its height match the server after a delete.
                await GetListRoomFileAsync();
                return 0;
            }

            await PopupNavigationUtils.PushPopupPage(new AlertPopup(referenceErrorCode, "CLOSE", this));

            return 1;
        }

        #endregion

        #region Private methods
        /// <summary>
        /// For initialization background thread operations.
        /// </summary>
        /// <returns>Always 0.</returns>
        private async Task<double> GetDataAsync() 
        {
            // Passed as the GetRequest delegate by GetData.
            return await GetListRoomFileAsync();
        }

        private async Task<double> GetListRoomFileAsync()
        {
            try
            {
                // A null apiResponse throws when Result is read, and ObservableCollection rejects
                // a null list. Both reach HandleError and leave the previous AllRoomFiles in
                // place.
                ApiResponseBase<List<RoomFile>> apiResponse = await _apiService.GetListRoomFile(this.SelectedRoom.TPI_N_ID);

                AllRoomFiles = new ObservableCollection<RoomFile>(apiResponse.Result);
                setHeightRequest();

            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            return 0;
        }

        /// <summary>
        /// Validates required fields of the view. Returns false if there is any validation fails, returns true if all validations pass. It flags the invalid field when a validation fails.
        /// </summary>
        /// <returns>Returns false if there is any validation fails, returns true if all validations pass.</returns>
        private bool ValidateReqFields()
        {
            // The flag is set only when the comment is empty; the inner check then yields false,
            // so the flag becomes true. A filled comment returns true without clearing a flag set
            // earlier.
            if (string.IsNullOrEmpty(SelectedRoomFile.VIR_CH_COMMENT))
            {
                Is_VIR_CH_COMMENT_Invalid = !ValidateVIR_CH_COMMENT();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles Validate logic for VIR_CH_COMMENT. Return true if valid.
        /// </summary>
        /// <returns>Return true if valid.</returns>
        private bool ValidateVIR_CH_COMMENT() => !string.IsNullOrEmpty(SelectedRoomFile.VIR_CH_COMMENT);

        #endregion
        private void setHeightRequest()
        {
            // Each file takes 58 height units: 4 files give 232, and an empty list gives 0.
            AllRoomFilesHeight = AllRoomFiles.Count * 58;
        }
    }
}
