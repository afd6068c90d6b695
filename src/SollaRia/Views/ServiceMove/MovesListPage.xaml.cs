/*
 * Hosts the moves list screen: the constructor builds a MovesListViewModel with navigation,
 * dialog, popup and API services, then binds it as the page's context. The view model is handed
 * the page, the tab view and, through the IHasSfListView interface, four list views, so it can
 * drive the UI directly. Tab changes and checklist loading are forwarded to the view model.
 */
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceMove
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MovesListPage : ContentPage, MovesListViewModel.IHasSfListView
    {
        private MovesListViewModel viewModel;

        /// <summary>
        /// Looked up by name inside customServiceView on every read, not cached, so it reflects
        /// that view's current contents.
        /// </summary>
        Syncfusion.ListView.XForms.SfListView MovesListViewModel.IHasSfListView.SfListviewForCustomServiceUI
        {
            get
            {
                return customServiceView.FindByName<Syncfusion.ListView.XForms.SfListView>("ServicesLV");
            }
        }

        Syncfusion.ListView.XForms.SfListView MovesListViewModel.IHasSfListView.SfListviewForCustomServiceUIValueInventory
        {
            get
            {
                return customServiceView.FindByName<Syncfusion.ListView.XForms.SfListView>("ServicesLvValueInventory");
            }
        }

        /// <summary>
        /// Unlike the two lookups above, these return list views declared directly in this page's
        /// XAML.
        /// </summary>
        Syncfusion.ListView.XForms.SfListView MovesListViewModel.IHasSfListView.SfListview
        {
            get
            {
                return OperationsLV;
            }
        }

        Syncfusion.ListView.XForms.SfListView MovesListViewModel.IHasSfListView.SfListviewValueInventory
        {
            get
            {
                return ServicesLvValueInventory;
            }
        }

        public MovesListPage(bool isSuccess = false)
        {
            InitializeComponent();

            // The page relies on topNavBar for its header, so the system navigation bar is hidden.
            NavigationPage.SetHasNavigationBar(this, false);

            // Barra superior
            topNavBar.Init(this, true, i18n.AppResource.MOVES_LIST_MOVE, true);

            // Déclaration du View Model
            viewModel = new MovesListViewModel(Navigation, Acr.UserDialogs.UserDialogs.Instance, Rg.Plugins.Popup.Services.PopupNavigation.Instance, new ApiService(new RequestProvider()), isSuccess);

            // Assignation des liaisons de données
            BindingContext = viewModel;

            // Must run after viewModel is assigned, since it writes into it.
            SetXNameToVM();

            // After a success, the page opens on the third tab (index 2) instead of the default.
            if(isSuccess)
            {
                sfTabViewMoves.SelectedIndex = 2;
            }
        }

        #region Overrides
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void SetXNameToVM()
        {
            viewModel.CurrentPage = this;
            viewModel.SfTabViewMoves = sfTabViewMoves;
        }
        #endregion

        /// <summary>
        /// Wired from XAML; passes sender and arguments unchanged to the view model's handler.
        /// </summary>
        private async void SelectionChangedSfTabViewMoves(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            await viewModel.SelectionChangedSfTabViewMoves(sender, e);
        }

        /// <summary>
        /// The pattern variable shadows the field; setting BindingContext in the constructor
        /// triggers this, giving the view model its View.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (BindingContext is MovesListViewModel viewModel)
            {
                viewModel.View = this;
            }

            base.OnBindingContextChanged();
        }

        /// <summary>
        /// Lets other code trigger a reload of services and checklist through this page's view
        /// model.
        /// </summary>
        public async Task GetListChecklistAsync()
        {
            await viewModel.LoadServiceAndCheckList();
        }
    }
}
