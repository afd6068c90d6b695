/*
 * Code-behind for the message list page. It builds its view model from the page's navigation,
 * dialog and popup services and an API service, binds to it, and exposes its list view to the
 * model through IHasSfListView. Each time the page appears, it records the event and passes the
 * model's GetData to BusinessLogic.GetDataWhenLogin.
 */
using SollaRia.Helpers;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.Utils;
using SollaRia.ViewModels;
using Acr.UserDialogs;
using Syncfusion.ListView.XForms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesListPage : ContentPage, MessagesListViewModel.IHasSfListView
    {
        private MessagesListViewModel viewModel;

        SfListView MessagesListViewModel.IHasSfListView.SfListview
        {
            get { return ServicesLV; }
        }

        public MessagesListPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            topNavBar.Init(this, false, i18n.AppResource.BOTTOM_NAV_BAR_MESSAGES, true);
            this.viewModel = new MessagesListViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new RequestProvider()));
            this.BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AppCenterUtils.TrackTriggerEvent(this);

            BusinessLogic.SharedInstance().GetDataWhenLogin(this.viewModel.GetData);
        }

        protected override void OnBindingContextChanged()
        {
            // Hands the page to whichever MessagesListViewModel becomes the binding context,
            // including the one set in the constructor, so the model can reach its view.
            if (BindingContext is MessagesListViewModel viewModel)
            {
                viewModel.View = this;
            }

            base.OnBindingContextChanged();
        }
    }
}
