/*
 * Shows one school's details: it hides the standard navigation bar, sets up its own top bar, and
 * hands the school, page and top bar to a view model that refreshes the UI and handles tab
 * changes.
 */
using System;
using FFImageLoading.Svg.Forms;
using Plugin.DeviceInfo;
using Syncfusion.XForms.TabView;
using SollaRia.i18n;
using SollaRia.Models.Zenvivan.ServiceSchool;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels.ServiceSchool;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchoolDetailsPage : ContentPage
    {
        private SchoolDetailsViewModel viewModel;

        public SchoolDetailsPage(School selectedSchool)
        {
            InitializeComponent();
            
            NavigationPage.SetHasNavigationBar(this, false);
            topNavBar.Init(this, true, AppResource.SCHOOL_DETAILS_SCHOOL, true);

            // Each page builds its own ApiService over a new RequestProvider.
            viewModel = new SchoolDetailsViewModel(Navigation, Acr.UserDialogs.UserDialogs.Instance, Rg.Plugins.Popup.Services.PopupNavigation.Instance, selectedSchool, new ApiService(new RequestProvider()));
    
            BindingContext = viewModel;
            SetXNameToVM();
        }

        /// <summary>
        /// Runs after InitializeComponent has created topNavBar, and gives the view model the
        /// control and page before UpdateUI uses them.
        /// </summary>
        void SetXNameToVM()
        {
            viewModel.TopNavBarSchoolDetails = topNavBar;

            viewModel.CurrentPage = this;

            viewModel.UpdateUI();
        }

        /// <summary>
        /// Forwards the tab view's selection events unchanged to the view model.
        /// </summary>
        void SelectionChangedSfTabViewSchoolDetails(System.Object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            viewModel.SelectionChangedSfTabViewSchoolDetails(sender, e);
        }
    }
}
