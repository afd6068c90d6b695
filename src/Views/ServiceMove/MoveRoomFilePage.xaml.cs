/*
 * Shows the file list for one room during a move and hands loading, saving and deleting to a view
 * model that is given this page, navigation, dialog and popup services and an API client. The Save
 * and Next handlers each set a boolean flag so that repeated taps are ignored while their async
 * work runs. Next opens the item file page for the same room.
 */
using System;
using System.Threading.Tasks;

using Acr.UserDialogs;
using SollaRia.Models.Zenvivan.ServiceMove;
using SollaRia.Services;
using SollaRia.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceMove
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoveRoomFilePage : ContentPage
    {
        private MoveRoomFileViewModel viewModel;
        /// <summary>
        /// True while a save is running, so any tap in that time returns early.
        /// </summary>
        private bool _canTapSave;
        private bool _canClickOnNext;
        private Room SelectedRoom;

        public MoveRoomFilePage(Room selectedRoom)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            topNavBar.Init(this, true, SollaRia.i18n.AppResource.MOVE_ROOM_FILE_LIST, false);
            SelectedRoom = selectedRoom;
            viewModel = new MoveRoomFileViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new SollaRia.Services.RequestProvider.RequestProvider()), selectedRoom);
            BindingContext = viewModel;
            SetXNameToVM();
        }

        private void SetXNameToVM()
        {
            viewModel.CurrentPage = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public async void OnClickSaveRoomFile(RoomFile roomFile)
        {
            if (_canTapSave)
            {
                return;
            }
            _canTapSave = true;
            // Only the comment is copied from the passed file onto the view model's selected file
            // before saving.
            viewModel.SelectedRoomFile.VIR_CH_COMMENT = roomFile.VIR_CH_COMMENT;
            await viewModel.SaveSelectedRoomFile();
            _canTapSave = false;
        }

        public async Task OnConfirmDeleteRoomFile()
        {
            await viewModel.DeleteRoomFile();
        }

        private async void nextClicked(object sender, EventArgs e)
        {
            if (_canClickOnNext)
            {
                return;
            }
            _canClickOnNext = true;
            // Navigation may be null, so the push is awaited only if a task was returned, and the
            // flag is cleared in both cases.
            var pushTask = Navigation?.PushAsync(new MoveRoomItemFilePage(SelectedRoom, null, null, null), false);
            if (pushTask != null)
            {
                await pushTask;
            }
            _canClickOnNext = false;
        }
    }
}
