/*
 * Code-behind for the profile screen. The constructor sets up the top navigation bar, builds a
 * ProfileViewModel with navigation, dialog, popup and API services, binds it, and then gives it a
 * reference to this page. Field unfocus events and leave requests are passed on to that view
 * model, which does the actual work.
 */
using System;
using Xamarin.Forms;
using SollaRia.ViewModels;
using Rg.Plugins.Popup.Services;
using SollaRia.Services;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.TextInputLayout;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SollaRia.Views.NavBars;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// BackPage is explicitly 2, so ChangePassword takes the next value, 3.
        /// </summary>
        public enum RequestOf { BackPage = 2, ChangePassword }

        ProfileViewModel viewModel;

        public ProfilePage()
        {
            InitializeComponent();
            topNavBar.Init(this, true, i18n.AppResource.PROFILE_PROFILE, false);
            viewModel = new ProfileViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new Services.RequestProvider.RequestProvider()));
            BindingContext = viewModel;
            // Runs after the view model exists, so CurrentPage is set before any handler below can
            // reach the view model.
            SetXNameToVM();
        }

        void SetXNameToVM()
        {
            viewModel.CurrentPage = this;
        }

        /// <summary>
        /// Each unfocus handler passes its sender and arguments unchanged to the matching view
        /// model method.
        /// </summary>
        void OnFAM_CH_FIRSTNAMEUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnFAM_CH_FIRSTNAMEUnfocused(sender, e);
        }

        void OnFAM_CH_LASTNAMEUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnFAM_CH_LASTNAMEUnfocused(sender, e);
        }

        void OnFAM_CH_TELUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnFAM_CH_TELUnfocused(sender, e);
        }

        void OnFAM_CH_EMAILUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnFAM_CH_EMAILUnfocused(sender, e);
        }

        public async Task OnConfirmLeavePg(bool isOnTabReselected)
        {
            // The flag picks which reason string LeavePg receives: true gives TAB_RESELECTED,
            // false gives PROFILE_BACK.
            string reason = isOnTabReselected ? "TAB_RESELECTED" : "PROFILE_BACK";
            await viewModel.LeavePg(reason);
        }
    }
}
