/*
 * Builds a page that hides the standard navigation bar, sets up its own top bar and binds to a
 * view model holding navigation, dialog and popup services.
 */
using Acr.UserDialogs;
using SollaRia.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DepartureAssessmentPage : ContentPage
    {
        DepartureAssessmentViewModel viewModel;
        public DepartureAssessmentPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // topNavBar exists only after InitializeComponent runs, so this call must come after
            // it.
            topNavBar.Init(this, false, string.Empty, false);
            viewModel = new DepartureAssessmentViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance);
            BindingContext = viewModel;
        }
    }
}
