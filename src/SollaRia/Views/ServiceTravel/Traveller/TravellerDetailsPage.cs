/*
 * Builds a traveller details screen whose logic lives in a view model. The constructor creates the
 * view model with navigation, dialog, popup and API services, the operation string and the
 * traveller, and makes it the binding context. It then hands the view model this page and the top
 * nav bar and calls UpdateUI. Each event handler wired from the markup forwards its sender and
 * arguments unchanged to a view model method.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using SollaRia.Models.Zenvivan.ServiceTravel.Traveller;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels.ServiceTravel.Traveller;
using SollaRia.Views.NavBars;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceTravel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TravellerDetailsPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every handler below reaches the
        /// same instance.
        /// </summary>
        private TravellerDetailsViewModel viewModel;

        public TravellerDetailsPage(string operation, TravelTraveller traveller)
        {
            // Must run first: it creates the named elements such as topNavBar, which SetXNameToVM
            // passes on.
            InitializeComponent();
            viewModel = new TravellerDetailsViewModel(Navigation, UserDialogs.Instance,
                PopupNavigation.Instance, new ApiService(new RequestProvider()), operation, traveller);
            BindingContext = viewModel;

            SetXNameToVM();
        }

        private void SetXNameToVM()
        {
            // The page and nav bar are assigned before UpdateUI is called, so that call runs with
            // both references already set.
            viewModel.CurrentPage = this;
            viewModel.TopNavBarTravellerDetails = topNavBar;
            viewModel.UpdateUI();
        }

        private void OnTitleUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnTitleUnfocused(sender, e);
        }

        private void OnFAM_CH_NOMUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnFAM_CH_NOMUnfocused(sender, e);
        }

        private void OnFAM_CH_PRENOMUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnFAM_CH_PRENOMUnfocused(sender, e);
        }

        private void OnFAM_CH_TELUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnFAM_CH_TELUnfocused(sender, e);
        }

        private void OnFAM_CH_EMAILUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnFAM_CH_EMAILUnfocused(sender, e);
        }

        private void OnFAM_DT_NAISSANCEUnfocused(object sender, FocusEventArgs e)
        {
            // The view model method names differ here from the handler name, as they do for the
            // passport expiration handler below.
            viewModel.OnDOBUnfocused(sender, e);
        }

        private void OnFAM_DT_EXPIRATION_PASSPORTUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnPassportExpirationDateUnfocused(sender, e);
        }

        private void OnFAM_CH_PASSPORTUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnFAM_CH_PASSPORTUnfocused(sender, e);
        }

        private void OnTitleSelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            viewModel.OnTitleSelectionChanged(sender, e);
        }

        public async Task OnConfirmLeavePg(bool isOnTabReselected)
        {
            // Public so other code can start leaving the page; the flag is passed to LeavePg as
            // given.
            await viewModel.LeavePg(isOnTabReselected);
        }

        private void OnRelationSfRadioGroupCheckedChanged(object sender, Syncfusion.XForms.Buttons.CheckedChangedEventArgs e)
        {
            viewModel.OnRelationSfRadioGroupCheckedChanged(sender, e);
        }
    }
}
