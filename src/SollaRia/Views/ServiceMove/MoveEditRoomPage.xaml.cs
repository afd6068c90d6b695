/*
 * Builds a page with compiled XAML and no navigation bar, whose view model receives the page's
 * navigation, the shared dialog service and popup navigation, then serves as its binding context.
 */
using Acr.UserDialogs;
using SollaRia.ViewModels;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceMove
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoveEditRoomPage : ContentPage
    {
        private MoveEditRoomViewModel viewModel;

        public MoveEditRoomPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            viewModel = new MoveEditRoomViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance);
            // Bindings declared in the XAML resolve against this view model.
            BindingContext = viewModel;
        }
    }
}
