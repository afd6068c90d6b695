/*
 * Builds a page with no navigation bar, bound to a SampleViewModel that receives this page's
 * navigation and the shared dialog and popup services.
 */
using Acr.UserDialogs;
using SollaRia.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SampleViewPage : ContentPage  
    {
        #region CONSTRUCTOR

        public SampleViewPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The view model navigates through this page's own navigation stack.
            BindingContext = new SampleViewModel(Navigation,UserDialogs.Instance,PopupNavigation.Instance);
        }
        #endregion
    }
}
