/*
 * Loads the rooms of a move from the API service and lets the user open a room's file page or go
 * on to a summary page. The constructor stores its dependencies, builds both commands, then starts
 * the load. The load goes through a shared helper with a loading message, which is given
 * GetDataAsync, and that in turn awaits GetListRooms. Each command has its own flag, cleared while
 * its navigation is awaited, so repeat taps are blocked on that command only.
 */
using Acr.UserDialogs;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan.ServiceMove;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views.ServiceMove;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels.ServiceMove
{
    public class MoveRoomSelectionViewModel : BaseViewModel
    {
        private IApiService _apiService;

        private ObservableCollection<Room> _allRooms = new ObservableCollection<Room>();
        public ObservableCollection<Room> AllRooms
        {
            get { return _allRooms; }
            set { SetProperty(ref _allRooms, value); }
        }
        public Label RoomFileLbl;
        private string _selectedRoomTitle = string.Empty;
        public string SelectedRoomTitle
        {
            get { return _selectedRoomTitle; }
            set { SetProperty(ref _selectedRoomTitle, value); }
        }

        private bool _canTapRoomCommand = true;
        public ICommand OnTapRoomCommand { get; }
        private void CanInitiateOnTapRoom(bool value)
        {
            _canTapRoomCommand = value;
            ((Command)OnTapRoomCommand).ChangeCanExecute();
        }

        private bool _canTapCompleteCommand = true;
        public ICommand OnTapCompleteCommand { get; }
        private void CanInitiateOnTapComplete(bool value)
        {
            _canTapCompleteCommand = value;
            ((Command)OnTapCompleteCommand).ChangeCanExecute();
        }

        public MoveRoomSelectionViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            _apiService = apiService;

            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            // The can-execute lambda ignores the room argument and reads only _canTapRoomCommand.
            OnTapRoomCommand = new Command<Room>(async (Room selectedRoom) => await OnTapRoom(selectedRoom), (Room selectedRoom) => _canTapRoomCommand);

            OnTapCompleteCommand = new Command(async () => await OnTapComplete(), () => _canTapCompleteCommand);

            GetData();
        }

        public void GetData()
        {
            // Uses the global UserDialogs.Instance, not the injected Dialogs.
            AppPostAndGetApiRequestUtils.GetData(UserDialogs.Instance, AppResource.LOADING_MSG, GetDataAsync);
        }

        private async Task OnTapRoom(Room selectedRoom)
        {
            // Prevent spam clicking
            CanInitiateOnTapRoom(false);

            // The tapped room is passed to the file page's constructor, and the room command stays
            // disabled until this push completes.
            await Navigation?.PushAsync(new MoveRoomFilePage(selectedRoom));

            CanInitiateOnTapRoom(true);
        }

        private async Task OnTapComplete()
        {
            // Prevent spam clicking
            CanInitiateOnTapComplete(false);

            await Navigation?.PushAsync(new MoveRoomSummaryPage());

            CanInitiateOnTapComplete(true);
        }

        private async Task<double> GetDataAsync()
        {
            return await GetListRooms();
        }

        private async Task<double> GetListRooms()
        {
            try
            {
                ApiResponseBase<System.Collections.Generic.List<Room>> roomList = await _apiService.GetListRooms();
                // Replaces the whole collection through the setter instead of adding rooms one by
                // one. If Result is null, the ObservableCollection constructor throws
                // ArgumentNullException, which the catch below handles.
                AllRooms = new ObservableCollection<Room>(roomList.Result);
                // Returns 0.0 when at least one room was loaded and 1.0 when the list is empty.
                // For example, three rooms give 0.0 and none give 1.0.
                return AllRooms.Count > 0 ? 0.0 : 1.0;
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            // Reached only after an exception has been passed to HandleError, so a failed load
            // also returns 0.0, the same value as a non-empty load.
            return 0.0;
        }
    }
}
