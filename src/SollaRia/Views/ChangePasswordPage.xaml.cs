/*
 * Shows a page without a navigation bar and binds it to a newly built LoginViewModel, then passes
 * focus loss on the old and new password fields to that view model.
 */
using Acr.UserDialogs;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        public ChangePasswordPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Each page instance gets its own view model, built from this page's Navigation.
            BindingContext = new LoginViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new RequestProvider()));
        }

        /// <summary>
        /// The handlers cast BindingContext on every call, so any other BindingContext type throws
        /// InvalidCastException.
        /// </summary>
        private void OnChangePwdOldUnfocused(object sender, FocusEventArgs e)
        {
            ((LoginViewModel)BindingContext).OnChangePwdOldLoseFocus(sender, e);
        }
        private void OnChangePwdNewUnfocused(object sender, FocusEventArgs e)
        {
            ((LoginViewModel)BindingContext).OnChangePwdNewLoseFocus(sender, e);
        }
    }
}
