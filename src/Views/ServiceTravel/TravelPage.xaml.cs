/*
 * Builds the travel screen: it loads the XAML, gives the top bar the translated travel title, then
 * binds a TravelViewModel that receives the page's navigation plus the shared dialog and popup
 * services.
 */
namespace SollaRia.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TravelPage : ContentPage {
        
        public TravelPage() {
            this.InitializeComponent();
            this.topNavBar.Init(this, true, SollaRia.i18n.AppResource.TRAVEL_TRAVEL, false);
            this.BindingContext = new SollaRia.ViewModels.ServiceTravel.TravelViewModel(this.Navigation, Acr.UserDialogs.UserDialogs.Instance, Rg.Plugins.Popup.Services.PopupNavigation.Instance);
        }
    }
}
