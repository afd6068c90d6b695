/*
 * Hosts a school list in a tab view and passes its work to a SchoolListViewModel, which it builds
 * with navigation, dialog, popup and API services. The page gives the view model itself, its tab
 * view and two named list views, so the view model can act on them directly.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using SollaRia.i18n;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels.ServiceSchool;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchoolListPage : ContentPage, SchoolListViewModel.IHasSfListView
    {
        private SchoolListViewModel viewModel;

        public SchoolListPage()
        {
            InitializeComponent();
            Initialize();
            NavigationPage.SetHasNavigationBar(this, false);
            topNavBar.Init(this, true, AppResource.SCHOOL_LIST_SCHOOL, true);
            // The view model is built before BindingContext is set, because that assignment
            // triggers OnBindingContextChanged, which links the view model back to this page.
            viewModel = new SchoolListViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance,
                                        new ApiService(new RequestProvider()));
            BindingContext = viewModel;

            // Runs after InitializeComponent, which creates sfTabViewSchool, and after the view
            // model exists.
            SetXNameToVM();
        }

        protected override void OnBindingContextChanged()
        {
            // The pattern variable hides the field, and a binding context of any other type leaves
            // View unset.
            if (BindingContext is SchoolListViewModel viewModel)
            {
                viewModel.View = this;
            }
            base.OnBindingContextChanged();
        }


        private void SetXNameToVM()
        {
            viewModel.CurrentPage = this;
            viewModel.SfTabViewSchool = sfTabViewSchool;
        }

        private void SelectionChangedSfTabViewSchoolList(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            viewModel.SelectionChangedSfTabViewSchoolList(sender, e);
        }

        /// <summary>
        /// Both list views are looked up by name each time these properties are read, not cached.
        /// </summary>
        SfListView SchoolListViewModel.IHasSfListView.SfListviewForCustomServiceUI => customServiceView.FindByName<SfListView>("ServicesLV");
        SfListView SchoolListViewModel.IHasSfListView.SfListview => sfTabViewSchool.FindByName<SfListView>("ServicesListV");

        public async Task GetListChecklistAsync()
        {
            await viewModel.GetListChecklistAsync();
        }
    }
}
