/*
 * Hides the navigation bar, binds the page to a TravellersViewModel built from its Navigation, the
 * shared dialog and popup services and a new ApiService, and asks that view model to load data
 * whenever the page appears.
 */
using Acr.UserDialogs;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels.ServiceTravel.Traveller;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TravellersPage : ContentPage
    {
        private TravellersViewModel viewModel;


        public TravellersPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            viewModel = new TravellersViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new RequestProvider()));
            BindingContext = viewModel;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing fires on each appearance, not only the first, so GetData reloads every
            // time the page returns to view.
            viewModel.GetData();
        }
    }
}
