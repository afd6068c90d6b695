/*
 * Shows the documents page. The constructor binds a new view model built from the page's
 * navigation, dialog and popup services, and gives that view model a reference back to the page.
 * Each time the page appears, it logs the visit and passes the view model's GetData to the shared
 * business logic's GetDataWhenLogin.
 */
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.ViewModels;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SollaRia.ViewModels.DocsViewModel;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocsPage : ContentPage, IHasSfListView
    {
        private DocsViewModel viewModel;

        public DocsPage()
        {
            InitializeComponent();

            topNavBar.Init(this, false, AppResource.BOTTOM_NAV_BAR_DOCS, true);
            viewModel = new DocsViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance);
            BindingContext = viewModel;
            SetXNameToVM();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Utils.AppCenterUtils.TrackTriggerEvent<DocsPage>(this);
            BusinessLogic.SharedInstance().GetDataWhenLogin(viewModel.GetData);
        }

        private void SetXNameToVM()
        {
            viewModel.CurrentPage = this;
        }

        public async Task GetListChecklistAsync()
        {
            await viewModel.GetListChecklistAsync();
        }

        protected override void OnBindingContextChanged()
        {
            // The pattern variable hides the field. Setting BindingContext in the constructor
            // triggers this override, so the constructor's view model also gets View set.
            if (BindingContext is DocsViewModel viewModel)
            {
                viewModel.View = this;
            }
            base.OnBindingContextChanged();
        }

        /// <summary>
        /// The list is looked up by name inside the nested custom view each time the property is
        /// read.
        /// </summary>
        SfListView IHasSfListView.SfListview => customServiceView.FindByName<SfListView>("ServicesLV");
    }
}
