/*
 * Shows a bank-account list page without a navigation bar, builds and binds its view model once in
 * the constructor, and asks it for data each time the page appears.
 */
using Acr.UserDialogs;
using SollaRia.Services;
using SollaRia.ViewModels.ServiceExpense.Bank;
using SollaRia.Utils;
using SollaRia.ViewModels;
using SollaRia.Services.RequestProvider;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceExpense.Bank
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BankAccountsListPage : ContentPage
    {
        #region Attributes
        BankAccountsListViewModel viewModel;
        #endregion

        #region Constructors
        public BankAccountsListPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // The view model receives the page's Navigation along with dialog, popup and API
            // service instances.
            viewModel = new BankAccountsListViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new RequestProvider()));

            BindingContext = viewModel;
        }
        #endregion

        #region Overriden Methods
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Because this runs on every appearance and not in the constructor, coming back to the
            // page calls GetData again.
            viewModel.GetData();
        }
        #endregion
    }
}
