/*
 * Code-behind for a page that shows or edits one expense within an expense claim. The constructor
 * creates an ExpenseDetailsViewModel with navigation, dialog, popup and API services, makes it the
 * binding context, and then sets edit and availability flags from the arguments. Focus-loss events
 * from the date, amount and subcategory fields, along with delete and leave confirmations, are
 * passed on to the view model. The amount field's text is checked here before it reaches the view
 * model.
 */
using SollaRia.Models.Zenvivan.ServiceExpense.Claim;
using SollaRia.Models.ServiceExpense.Claim;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels.ServiceExpense.Claim;
using Rg.Plugins.Popup.Services;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceExpense.Claim
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseDetailsPage : ContentPage
    {
        private ExpenseDetailsViewModel viewModel;

        public ExpenseDetailsPage(long? Exr_n_id, CategoryExpense selectedExpenseCategory, ExpenseClaim expClaim, Expense selectedExpense = null, bool isEdit = false)
        {
            InitializeComponent();
            photosList.ItemTemplate = CreateImageItemTemplate();
            topNavBar.Init(this, true, i18n.AppResource.EXPENSE_DETAILS_EXPENSE_DETAILS, false);
            viewModel = new ExpenseDetailsViewModel(Navigation, Acr.UserDialogs.UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new RequestProvider()), selectedExpenseCategory, expClaim, selectedExpense?.EXP_N_ID);
            BindingContext = viewModel;

            // When an expense is passed in, the page shows it and is editable only if isEdit is
            // true; without one, the page always allows editing and marks no expense as available.
            if (selectedExpense != null)
            {
                viewModel.ExpenseDataFromClaims = selectedExpense;
                viewModel.IsExpenseAvailable = true;

                if (isEdit == false)
                {
                    viewModel.CanEditData = false;
                }
                else
                {
                    viewModel.CanEditData = true;
                }
            }
            else
            {
                viewModel.CanEditData = true;
                viewModel.IsExpenseAvailable = false;
            }

            viewModel.EXR_N_ID_DATA = Exr_n_id;
            SetXNameToVM();
        }

        private void SetXNameToVM()
        {
            // The view model gets a reference to this page itself.
            viewModel.CurrentPage = this;
        }

        private void OnExpenseDateUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnExpenseDateUnfocused(sender, e);
        }
        private void OnMontantUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnMontantUnfocused();
        }

        private void OnSubCategoryExpenseUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnSubCategoryExpenseUnfocused(sender, e);
        }

        public void OnConfirmDeleteExpense()
        {
            viewModel.DeleteExpense();
        }

        public async Task OnConfirmLeavePg(bool isOnTabReselected)
        {
            await viewModel.LeavePg(isOnTabReselected);
        }

        /// <summary>
        /// check wether the text is decimal or not and restrict the non-decimal values
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void montantChanged(object sender, TextChangedEventArgs e)
        {
            string text = e.NewTextValue;

            // Empty text skips the check, so clearing the field leaves viewModel.Montant
            // unchanged.
            if (!string.IsNullOrEmpty(text))
            {
                double result;
                // Only digits and a decimal point are allowed under en-GB: "12.50" passes and is
                // kept, while "12,50", "-3" or " 5" fail because thousands separators, signs and
                // whitespace are not allowed.
                if (double.TryParse(text, NumberStyles.AllowDecimalPoint, CultureInfo.CreateSpecificCulture("en-GB"), out result))
                {
                    viewModel.Montant = text;
                }
                else
                {
                    // A rejected edit sets Montant back to the text the field had before the
                    // change.
                    viewModel.Montant = e.OldTextValue;
                }
            }
        }
    }
}
