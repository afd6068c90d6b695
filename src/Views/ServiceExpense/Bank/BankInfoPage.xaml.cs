/*
 * Page code-behind that sets up the shared top bar and binds a BankInfoViewModel built from this
 * page's services.
 */
using Acr.UserDialogs;
using SollaRia.Views.NavBars;
using SollaRia.ViewModels.ServiceExpense.Bank;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace SollaRia.Views.ServiceExpense.Bank
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BankInfoPage : ContentPage
    {
        BankInfoViewModel viewModel;

        public BankInfoPage()
        {
            InitializeComponent();

            // The false is showService, so the service views are hidden while the back arrow keeps
            // its default.
            topNavBar.Init(this, true, i18n.AppResource.BANK_INFO_BANK_INFO, false);

            viewModel = new BankInfoViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance);
            BindingContext = viewModel;
        }
    }
}
