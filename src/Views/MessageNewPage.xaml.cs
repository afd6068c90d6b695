/*
 * Code-behind for a page that composes a new message of the type passed to its constructor. It
 * builds a view model with the dialog, popup and API services, makes it the binding context and
 * gives it a reference back to the page. Data is loaded whenever the page appears. Combo box
 * events are forwarded to the view model, and leave confirmation is delegated to it.
 */
using Acr.UserDialogs;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.Utils;
using SollaRia.ViewModels;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.ComboBox;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageNewPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor; every handler and the leave confirmation go through it.
        /// </summary>
        private MessageNewViewModel viewModel;

        public MessageNewPage(String msgType)
        {
            InitializeComponent();
            topNavBar.Init(this, true, i18n.AppResource.MESSAGE_NEW_MSGS, false);
            viewModel = new MessageNewViewModel(this.Navigation, UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new RequestProvider()), msgType);
            BindingContext = viewModel;
            // Must follow the view model's creation, otherwise assigning CurrentPage would
            // dereference null.
            this.SetXNameToVM();
        }

        /// <summary>
        /// Stocke les références XName dans le ViewModel
        /// </summary>
        private void SetXNameToVM()
        {
            this.viewModel.CurrentPage = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so data reloads each time the user returns here.
            viewModel.GetData();
        }

        private void OnIdServiceUnfocused(object sender, FocusEventArgs e)
        {
            // View model errors are passed to HandleError instead of escaping the UI event.
            try
            {
                viewModel.OnIdServiceUnfocused(sender, e);
            }
            catch (Exception ex)
            {
                Utils.Utils.HandleError(ex);
            }
        }
        private void OnServiceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                viewModel.OnServiceSelectionChanged(sender, e);
            }
            catch (Exception ex)
            {
                Utils.Utils.HandleError(ex);
            }
        }

        /// <summary>
        /// Affiche la demande de confirmation de sortie de page
        /// </summary>
        /// <param name="isOnTabReselected">Vrai quand la demande est faite suite à un click/reselection de l'onglet, faux si c'est suite à un "retour back"</param>
        public async Task OnConfirmLeavePg(Boolean isOnTabReselected)
        {
            await viewModel.LeavePg(isOnTabReselected);
        }
    }
}
