/*
 * Builds the page from its compiled XAML, hides the navigation bar and binds it to a view model
 * that gets this page's navigation, the shared dialog and popup services, and an API service.
 */
using Acr.UserDialogs;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels.ServiceTravel;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreviousDemandsPage : ContentPage
    {
        public PreviousDemandsPage()
        {
            InitializeComponent();


            NavigationPage.SetHasNavigationBar(this, false);

            // Each page instance creates its own ApiService and RequestProvider.
            BindingContext = new PreviousDemandsViewModel(
                            Navigation,
                            UserDialogs.Instance,
                            PopupNavigation.Instance,
                            new ApiService(new RequestProvider()));
        }

    }
}
