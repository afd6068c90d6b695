/*
 * Sets up the login screen without a navigation bar and binds it to a view model built with
 * navigation, dialog, popup and API services. On Android, when a stored setting allows it, the
 * page requests notification permission each time it appears. The field focus-loss events are
 * forwarded to the view model.
 */
using SollaRia.Helpers;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The unfocus handlers cast BindingContext to LoginViewModel, so binding another type
            // here would make them throw.
            BindingContext = new LoginViewModel(Navigation, Acr.UserDialogs.UserDialogs.Instance, Rg.Plugins.Popup.Services.PopupNavigation.Instance, new ApiService(new RequestProvider()));
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (Device.RuntimePlatform == Device.Android && Settings.CanAskForNotifPermission)
            {
                // Because OnAppearing is async void, the page is shown without waiting for this
                // request to finish.
                await DependencyService.Get<IPostNotificationPermissionService>().CheckAndRequestPermissions();
            }
        }

        private void OnUsernameUnfocused(object sender, FocusEventArgs e)
        {
            ((LoginViewModel)BindingContext).OnUsernameLoseFocus(sender, e);
        }

        private void OnPwdUnfocused(object sender, FocusEventArgs e)
        {
            ((LoginViewModel)BindingContext).OnPwdLoseFocus(sender, e);
        }
    }
}
