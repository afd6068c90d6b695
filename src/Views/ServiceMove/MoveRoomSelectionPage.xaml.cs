/*
 * Sets up the move room-selection screen by hiding the stock navigation bar, titling the custom
 * top bar and binding a view model given this page's navigation, dialogs, popups and an API
 * service.
 */
using Acr.UserDialogs;
using SollaRia.ViewModels.ServiceMove;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.Utils;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceMove
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoveRoomSelectionPage : ContentPage
    {
        readonly MoveRoomSelectionViewModel viewModel;

        public MoveRoomSelectionPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // topNavBar comes from the XAML, so this call needs InitializeComponent to have run
            // first.
            topNavBar.Init(this, true, i18n.AppResource.MOVE_ROOM_SELECTION_ROOM_SELECTION, false);
            viewModel = new MoveRoomSelectionViewModel(Navigation,
                                        UserDialogs.Instance,
                                        PopupNavigation.Instance,
                                        new ApiService(new RequestProvider())
                                        );
            // Set last so bindings see the fully built view model.
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
