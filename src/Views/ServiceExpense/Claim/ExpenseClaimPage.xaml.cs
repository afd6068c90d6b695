/*
 * Drives a Xamarin.Forms expense-claim screen, with its logic in an ExpenseClaimViewModel. The
 * constructor builds the API service, creates the view model for the given claim id, binds the
 * page to it and calls UpdateUI. It hands the view model this page and the top nav bar. UI events
 * and the public confirmation methods pass straight through to view-model methods.
 */
using System;
using Syncfusion.XForms.ComboBox;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.Views.NavBars;
using SollaRia.Utils;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SollaRia.ViewModels.ServiceExpense.Claim;
using Acr.UserDialogs;
using System.Threading.Tasks;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseClaimPage : ContentPage
    {
        public enum RequestOf { Delete, ValidateAndSubmit, BackPage }

        ExpenseClaimViewModel viewModel;

        public ExpenseClaimPage(long EXR_N_ID)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns the x:Name field expensesList; each
            // list row is then built by calling CreateExpenseClaimItemView.
            expensesList.ItemTemplate = new DataTemplate(CreateExpenseClaimItemView);

            var requestProvider = new RequestProvider();
            var apiService = new ApiService(requestProvider);

            viewModel = new ExpenseClaimViewModel( Navigation, UserDialogs.Instance,  PopupNavigation.Instance, apiService, EXR_N_ID);


            BindingContext = viewModel;

            viewModel.ExpClaim.EXR_N_ID = EXR_N_ID;
            // Runs before UpdateUI, so the view model already holds the page and nav-bar
            // references when UpdateUI starts.
            SetXNameToVM();

            viewModel.UpdateUI();

        }
        /// <summary>
        /// Set the ControlName for page and the ControleNam for other controls that we need to use to validate the page
        /// </summary>
        void SetXNameToVM()
        {
            viewModel.CurrentPage = this;
            viewModel.TopNavBarExpenseClaim = topNavBar;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clears GotoExpenses on every appearance, including a return from another page.
            viewModel.GotoExpenses = false;
        }

        #region On Event

        #region Expense On Event 
        private void OnTapExpenseOption(object sender, EventArgs e)
        {
            viewModel.OnTapExpenseOption(sender, e);
        }

        private void OnEXR_CH_TITREUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnEXR_CH_TITREUnfocused(sender, e);
        }

        #endregion

        public void OnConfirmDeleteExpense()
        {
            viewModel.DeleteExpense();
        }
        public async Task OnConfirmDeleteExpenseClaim()
        {
            await viewModel.DeleteExpenseClaim();
        }

        public void OnConfirmValidateAndSubmitExpenseClaim()
        {
            viewModel.ValidateAndSubmitClaim();
        }

        /// <summary>
        /// The flag is passed to LeavePg unchanged.
        /// </summary>
        public async Task OnConfirmLeavePg(bool isOnTabReselected)
        {
            await viewModel.LeavePg(isOnTabReselected);
        }

        private void OnExpenseCategoryUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnExpenseCategoryUnfocused(sender, e);
        }

        private void OnBankUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnBankUnfocused(sender, e);
        }

        private void OnExpenseCategorySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This is the only handler that catches exceptions; they go to Utils.HandleError
            // instead of escaping the event callback.
            try
            {

                viewModel.OnExpenseCategorySelectionChanged(sender, e);
            }
            catch (Exception ex)
            {
                Utils.Utils.HandleError(ex);
            }
        }
        #endregion
    }
}
