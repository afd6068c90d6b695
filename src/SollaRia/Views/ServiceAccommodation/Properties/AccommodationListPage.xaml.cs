/*
 * Hosts the accommodation list screen and hands nearly all behaviour to an
 * AccommodationListViewModel that the constructor creates. The constructor builds the view model
 * with navigation, dialog, popup and API services, makes it the binding context, and passes it the
 * page and its tab view. The page gives the view model three named Syncfusion list views through
 * an explicit interface, and forwards tab selection changes and checklist loading to it.
 */
using SollaRia.ViewModels.ServiceAccommodation.Properties;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Threading.Tasks;
using SollaRia.i18n;
using SollaRia.Views.CustomViews;
using SollaRia.Views.NavBars;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace SollaRia.Views.ServiceAccommodation.Properties
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccommodationListPage : ContentPage, AccommodationListViewModel.IHasSfListView
    {
        readonly AccommodationListViewModel viewModel;

        public AccommodationListPage()
        {
            // Must run first: topNavBar, sfTabViewAccommodation and customServiceView are only
            // assigned here, so every later step depends on it.
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            topNavBar.Init(this, true, AppResource.ACCOMMODATION_LIST_ACCOMMODATION, true);
            viewModel = new AccommodationListViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new RequestProvider()));
            // Assigning a new BindingContext raises OnBindingContextChanged, which sets the view
            // model's View to this page.
            this.BindingContext = viewModel;

            this.SetXNameToVM();
        }
        protected override void OnBindingContextChanged()
        {
            // The pattern match ignores any other context, including null, so View is set only for
            // this view model type.
            if (BindingContext is AccommodationListViewModel binding) binding.View = this;
            base.OnBindingContextChanged();
        }

        private void SetXNameToVM()
        {
            viewModel.CurrentPage = this;
            viewModel.SfTabViewAccommodation = this.sfTabViewAccommodation;
        }
        Syncfusion.ListView.XForms.SfListView AccommodationListViewModel.IHasSfListView.SfListviewForCustomServiceUI
        {
            get
            {
                // Looked up by name on every read, not cached, so it returns whatever list is in
                // the named view at that moment.
                return this.customServiceView.FindByName<Syncfusion.ListView.XForms.SfListView>("ServicesLV");
            }
        }

        Syncfusion.ListView.XForms.SfListView AccommodationListViewModel.IHasSfListView.SfListview
        {
            get
            {
                return this.sfTabViewAccommodation.FindByName<Syncfusion.ListView.XForms.SfListView>("ServicesListV");
            }
        }
        Syncfusion.ListView.XForms.SfListView AccommodationListViewModel.IHasSfListView.SfListviewSelection
        {
            get
            {
                return this.sfTabViewAccommodation.FindByName<Syncfusion.ListView.XForms.SfListView>("ServicesListSelection");
            }
        }
        void SelectionChangedSfTabViewAccommodationList(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            // Wired from XAML; passes the sender and event arguments through unchanged.
            viewModel.SelectionChangedSfTabViewAccommodationList(sender, e);
        }

        public async Task GetListChecklistAsync()
        {
            await viewModel.GetListChecklistAsync();
        }
    }
}
