/*
 * Builds the accommodation details screen around a view model created from the selected
 * accommodation and the list count, then hands that view model the top navigation bar and the page
 * itself before asking it to refresh the UI. The comment and rank combo box events are passed
 * straight through to the view model.
 */
using SollaRia.Models.Zenvivan.ServiceAccommodation.Properties;
using SollaRia.ViewModels.ServiceAccommodation.Properties;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceAccommodation.Properties
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccommodationFullDetailsPage : ContentPage
    {
        private readonly AccommodationFullDetailsViewModel viewModel;

        public AccommodationFullDetailsPage(Accommodation selectedAccommodation, int accommodationListCount)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // The view model gets this page's Navigation, the shared dialog and popup services,
            // and a new ApiService.
            viewModel = new AccommodationFullDetailsViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, selectedAccommodation, accommodationListCount, new ApiService(new RequestProvider()));
            BindingContext = viewModel;

            // Must follow InitializeComponent, which assigns topNavBar, and the view model's
            // creation.
            SetXNameToVM();
        }

        private void SetXNameToVM()
        {
            this.viewModel.TopNavBarAccommodationFullDetails = topNavBar;
            this.viewModel.CurrentPage = this;

            // Runs only after both references are set, so UpdateUI can use them.
            viewModel.UpdateUI();
        }

        private void OnCommentUnfocused(object sender, FocusEventArgs e)
        {
            this.viewModel.OnCommentUnfocused(sender, e);
        }

        private void OnRankSelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            this.viewModel.OnRankSelectionChanged(sender, e);
        }
    }
}
