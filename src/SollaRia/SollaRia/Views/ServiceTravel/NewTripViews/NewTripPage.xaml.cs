using Acr.UserDialogs;
using SollaRia.Models.Zenvivan.ServiceTravel;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels.ServiceTravel.NewTripViews;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    /// <summary>
    /// New Trip page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewTripPage : ContentPage
    {
        private NewTripViewModel viewModel;

        /// <summary>
        /// NewTripPage constructor
        /// </summary>
        /// <param name="previousPage">previous page</param>
        public NewTripPage(Travel travel, string previousPage = "PAGE_TRAVEL")
        {
            // Initializes component
            InitializeComponent ();

            // Hide NavigationBar
            NavigationPage.SetHasNavigationBar(this, false);

            // Defaults to the new-trip title. Only the exact value "PAGE_PREVIOUS_DEMANDS"
            // switches it to the recap title.
            string title = i18n.AppResource.NEW_TRIP_NEW_TRIP;

            // Change title page
            if ("PAGE_PREVIOUS_DEMANDS".Equals(previousPage))
            {
                // Calling Equals on the literal keeps a null previousPage from throwing.
                title = i18n.AppResource.NEW_TRIP_RECAP_RECAP;
            }

            topNavBar.Init(this, true, title, false);

            // Init the viewModel
            viewModel = new NewTripViewModel(Navigation, UserDialogs.Instance, Rg.Plugins.Popup.Services.PopupNavigation.Instance,
                new ApiService(new RequestProvider()), previousPage, travel);

            // Updates UI 
            BindingContext = viewModel;

            // Link UI component with their view model equivalent
            SetXNameToVM();
        }

        /// <summary>
        /// Sets XName to ViewModel to allow controls to be manipulated from the ViewModel
        /// </summary>
        void SetXNameToVM() 
        {
           // Runs after InitializeComponent, which creates newTripScrollView, and after the view
           // model exists; moving it earlier would hand the view model a null control.
           viewModel.NewTripScrollView = newTripScrollView;
           viewModel.CurrentPage = this;
        }

        /// <summary>
        /// Confirm leave NewTripPage
        /// </summary>
        public async Task OnConfirmLeavePg(bool isOnTabReselected = false)
        {
            // Leaving is decided by the view model, which also receives isOnTabReselected.
            await viewModel.LeavePg(isOnTabReselected);
        }
    }
}
