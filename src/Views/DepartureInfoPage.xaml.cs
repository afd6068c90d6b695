/*
 * Builds a compiled XAML page that shows a localized departure title in its top bar and binds to a
 * view model given the page's navigation plus dialog and popup services.
 */
using SollaRia.i18n;
using SollaRia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DepartureInfoPage : ContentPage
    {
        DepartureInfoViewModel viewModel;

        public DepartureInfoPage()
        {
            InitializeComponent();

            // topNavBar comes from the XAML, so this must follow InitializeComponent.
            topNavBar.Init(this, false, AppResource.DEPARTURE_INFO_DEPARTURE, false);

            viewModel = new DepartureInfoViewModel(Navigation, Acr.UserDialogs.UserDialogs.Instance, Rg.Plugins.Popup.Services.PopupNavigation.Instance);

            // Set last, so XAML bindings resolve against the finished view model.
            BindingContext = viewModel;
        }
    }
}
