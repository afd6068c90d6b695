/*
 * Code-behind that builds its view model from the page's navigation, the shared dialog and popup
 * services and a new API service, then binds it. It also hands the view model a reference to the
 * page. Data is reloaded on every appearance, and taps and delete confirmations are forwarded to
 * the view model.
 */
using Acr.UserDialogs;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels.ServiceMove;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace SollaRia.Views.ServiceMove
    
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoveRoomSummaryPage : ContentPage
    {
        MoveRoomSummaryViewModel viewModel;

        public MoveRoomSummaryPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            topNavBar.Init(this, true, i18n.AppResource.MOVE_VALUED_INVENTORY_SUMMARY, false);
            viewModel = new MoveRoomSummaryViewModel(this.Navigation, Acr.UserDialogs.UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new RequestProvider()));
            this.BindingContext = viewModel;
            SetXNameToVM();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on each appearance, including returning from another page, so the summary is
            // refetched each time.
            viewModel.GetData();
        }

        private void OnTapRoomOption(object sender, EventArgs e)
        {
            viewModel.OnTapRoomOption(sender, e);
        }
        /// <summary>
        /// Public and awaitable so callers outside the page can trigger the view model's deletion.
        /// </summary>
        public async Task OnConfirmDeleteSummaryItem()
        {
            await viewModel.DeleteSummaryItem();
        }

        private void SetXNameToVM()
        {
            // Lets the view model reach the page and its named elements directly.
            this.viewModel.CurrentPage = this;
        }
    }
}
