using Acr.UserDialogs;
using SollaRia.Models.Zenvivan.ServiceAccommodation.Properties;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels.ServiceAccommodation.Properties;
using SollaRia.Views.NavBars;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceAccommodation.Properties
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccommodationDetailsPage : ContentPage
    {
        // Fields
        private AccommodationDetailsViewModel viewModel;

        // Constructors
        public AccommodationDetailsPage(Accommodation selectedAccommodation, int accommodationListCount)
        {
            InitializeComponent();

            //Make sure navigation nar is not enabled. We will use a custom one
            //Name of the custom NavBar attached to the ContentPage is "topNavBar"
            NavigationPage.SetHasNavigationBar(this, false);

            // The view model is built before BindingContext and SetXNameToVM, which both read it.
            viewModel = new AccommodationDetailsViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, selectedAccommodation, accommodationListCount,
                new ApiService(new RequestProvider()));
            BindingContext = viewModel;

            // Runs only after InitializeComponent and the view model exist, because it hands the
            // XAML-created topNavBar to the view model.
            SetXNameToVM();
        }

        //Methods
        private void SetXNameToVM()
        {
            viewModel.TopNavBarAccommodationDetails = topNavBar;
            viewModel.CurrentPage = this;
            // UpdateUI comes last so that the nav bar and the page are already assigned when it
            // runs.
            viewModel.UpdateUI();
        }

        //On ContentPage OnAppearing is used to call "Get" functions it is best ot use OnAppearing
        //instead of the constructor. Reason beging that the constructor will only be triggered once the first time the page is loaded.
        //This causes issues in scenarios where the Tab changes but the page is still the same
        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.GetData();
        }
    }
}
