/*
 * Shows the list of vehicles for a move, hiding the stock navigation bar in favour of a custom top
 * bar with a back button. The constructor builds the view model with dialog, popup and API
 * services and gives it a reference back to this page. Data is reloaded each time the page
 * appears. Tap, add and delete actions are passed to the view model. The add and next handlers
 * each use their own flag to ignore repeat taps while their awaited work runs.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SollaRia.Utils;
using SollaRia.ViewModels;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceMove
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllVehicleListPage : ContentPage
    {
        readonly MoveVehicleListViewModel viewModel;
        /// <summary>
        /// Set while an add call is awaited, so a second tap in that time returns at once instead
        /// of starting another add.
        /// </summary>
        bool canClickOnAddPreciousItems = false;
        bool canClickOnNext = false;

        public AllVehicleListPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            topNavBar.Init(this, hasBackButton: true, i18n.AppResource.MOVE_ALL_VEHICLE_LIST);
            viewModel = new MoveVehicleListViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, new Services.ApiService(new Services.RequestProvider.RequestProvider()));
            BindingContext = viewModel;
            SetXNameToVM();
        }

        protected override void OnAppearing()
        {
            AppCenterUtils.TrackTriggerEvent(this);
            base.OnAppearing();
            // Runs on every appearance, not just the first, so coming back from a pushed page
            // loads the list again.
            this.viewModel.GetData();
        }

        void SetXNameToVM()
        {
            viewModel.CurrentPage = this;
        }

        void OnTapOption(object sender, EventArgs e)
        {
            viewModel.OnTapOption(sender, e);
        }

        async void AddVehicleItem(object sender, EventArgs e)
        {
            if (canClickOnAddPreciousItems)
            {
                return;
            }

            canClickOnAddPreciousItems = true;

            await viewModel.OnLoadAddVehicleItem();

            canClickOnAddPreciousItems = false;
        }

        public async Task OnConfirmDeleteVehicleItem()
        {
            await viewModel.DeleteVehicleItem();
        }

        async void NextClicked(object sender, EventArgs e)
        {
            if (canClickOnNext)
            {
                return;
            }

            canClickOnNext = true;

            // The push is not animated, and the flag is cleared only after the push task finishes.
            await this.Navigation?.PushAsync(new MoveRoomSelectionPage(), false);

            canClickOnNext = false;
        }
    }
}
