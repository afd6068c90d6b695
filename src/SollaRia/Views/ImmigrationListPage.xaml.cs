/*
 * Runs the immigration list screen by building its view model with dialog, popup and API services,
 * binding to it, and handing it this page and the tab view so the model can drive the UI directly.
 * Tab selection changes and checklist loading are passed on to the model.
 */
using System;
using System.Threading.Tasks;
using SollaRia.Helpers;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImmigrationListPage : ContentPage, ImmigrationListViewModel.IHasSfListView
    {
        ImmigrationListViewModel viewModel;

        public ImmigrationListPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The page draws its own top bar, so the system navigation bar is hidden first.
            topNavBar.Init(this, true, Settings.ServiceName, true);
            viewModel = new ImmigrationListViewModel(Navigation,
                                                 Acr.UserDialogs.UserDialogs.Instance,
                                                 PopupNavigation.Instance, new ApiService(new RequestProvider()));
            BindingContext = viewModel;
            // Must run after InitializeComponent, otherwise sfTabViewImmigration is not yet
            // created.
            SetXNameToVM();
        }

        protected override void OnBindingContextChanged()
        {
            // Setting BindingContext in the constructor triggers this, so View is set then; any
            // other context type is skipped.
            if (BindingContext is ImmigrationListViewModel bindingContext)
            {
                bindingContext.View = this;
            }

            base.OnBindingContextChanged();
        }

        private void SetXNameToVM()
        {
            viewModel.CurrentPage = this;
            viewModel.SfTabViewImmigration = sfTabViewImmigration;
        }
        private void SelectionChangedSfTabViewImmigrationList(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            viewModel.SelectionChangedSfTabViewImmigrationList(sender, e);
        }
        /// <summary>
        /// Both lists are looked up by name on each access, not cached.
        /// </summary>
        SfListView ImmigrationListViewModel.IHasSfListView.SfListviewForCustomServiceUI => customServiceView.FindByName<SfListView>("ServicesLV");
        SfListView ImmigrationListViewModel.IHasSfListView.SfListview => sfTabViewImmigration.FindByName<SfListView>("ServicesListV");
        public async Task GetListChecklistAsync()
        {
            await viewModel.GetListChecklistAsync();
        }
    }
}
