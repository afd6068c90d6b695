/*
 * Sets up the to-do list page by hiding the platform navigation bar, initializing the page's own
 * topNavBar with the localized title, and binding a new view model built from navigation, dialog
 * and popup services.
 */
using SollaRia.ViewModels;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToDosPage : ContentPage
    {
        private ToDosViewModel viewModel;

        public ToDosPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            // Has to run after InitializeComponent, which creates topNavBar from the XAML.
            topNavBar.Init(this, true, i18n.AppResource.TODOS_ALL_TO_DOS, false);
            viewModel = new ToDosViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance);
            BindingContext = viewModel;
        }


    }
}
