/*
 * Code-behind for a page that lists item files by room file. The constructor builds a
 * MoveRoomItemFileViewModel from navigation, dialog and popup services, an ApiService and the
 * optional room file and item lists, sets it as the binding context, and gives it this page as
 * CurrentPage. Event handlers pass their work to the view model.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaRia.Models.Zenvivan.ServiceMove;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels.ServiceMove;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SollaRia.Utils;
using SollaRia.i18n;

using Acr.UserDialogs;

namespace SollaRia.Views.ServiceMove
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoveRoomItemFilePage : ContentPage
    {
        MoveRoomItemFileViewModel viewModel;
        /// <summary>
        /// Despite its name, this is true while an add-item load is running, and AddItemFile
        /// returns early while it is set.
        /// </summary>
        private bool canClickOnAddItemFile = false;

        public MoveRoomItemFilePage(Room selectedRoomFile, List<RoomFile> roomFileList=null, List<ItemFile> itemsList= null, RoomFile preSelectedRoomFile=null)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            topNavBar.Init(this, true, AppResource.MOVES_LIST_ITEM_BY_ROOM_FILE, true);

            viewModel = new MoveRoomItemFileViewModel(
                Navigation, 
                UserDialogs.Instance, 
                PopupNavigation.Instance, 
                new ApiService(new RequestProvider()), 
                selectedRoomFile,
                roomFileList,
                itemsList,
                preSelectedRoomFile);
            BindingContext = viewModel;

            SetXNameToVM();
        }

        void SetXNameToVM()
        {
            // Gives the view model a reference to this page instance.
            viewModel.CurrentPage = this;
        }

        async void OnRoomFileSelectionChanged(System.Object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            await viewModel.OnRoomFileSelectionChanged(sender, e);
        }
        void OnTapOption(object sender, System.EventArgs e)
        {
            viewModel.OnTapOption(sender, e);
            // The cast requires e to be TappedEventArgs whose Parameter is an ItemFile, or it
            // throws InvalidCastException.
            ItemFile tappedItemFile = (ItemFile)((TappedEventArgs)e).Parameter;
            viewModel.SelectedItemFile = tappedItemFile;
        }

        public async Task OnConfirmDeleteItemFile()
        {
            // Public, so code outside the page can trigger the view model's delete.
            await viewModel.DeleteItemFile();
        }

        async void AddItemFile(object sender, System.EventArgs e)
        {
            if(canClickOnAddItemFile)
            {
                return;
            }
            // Set before the await so a second tap during OnLoadAddItem hits the early return,
            // then cleared once it completes.
            canClickOnAddItemFile = true;
            await viewModel.OnLoadAddItem();
            canClickOnAddItemFile = false;
        }
    }
}
