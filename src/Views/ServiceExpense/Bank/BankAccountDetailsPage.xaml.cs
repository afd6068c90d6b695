/*
 * Builds a bank-account details view model from the operation string and bank record it is given,
 * binds the page to it and passes the view model a reference to the page. The currency, focus and
 * confirmation handlers forward to that view model, which does the work. The page's only logic of
 * its own is clearing the selected currency on iOS when the combo box loses focus with nothing
 * selected.
 */
using SollaRia.i18n;
using SollaRia.ViewModels;
using SollaRia.ViewModels.ServiceExpense.Bank;
using SollaRia.Models.ServiceExpense.Bank;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.Views.NavBars;
using Rg.Plugins.Popup.Services;
using Acr.UserDialogs;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.ComboBox;

namespace SollaRia.Views.ServiceExpense.Bank
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BankAccountDetailsPage : ContentPage
    {
        private BankAccountDetailsViewModel viewModel;

        public BankAccountDetailsPage(string operation, ExpenseBank bankDetails)
        {
            InitializeComponent();

            topNavBar.Init(
                this,
                true,
                AppResource.BANK_ACC_DETAILS_ACC_DETAILS,
                false
            );

            // Each page gets its own ApiService over a new RequestProvider, alongside the page's
            // Navigation and the shared dialog and popup instances.
            viewModel = new BankAccountDetailsViewModel(
                Navigation, 
                UserDialogs.Instance, 
                PopupNavigation.Instance, 
                new ApiService(new RequestProvider()),
                operation,
                bankDetails);
            BindingContext = viewModel;

            // Must run after the view model is created, or the assignment inside would hit a null
            // field.
            SetXNameToVM();
        }

        private void SetXNameToVM()
        {
            viewModel.CurrentPage = this;
        }

        private void OnCurrencyChange(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            viewModel.OnCurrencyChange(sender, e);
        }

        private void OnCurrencyUnfocused(object sender, FocusEventArgs e)
        {
            SfComboBox comboBox = (SfComboBox)sender;

            // Only on iOS, an empty selection at unfocus sets SelectedCurrency to null before the
            // view model's own unfocus handler runs.
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (comboBox?.SelectedValue == null)
                {
                    viewModel.SelectedCurrency = null;
                }
            }

            viewModel.OnCurrencyUnfocused(sender, e);
        }

        private void OnAcctNameUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnAcctNameUnfocused(sender, e);
        }

        private void OnAcctOwnerUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnAcctOwnerUnfocused(sender, e);
        }

        private void OnIbanUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnIbanUnfocused(sender, e);
        }

        private void OnSwiftUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnSwiftUnfocused(sender, e);
        }

        /// <summary>
        /// Returns void, so callers cannot await the deletion, unlike OnConfirmLeavePg, which
        /// returns a Task.
        /// </summary>
        public async void OnConfirmDeleteBankDetails()
        {
            await viewModel.DeleteBankAccountAsync();
        }

        public async Task OnConfirmLeavePg(bool isOnTabReselected)
        {
            await viewModel.LeavePg(isOnTabReselected);
        }
    }
}
