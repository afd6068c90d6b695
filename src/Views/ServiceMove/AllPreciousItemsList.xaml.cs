/*
 * Shows a move's precious items, reloading them from the view model each time the page appears,
 * and passes taps, adding and deleting to that view model. The page either reuses a view model
 * passed in or builds its own with dialogs, popups and an API service, then gives that view model
 * a reference back to the page. Two flags make repeated taps return early while an add or a push
 * to the vehicle list is still being awaited.
 */
using System;
using Acr.UserDialogs;
using SollaRia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using SollaRia.Services.RequestProvider;
using SollaRia.Services;
using Rg.Plugins.Popup.Services;

namespace SollaRia.Views.ServiceMove
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class AllPreciousItemsList : ContentPage
    {
        MovesListViewModel viewModel;
        /// <summary>
        /// True while an add is running, so true means taps are ignored.
        /// </summary>
        bool canClickOnAddPreciousItems;
        bool canClickOnNext;

        /// <summary>
        /// Reuses the caller's view model, so its state is shared with the page that opened this
        /// one.
        /// </summary>
        public AllPreciousItemsList(MovesListViewModel VM)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            topNavBar.Init(this, true, i18n.AppResource.MOVE_ALL_PRECIOUS_ITEMS_LIST, false);

            viewModel = VM;
            BindingContext = viewModel;

            SetXNameToVM();
        }

        public AllPreciousItemsList()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            topNavBar.Init(this, true, i18n.AppResource.MOVE_ALL_PRECIOUS_ITEMS_LIST, false);

            viewModel = new MovesListViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new RequestProvider()), false);
            BindingContext = viewModel;

            SetXNameToVM();
        }

        private void SetXNameToVM()
        {
            // Both constructors call this only after the binding context is set.
            viewModel.CurrentPage = this;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so coming back to this page refetches the list.
            await viewModel.GetAllPreciousItems();
        }

        void OnTapOption(object sender, EventArgs e)
        {
            viewModel.OnTapOption(sender, e);
        }

        async void AddPreciousItem(object sender, EventArgs e)
        {
            if (canClickOnAddPreciousItems)
            {
                return;
            }

            canClickOnAddPreciousItems = true;

            await viewModel.OnLoadAddPreciousItem();

            canClickOnAddPreciousItems = false;
        }

        public async System.Threading.Tasks.Task OnConfirmDeletePreciousItem()
		{
            await viewModel.DeletePreciousItem();
        }

        async void nextClicked(object sender, EventArgs e)
        {
            if (canClickOnNext)
            {
                return;
            }

            canClickOnNext = true;

            // The push is not animated, and the flag is cleared only after the push completes.
            await Navigation?.PushAsync(new AllVehicleListPage(), false);

            canClickOnNext = false;
        }
    }
}
