/*
 * Shows a selected message's details: hides the built-in navigation bar, sets up the custom top
 * bar with the message status, then binds a view model given navigation, dialog and popup services
 * and passes it the chat control.
 */
using SollaRia.Models;
using SollaRia.ViewModels;
using SollaRia.Views.NavBars;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Chat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageDetailsPage : ContentPage
    {
        MessageDetailsViewModel viewModel;

        public MessageDetailsPage(FlyoutPageItem selectedMsg)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            topNavBar.Init(this, true, selectedMsg.Status, false);

            viewModel =
                new MessageDetailsViewModel(
                    Navigation,
                    Acr.UserDialogs.UserDialogs.Instance,
                    PopupNavigation.Instance);
            BindingContext = viewModel;
            // Must run after InitializeComponent and after the view model is created, because both
            // sfChatMsgs and viewModel are null before those steps.
            SetXNameToVM();
        }

        void SetXNameToVM()
        {
            viewModel.SfChatMsgs = sfChatMsgs;
            viewModel.UpdateUI();
        }

    }
}
