/*
 * Page that hides the platform navigation bar, sets up its own top bar with a localized title, and
 * binds to a view model built from its navigation, dialog and popup services.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using x = Xamarin.Forms;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DepartureListPage : ContentPage
    {
        private ViewModels.DepartureListViewModel viewModel;

        public DepartureListPage()
        {
            InitializeComponent();
            x.NavigationPage.SetHasNavigationBar(this, false);
            topNavBar.Init(this, false, i18n.AppResource.DEPARTURE_LIST_DEPARTURE, true);
            viewModel = new ViewModels.DepartureListViewModel(this.Navigation, Acr.UserDialogs.UserDialogs.Instance, Rg.Plugins.Popup.Services.PopupNavigation.Instance);
            // Setting this last makes the XAML bindings resolve against the fully built view
            // model.
            this.BindingContext = viewModel;
        }
    }
}
