/*
 * Code-behind for a dashboard page that hides the navigation bar, sets up the top bar, and binds a
 * view model built with dialog, popup and API services; it loads data when the page appears and
 * forwards combo-box selection changes to the view model.
 */
using System;
using Acr.UserDialogs;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.Utils;
using SollaRia.ViewModels.FenbeLix;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.FenbeLix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FenbeLixDashboardPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and set as BindingContext, so the bindings and the
        /// handlers share one instance.
        /// </summary>
        FenbeLixDashboardViewModel viewModel;

        public FenbeLixDashboardPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            topNavBar.Init(this, false, i18n.AppResource.FENBELIX_DASHBOARD_TRACKING_MOVE, false);
            viewModel = new FenbeLixDashboardViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new RequestProvider()));
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            // While isDataLoaded is true, nothing is reloaded, so returning to the page does not
            // fetch again.
            if (!viewModel.isDataLoaded){
                base.OnAppearing();
                viewModel.GetData();
            }

        }

        void OnFileSelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // Exceptions from the view model go to Utils.HandleError instead of leaving the event
            // handler.
            try{
                viewModel.OnFileSelectionChanged(sender, e);
            }catch(Exception ex){
                Utils.Utils.HandleError(ex);
            }
        }
    }
}
