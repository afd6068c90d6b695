/*
 * Backs the screen for creating or editing one expense claim: it loads the expense categories, the
 * bank accounts and, when the claim id is non-zero, the stored claim, then shows the claim's
 * expenses and state. Loading starts at UpdateUI, which runs GetDataAsync behind a loading dialog;
 * the two lists must load before GetInfoClaimAsync, because that step picks the selected category
 * and bank from them. ObjToUI turns ExpClaim into the screen's flags, and UIToObj writes the
 * selections back before UpdateClaimAsync saves a copy of the claim. The delete, submit and leave
 * taps only open confirmation popups; the public DeleteExpense, DeleteExpenseClaim and
 * ValidateAndSubmitClaim do the work but are not called from inside this class. Each command turns
 * itself off while its handler runs.
 */
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan.ServiceExpense.Claim;
using SollaRia.Models.Local;
using SollaRia.Models.ServiceExpense.Bank;
using SollaRia.Models.ServiceExpense.Claim;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views;
using SollaRia.Views.NavBars;
using SollaRia.Views.Popups;
using SollaRia.Views.ServiceExpense.Claim;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Contracts;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.TabView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.ViewModels.ServiceExpense.Claim
{
    public class ExpenseClaimViewModel : BaseViewModel
    {

        /// <summary>
        /// Replaced as a whole by GetExpenseCategory; GetInfoClaimAsync searches it by CCH_N_ID, so
        /// it must be filled before the claim is read.
        /// </summary>
        ObservableCollection<CategoryExpense> _expenseCategoriesList = new ObservableCollection<CategoryExpense>();
        /// <summary>
        /// Starts as a blank instance, not null, so ValidateExpenseCategory passes until
        /// GetInfoClaimAsync assigns a value; FirstOrDefault there sets null when the list is empty
        /// or no category matches.
        /// </summary>
        CategoryExpense _selectedExpenseCategory = new CategoryExpense();
        /// <summary>
        /// Replaced only when the bank request returns at least one account; otherwise the earlier
        /// collection stays.
        /// </summary>
        ObservableCollection<ExpenseBank> _allBankAccounts = new ObservableCollection<ExpenseBank>();
        /// <summary>
        /// Like the category, starts as a blank instance, so ValidateBank passes until loading
        /// assigns a real account or null.
        /// </summary>
        ExpenseBank _selectedBankAccount = new ExpenseBank();
        ExpenseClaim _expClaim = new ExpenseClaim();
        SfChip _selectedType = new SfChip();
        /// <summary>
        /// ObjToUI recomputes HasExpense and HasNoExpense as opposites; these starting values only
        /// last until the first load finishes.
        /// </summary>
        bool _hasExpense = true;
        bool _hasNoExpense = false;
        Expense _selectedExpense = new Expense();
        ObservableCollection<Expense> _allExpenses = new ObservableCollection<Expense>();
        /// <summary>
        /// Claim id; zero marks a claim not yet saved, which makes GetInfoClaimAsync build an empty
        /// claim instead of calling the API. UpdateClaimAsync overwrites it with the id returned by
        /// the server.
        /// </summary>
        long EXR_N_ID = 0;
        /// <summary>
        /// The option menu last opened by OnTapExpenseOption; edit and delete dismiss it before
        /// they act, and it stays null until a menu is opened.
        /// </summary>
        SfPopupLayout _currentSfPopupLayoutOptionBtn;
        IApiService _apiService;
        /// <summary>
        /// True only while OnTapAddExpense runs its save, so ValidateAndUpdateClaim opens the
        /// expense details page instead of the follow-up page.
        /// </summary>
        bool gotoexpenses = false;
        /// <summary>
        /// Validation flags for the title, category and bank, set by the unfocus handlers and by
        /// ValidateAndUpdateClaim.
        /// </summary>
        bool _isEXR_CH_TITREInvalid = false;
        bool _isExpenseCategoryInvalid = false;
        bool _isBankInvalid = false;
        /// <summary>
        /// Height for the expense list, set by ObjToUI at 48 per expense.
        /// </summary>
        double _allExpensesHeight = 0;
        /// <summary>
        /// Category can be changed only while the claim has no expenses; ObjToUI keeps this in step
        /// with the expense count.
        /// </summary>
        bool _isExpCatEditable = true;
        /// <summary>
        /// A claim counts as unsubmitted when it has no real send date; IsSubmitted is always set
        /// to the opposite value.
        /// </summary>
        bool _isUnsubmitted = false;
        bool _isSubmitted = false;

        /// <summary>
        /// Both must be set by the owning page before UpdateUI. GetInfoClaimAsync calls
        /// TopNavBarExpenseClaim.Init with CurrentPage. If the bar is null, the exception is caught
        /// there and ObjToUI is skipped.
        /// </summary>
        public Page CurrentPage;
        public TopNavBar TopNavBarExpenseClaim;

        /* start of public members */
        public long _EXR_N_ID
        {
            // Setting this through the property raises a change notification; reading the field
            // directly does not.
            get => EXR_N_ID;
            set => SetProperty(ref EXR_N_ID, value);
        }

        public ObservableCollection<CategoryExpense> AllExpenseCategories
        {
            get => _expenseCategoriesList;
            set => SetProperty(ref _expenseCategoriesList, value);
        }

        public CategoryExpense SelectedExpenseCategory
        {
            get => _selectedExpenseCategory;
            set => SetProperty(ref _selectedExpenseCategory, value);
        }

        public ObservableCollection<ExpenseBank> AllBankAccounts
        {
            get => _allBankAccounts;
            set => SetProperty(ref _allBankAccounts, value);
        }

        public ExpenseBank SelectedBankAccount
        {
            get => _selectedBankAccount;
            set => SetProperty(ref _selectedBankAccount, value);
        }

        public ExpenseClaim ExpClaim
        {
            get => _expClaim;
            set => SetProperty(ref _expClaim, value);
        }

        public SfChip SelectedType
        {
            get => _selectedType;
            set => SetProperty(ref _selectedType, value);
        }

        public bool HasNoExpense
        {
            get => _hasNoExpense;
            set => SetProperty(ref _hasNoExpense, value);
        }

        public bool HasExpense
        {
            get => _hasExpense;
            set => SetProperty(ref _hasExpense, value);
        }

        public bool GotoExpenses
        {
            get => gotoexpenses;
            set => SetProperty(ref gotoexpenses, value);
        }

        public Expense SelectedExpense
        {
            get => _selectedExpense;
            set => SetProperty(ref _selectedExpense, value);
        }

        public bool IsEXR_CH_TITREInvalid
        {
            get => _isEXR_CH_TITREInvalid;
            set => SetProperty(ref _isEXR_CH_TITREInvalid, value);
        }

        public bool IsExpenseCategoryInvalid
        {
            get => _isExpenseCategoryInvalid;
            set => SetProperty(ref _isExpenseCategoryInvalid, value);
        }

        public bool IsBankInvalid
        {
            get => _isBankInvalid;
            set => SetProperty(ref _isBankInvalid, value);
        }

        public ObservableCollection<Expense> AllExpenses
        {
            get => _allExpenses;
            set => SetProperty(ref _allExpenses, value);
        }

        public double AllExpensesHeight
        {
            get => _allExpensesHeight;
            set => SetProperty(ref _allExpensesHeight, value);
        }

        public bool IsExpCatEditable
        {
            get => _isExpCatEditable;
            set => SetProperty(ref _isExpCatEditable, value);
        }

        public bool IsUnsubmitted
        {
            get => _isUnsubmitted;
            set => SetProperty(ref _isUnsubmitted, value);
        }

        public bool IsSubmitted
        {
            get => _isSubmitted;
            set => SetProperty(ref _isSubmitted, value);
        }
        /* end of public members */

        /* start of commands */

        public ICommand OnTapAddExpenseCommand { private set; get; }
        /// <summary>
        /// Each command reads a flag like this in its CanExecute. The CanInitiate method sets the
        /// flag and calls ChangeCanExecute, so the bound control turns off while the async handler
        /// runs and a second tap is ignored. The handler turns the flag back on when it finishes.
        /// </summary>
        bool _canTapAddExpenseCommand = true;
        private void CanInitiateOnTapAddExpense(bool value)
        {
            _canTapAddExpenseCommand = value;
            ((Command)OnTapAddExpenseCommand).ChangeCanExecute();
        }

        /// <summary>
        /// The view, edit and delete commands are Command&lt;Expense&gt;, which derives from
        /// Command, so the cast in their CanInitiate methods holds.
        /// </summary>
        public ICommand OnTapViewExpenseCommand { private set; get; }
        bool _canTapViewExpenseCommand = true;
        private void CanInitiateOnTapViewExpense(bool value)
        {
            _canTapViewExpenseCommand = value;
            ((Command)OnTapViewExpenseCommand).ChangeCanExecute();
        }

        public ICommand OnTapOptionEditCommand { private set; get; }
        bool _canTapOptionEditCommand = true;
        private void CanInitiateOnTapOptionEdit(bool value)
        {
            _canTapOptionEditCommand = value;
            ((Command)OnTapOptionEditCommand).ChangeCanExecute();
        }

        public ICommand OnTapOptionDeleteCommand { private set; get; }
        bool _canTapOptionDeleteCommand = true;
        private void CanInitiateOnTapOptionDelete(bool value)
        {
            _canTapOptionDeleteCommand = value;
            ((Command)OnTapOptionDeleteCommand).ChangeCanExecute();
        }

        public ICommand OnTapValidateAndSubmitCommand { private set; get; }
        bool _canTapValidateAndSubmitCommand = true;
        private void CanInitiateOnTapValidateAndSubmit(bool value)
        {
            _canTapValidateAndSubmitCommand = value;
            ((Command)OnTapValidateAndSubmitCommand).ChangeCanExecute();
        }

        public ICommand OnTapValidateAndSubmitLaterCommand { private set; get; }
        bool _canTapValidateAndSubmitLaterCommand = true;
        private void CanInitiateOnTapValidateAndSubmitLater(bool value)
        {
            _canTapValidateAndSubmitLaterCommand = value;
            ((Command)OnTapValidateAndSubmitLaterCommand).ChangeCanExecute();
        }

        public ICommand OnTapDeleteCommand { private set; get; }
        bool _canTapDeleteCommand = true;
        private void CanInitiateOnTapDelete(bool value)
        {
            _canTapDeleteCommand = value;
            ((Command)OnTapDeleteCommand).ChangeCanExecute();
        }
        public ICommand OnTapCloseCommand { private set; get; }
        bool _canTapCloseCommand = true;
        private void CanInitiateOnTapClose(bool value)
        {
            _canTapCloseCommand = value;
            ((Command)OnTapCloseCommand).ChangeCanExecute();
        }
        /* end of commands */

        public ExpenseClaimViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService, long EXR_N_ID)
        {
            // The services are only stored here; no data loads until UpdateUI is called.
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            // Each command wraps its handler in an async lambda, so Execute returns at the first
            // await and the CanInitiate flags alone guard against overlapping runs.
            OnTapAddExpenseCommand = new Command(async () => await OnTapAddExpense(), () => _canTapAddExpenseCommand);
            // The Expense parameter comes from the bound row; the CanExecute predicates ignore it
            // and check only the flag.
            OnTapViewExpenseCommand = new Command<Expense>(async (Expense selectedExpense) => await OnTapViewExpense(selectedExpense), (Expense selectedExpense) => _canTapViewExpenseCommand);
            OnTapOptionEditCommand = new Command<Expense>(async (Expense selectedExpense) => await OnTapOptionEdit(selectedExpense), (Expense selectedExpense) => _canTapOptionEditCommand);
            OnTapOptionDeleteCommand = new Command<Expense>(async (Expense selectedExpense) => await OnTapOptionDelete(selectedExpense), (Expense selectedExpense) => _canTapOptionDeleteCommand);
            OnTapValidateAndSubmitLaterCommand = new Command(async () => await OnTapValidateAndSubmitLater(), () => _canTapValidateAndSubmitLaterCommand);
            OnTapValidateAndSubmitCommand = new Command(async () => await OnTapValidateAndSubmit(), () => _canTapValidateAndSubmitCommand);
            OnTapDeleteCommand = new Command(async () => await OnTapDelete(), () => _canTapDeleteCommand);
            OnTapCloseCommand = new Command(async () => await OnTapClose(), () => _canTapCloseCommand);


            // Uses the property so listeners see the id given by the caller, zero for a new claim.
            _EXR_N_ID = EXR_N_ID;
        }

        /// <summary>
        /// An expense can only be added to a saved claim, so this saves the claim first; with
        /// GotoExpenses true, a successful save opens ExpenseDetailsPage with the new or existing
        /// claim id.
        /// </summary>
        private async Task OnTapAddExpense()
        {
            CanInitiateOnTapAddExpense(false);

            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.OnTapAddExpense");

            GotoExpenses = true;
            await OnTapValidateAndSubmitLater();
            // Reset after the save so later saves from other taps go to the follow-up page again.
            GotoExpenses = false;

            CanInitiateOnTapAddExpense(true);
        }

        /// <summary>
        /// Opens the expense details page read-only; OnTapOptionEdit opens the same page with the
        /// last argument true for editing.
        /// </summary>
        private async Task OnTapViewExpense(Expense selectedExpense)
        {
            CanInitiateOnTapViewExpense(false);

            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.OnTapViewExpense", new Dictionary<string, string> {
                { "selectedExpense?.EXR_N_ID", "" + selectedExpense?.EXR_N_ID },
                { "SelectedExpenseCategory", "" + SelectedExpenseCategory?.ToString() },
                { "selectedExpense?.EXP_N_ID", "" + selectedExpense?.EXP_N_ID }
                });

            // The claim id is read from the expense itself, null-conditionally, together with the
            // current category and claim.
            await Navigation?.PushAsync(new ExpenseDetailsPage(selectedExpense?.EXR_N_ID, SelectedExpenseCategory, ExpClaim, selectedExpense, false), false);

            CanInitiateOnTapViewExpense(true);
        }

        private async Task OnTapOptionEdit(Expense selectedExpense)
        {
            CanInitiateOnTapOptionEdit(false);

            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.OnTapOptionEdit", new Dictionary<string, string> {
                { "selectedExpense?.EXR_N_ID", "" + selectedExpense?.EXR_N_ID },
                { "SelectedExpenseCategory", "" + SelectedExpenseCategory?.ToString() },
                { "selectedExpense?.EXP_N_ID", "" + selectedExpense?.EXP_N_ID }
                });

            // Closes the row's option menu before leaving so it does not stay open over the next
            // page.
            _currentSfPopupLayoutOptionBtn?.Dismiss();

            await Navigation?.PushAsync(new ExpenseDetailsPage(selectedExpense?.EXR_N_ID, SelectedExpenseCategory, ExpClaim, selectedExpense, true), false);

            CanInitiateOnTapOptionEdit(true);
        }

        /// <summary>
        /// Only stores the chosen expense and asks for confirmation; the deletion itself happens in
        /// DeleteExpense, which reads SelectedExpense.
        /// </summary>
        private async Task OnTapOptionDelete(Expense selectedExpense)
        {
            CanInitiateOnTapOptionDelete(false);

            _currentSfPopupLayoutOptionBtn?.Dismiss();

            // DeleteExpenseOptionAsync later uses this stored expense, so it must be set before
            // the popup opens.
            SelectedExpense = selectedExpense;


            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.OnTapOptionDelete", new Dictionary<string, string> {
                {"SelectedExpense?.EXR_N_ID", "" + SelectedExpense?.EXR_N_ID }
            });

            // Awaiting the push only waits for the popup to appear, not for the user's answer.
            await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.DO_YOU_WANT_TO_DELETE_EXPENSE, string.Empty, Constants.CONFIRMATION), false);

            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.OnTapOptionDelete", new Dictionary<string, string> {
                {"PopupNavigation?.PopupStack?.Count", "" + PopupNavigation?.PopupStack?.Count }
            });

            CanInitiateOnTapOptionDelete(true);
        }

        /// <summary>
        /// The returned task is discarded, so UpdateUI returns at once while loading goes on behind
        /// the loading dialog.
        /// </summary>
        private void GetData()
        {
            _ = AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetDataAsync);
        }

        /// <summary>
        /// The order matters: categories, then banks, then the claim, because the claim step picks
        /// its selections from the two lists loaded before it. The return value carries no data.
        /// </summary>
        private async Task<double> GetDataAsync()
        {
            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.GetDataAsync GetExpenseCategory()");
            await GetExpenseCategory();

            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.GetDataAsync GetListBanksAsync()");
            await GetListBanksAsync();

            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.GetDataAsync GetInfoClaimAsync()");
            await GetInfoClaimAsync();

            return 0;
        }

        /// <summary>
        /// Errors are handled and not rethrown, so GetDataAsync still goes on to load the claim
        /// even when the banks fail.
        /// </summary>
        private async Task GetListBanksAsync()
        {
            try
            {
                List<ExpenseBank> banks = await BusinessLogic.SharedInstance().GetListBanks();

                // A null or empty answer keeps the current bank list; for example, an empty list
                // from the server leaves AllBankAccounts as it was.
                if (banks?.Count > 0)
                {
                    AllBankAccounts = new ObservableCollection<ExpenseBank>(banks);
                }
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
        }

        private async Task GetInfoClaimAsync()
        {
            try
            {
                // The title stays the new-claim text unless a stored claim loads with no error.
                string title = AppResource.EXPENSE_RPT_NEW_CLAIM;

                if (_EXR_N_ID == 0)
                {
                    ExpClaim = new ExpenseClaim();
                    // Prefers the account whose FRI_CH_DEFAUT is the text "True"; when none is
                    // marked, it takes the first account, and with no accounts the selection
                    // becomes null and ValidateBank fails.
                    SelectedBankAccount = AllBankAccounts.Where((ba) => "True".Equals(ba.FRI_CH_DEFAUT)).FirstOrDefault();

                    if (SelectedBankAccount == null)
                    {
                        SelectedBankAccount = AllBankAccounts.FirstOrDefault();
                    }

                    // A new claim starts on the first category, or null when the category list is
                    // empty.
                    SelectedExpenseCategory = AllExpenseCategories.FirstOrDefault();
                }
                else
                {
                    var response = await _apiService.InfoClaim(_EXR_N_ID);

                    if (response != null)
                    {
                        // An empty message from GetErrorMsg means the request succeeded; any other
                        // text is shown in an alert and ExpClaim keeps its earlier value.
                        string errMsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);

                        if (errMsg == "")
                        {
                            ExpClaim = response.Result;
                            title = ExpClaim.EXR_CH_TITRE;

                            // A bank id of 0 leaves the current selection unchanged; a non-zero id
                            // with no matching account sets it to null.
                            if (ExpClaim.FRI_N_ID != 0)
                            {
                                SelectedBankAccount = AllBankAccounts.Where((b) => b.FRI_N_ID == ExpClaim.FRI_N_ID).FirstOrDefault();
                            }

                            // CCH_N_ID is nullable; a null keeps the current category selection.
                            if (ExpClaim.CCH_N_ID != null)
                            {
                                SelectedExpenseCategory = AllExpenseCategories.Where((x) => x.CCH_N_ID == ExpClaim.CCH_N_ID).FirstOrDefault(); ;

                            }

                            // AllExpenses is first set to null and then to a new copy of
                            // ExpClaim.Expenses, with one more explicit notification, so bound
                            // views reread the list several times and end up on the new
                            // collection. The new collection is separate from ExpClaim.Expenses,
                            // so later removals must update both.
                            AllExpenses = null;
                            AllExpenses = new ObservableCollection<Expense>(ExpClaim.Expenses);
                            OnPropertyChanged(nameof(AllExpenses));
                        }
                        else
                        {
                            await PopupNavigationUtils.PushPopupPage(new AlertPopup(errMsg, Constants.BUTTON_TYPE_CLOSE), false);
                        }
                    }
                    else
                    {
                        await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                    }
                }

                // Runs after every branch, including the error ones, so the bar title and the
                // flags always reflect whatever ExpClaim now holds.
                TopNavBarExpenseClaim.Init(CurrentPage, true, title, false);
                ObjToUI();
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
        }

        public void UpdateUI()
        {
            GetData();
        }

        /// <summary>
        /// Derives the screen's flags from ExpClaim. Being async void, callers cannot await it, and
        /// errors are handled here.
        /// </summary>
        public async void ObjToUI()
        {
            try
            {
                // For example, 3 expenses give HasNoExpense false, HasExpense true and a list
                // height of 3 × 48 = 144.
                HasNoExpense = ExpClaim.Expenses.Count == 0;
                HasExpense = !HasNoExpense;
                AllExpensesHeight = ExpClaim.Expenses.Count * 48;
                // A claim counts as unsubmitted when its send date is null or still equals the
                // date picker's default value.
                IsUnsubmitted = ExpClaim.EXR_DT_ENVOI == null || ExpClaim.EXR_DT_ENVOI == Constants.DEFAULT_DATE_PICKER_DATE;
                IsSubmitted = !IsUnsubmitted;
                IsExpCatEditable = ExpClaim.Expenses?.Count == 0;
                // ExpClaim and AllExpenses are announced explicitly because their contents can
                // change without the reference changing.
                OnPropertyChanged(nameof(ExpClaim));
                OnPropertyChanged(nameof(HasNoExpense));
                OnPropertyChanged(nameof(HasExpense));
                OnPropertyChanged(nameof(AllExpensesHeight));
                OnPropertyChanged(nameof(IsUnsubmitted));
                OnPropertyChanged(nameof(IsSubmitted));
                OnPropertyChanged(nameof(AllExpenses));
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
        }

        /// <summary>
        /// The sender is the tapped StackLayout; its parent is taken as the row's SfPopupLayout,
        /// and the null-conditional casts leave the field null when the layout differs.
        /// </summary>
        public void OnTapExpenseOption(object sender, EventArgs e)
        {
            _currentSfPopupLayoutOptionBtn = (sender as StackLayout)?.Parent as SfPopupLayout;

            // iOS uses Show(false); other platforms open the menu at the touch point.
            if (Device.RuntimePlatform == "iOS")
            {
                _currentSfPopupLayoutOptionBtn?.Show(false);
            }
            else
            {
                _currentSfPopupLayoutOptionBtn?.ShowAtTouchPoint();
            }
        }

        private bool ValidateEXR_CH_TITRE()
        {
            // Null or empty fails; a title of only spaces passes.
            if (String.IsNullOrEmpty(ExpClaim.EXR_CH_TITRE))
            {
                return false;
            }

            return true;
        }

        public void OnEXR_CH_TITREUnfocused(object sender, FocusEventArgs e)
        {
            // Each unfocus handler recomputes just its own field's flag, so an error shows as soon
            // as the user leaves the field.
            IsEXR_CH_TITREInvalid = !ValidateEXR_CH_TITRE();
        }

        private bool ValidateExpenseCategory()
        {
            if (SelectedExpenseCategory == null)
            {
                return false;
            }

            return true;
        }

        public void OnExpenseCategoryUnfocused(object sender, FocusEventArgs e)
        {
            IsExpenseCategoryInvalid = !ValidateExpenseCategory();
        }

        public void OnBankUnfocused(object sender, FocusEventArgs e)
        {
            IsBankInvalid = !ValidateBank();
        }

        private bool ValidateBank()
        {
            if (SelectedBankAccount == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Re-checks the category whenever the combo box selection changes. The check is queued on
        /// the main thread, so the catch only covers queuing it, not the check itself.
        /// </summary>
        public void OnExpenseCategorySelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsExpenseCategoryInvalid = !ValidateExpenseCategory();
                });
            }
            catch (Exception ex)
            {
                Utils.Utils.HandleError(ex);
            }
        }

        private bool ValidateFields()
        {
            // All three checks must pass; && stops at the first failure, in the order category,
            // title, bank.
            if (ValidateExpenseCategory() && ValidateEXR_CH_TITRE() && ValidateBank())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the selected bank and category ids into ExpClaim; a null selection leaves the id
        /// already on the claim unchanged.
        /// </summary>
        private void UIToObj()
        {
            if (SelectedBankAccount != null)
            {
                ExpClaim.FRI_N_ID = SelectedBankAccount.FRI_N_ID;
            }

            if (SelectedExpenseCategory != null)
            {
                ExpClaim.CCH_N_ID = SelectedExpenseCategory?.CCH_N_ID;
            }
        }

        /// <summary>
        /// Saves the claim without setting a send date, so the claim stays unsubmitted.
        /// </summary>
        private async Task OnTapValidateAndSubmitLater()
        {
            CanInitiateOnTapValidateAndSubmitLater(false);

            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.OnTapValidateAndSubmitLater");

            await ValidateAndUpdateClaim();

            CanInitiateOnTapValidateAndSubmitLater(true);
        }

        /// <summary>
        /// Submitting needs at least one expense: with none, an alert is shown; otherwise a
        /// confirmation popup opens, and the actual submission is done by ValidateAndSubmitClaim.
        /// </summary>
        private async Task OnTapValidateAndSubmit()
        {
            CanInitiateOnTapValidateAndSubmit(false);

            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.OnTapValidateAndSubmitLater", new Dictionary<string, string> {
                {"ExpClaim?.Expenses?.Count", "" + ExpClaim?.Expenses?.Count }
            });

            if (ExpClaim.Expenses.Count != 0)
            {
                AppCenterUtils.TrackEvent("ExpenseClaimViewModel.OnTapValidateAndSubmit", new Dictionary<string, string> {
                    {"PushAsync(new ConfirmationPopup(CurrentPage, AppResource.EXPENSE_RPT_DO_YOU_WANT_TO_SUBMIT_CLAIM, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_SUBMIT_EXP_CLAIM), false))" , "before"}
                });

                await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.EXPENSE_RPT_DO_YOU_WANT_TO_SUBMIT_CLAIM, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_SUBMIT_EXP_CLAIM), false);

                AppCenterUtils.TrackEvent("ExpenseClaimViewModel.OnTapValidateAndSubmit", new Dictionary<string, string> {
                {"PopupNavigation?.PopupStack?.Count", "" + PopupNavigation?.PopupStack?.Count }
            });
            }
            else
            {
                AppCenterUtils.TrackEvent("ExpenseClaimViewModel.OnTapValidateAndSubmit", new Dictionary<string, string> {
                    {"PushAsync(new AlertPopup(AppResource.EXPENSE_RPT_NO_EXPENSE_SUBMITTED_ERR_MSG, Constants.BUTTON_TYPE_CLOSE, null), false)" , "before"}
                });

                await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.EXPENSE_RPT_NO_EXPENSE_SUBMITTED_ERR_MSG, Constants.BUTTON_TYPE_CLOSE, null), false);

                AppCenterUtils.TrackEvent("ExpenseClaimViewModel.OnTapValidateAndSubmit", new Dictionary<string, string> {
                {"PopupNavigation?.PopupStack?.Count", "" + PopupNavigation?.PopupStack?.Count }
            });
            }

            CanInitiateOnTapValidateAndSubmit(true);
        }

        /// <summary>
        /// Only asks for confirmation; the deletion is done by DeleteExpenseClaim.
        /// </summary>
        private async Task OnTapDelete()
        {
            CanInitiateOnTapDelete(false);

            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.OnTapDelete", new Dictionary<string, string> {
                {"PushAsync(new ConfirmationPopup(CurrentPage, AppResource.EXPENSE_RPT_DO_YOU_WANT_TO_DELETE_CLAIM, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_DELETE_EXP_CLAIM), false))" , "before"}
            });

            await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.EXPENSE_RPT_DO_YOU_WANT_TO_DELETE_CLAIM, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_DELETE_EXP_CLAIM), false);

            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.OnTapDelete", new Dictionary<string, string> {
                {"PopupNavigation?.PopupStack?.Count", "" + PopupNavigation?.PopupStack?.Count }
            });

            CanInitiateOnTapDelete(true);
        }

        /// <summary>
        /// Pops the page with no unsaved-data prompt; LeavePg is the path that asks first.
        /// </summary>
        private async Task OnTapClose()
        {
            CanInitiateOnTapClose(false);

            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.OnTapClose");

            await Navigation?.PopAsync(false);

            CanInitiateOnTapClose(true);
        }

        /// <summary>
        /// Has no try/catch, so an exception here ends GetDataAsync before the banks and the claim
        /// load. A null response shows a fixed text alert. The result is always 0 and unused.
        /// </summary>
        private async Task<double> GetExpenseCategory()
        {
            ApiResponseBase<List<CategoryExpense>> response = await _apiService.GetCategoryExpense();

            if (response == null)
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup("apiResponseBase null", Constants.BUTTON_TYPE_CLOSE, this), false);
            }
            else
            {
                string errMsg;

                errMsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);

                if (errMsg == "")
                {
                    AllExpenseCategories = new ObservableCollection<CategoryExpense>(response.Result);
                }
                else
                {
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(errMsg, Constants.BUTTON_TYPE_CLOSE, this), false);
                }
            }

            return 0;
        }

        private async Task<double> UpdateClaimAsync()
        {
            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.UpdateClaimAsync");

            try
            {
                // The request is built from a copy with an empty Expenses list and the FAMS_N_ID
                // from Settings, so the expense list is not sent with the claim.
                ExpenseClaim expClaim = ExpClaim.ShallowCopy();

                expClaim.Expenses = new ObservableCollection<Expense>();

                expClaim.FAMS_N_ID = Settings.FamsNId;

                ApiResponseBase<ExpenseClaim> response = await _apiService.UpdateClaim(expClaim);

                if (response != null)
                {
                    string errMsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);

                    if (errMsg == "")
                    {
                        ExpenseClaim tempClaim = response.Result;

                        // On success the server's claim replaces ExpClaim and its id becomes
                        // _EXR_N_ID. If that id is null, the cast throws, the catch handles it and
                        // the method returns 1.
                        if (tempClaim != null)
                        {
                            ExpClaim = tempClaim;
                            _EXR_N_ID = (long)tempClaim.EXR_N_ID;
                        }

                        // 0 means saved, even when the server sent no claim back; every error path
                        // falls through to return 1.
                        return 0;
                    }
                    else
                    {
                        await PopupNavigationUtils.PushPopupPage(new AlertPopup(errMsg, Constants.BUTTON_TYPE_CLOSE), false);
                    }
                }
                else
                {
                    await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                }
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }

            return 1;
        }

        /// <summary>
        /// Returns 0 only when the server answers with no error and its res field is "OK"; any
        /// other answer returns 1.
        /// </summary>
        private async Task<double> DeleteClaimAsync()
        {
            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.DeleteClaimAsync");

            ApiResponseBase<ApiResponseBaseResult<Object>> response = await _apiService.DeleteClaim(ExpClaim);

            if (response != null)
            {
                string errMsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);

                if (errMsg == "")
                {
                    if ("OK".Equals(response.Result.res))
                    {
                        return 0;
                    }
                }
                else
                {
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(errMsg, Constants.BUTTON_TYPE_CLOSE), false);
                }
            }
            else
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
            }

            return 1;
        }

        /// <summary>
        /// Validates, copies the selections into ExpClaim, saves, and then navigates, but only when
        /// GetData reports success for UpdateClaimAsync.
        /// </summary>
        private async Task ValidateAndUpdateClaim()
        {
            try
            {
                if (ValidateFields())
                {
                    UIToObj();

                    // UpdateClaimAsync replaces ExpClaim and _EXR_N_ID on success, so the
                    // navigation below uses the saved values.
                    if (await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, UpdateClaimAsync))
                    {
                        if (GotoExpenses == true)
                        {
                            await Navigation?.PushAsync(new ExpenseDetailsPage(_EXR_N_ID, SelectedExpenseCategory, ExpClaim), false);
                        }
                        else
                        {
                            // Removes any FollowUpPage already on the stack before pushing a new
                            // one, then removes the ExpenseClaimPage, so Back from the follow-up
                            // page skips this claim screen.
                            Page followUpPg = Navigation?.NavigationStack.Where(pg => typeof(FollowUpPage).Equals(pg?.GetType())).FirstOrDefault();

                            if (followUpPg != null)
                            {
                                Navigation?.RemovePage(followUpPg);
                            }

                            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.ValidateAndUpdateClaim" , new Dictionary<string, string> {
                                {"Navigation?.PushAsync", "new FollowUpPage()"  }
                            });

                            await Navigation?.PushAsync(new FollowUpPage(), false);

                            Page expClaimPg = Navigation?.NavigationStack.Where(pg => typeof(ExpenseClaimPage).Equals(pg?.GetType())).FirstOrDefault();

                            if (expClaimPg != null)
                            {
                                AppCenterUtils.TrackEvent("ExpenseClaimViewModel.ValidateAndUpdateClaim Navigation?.RemovePage(expClaimPg)");

                                Navigation?.RemovePage(expClaimPg);
                            }
                        }
                    }
                }
                else
                {
                    // On failure only the title flag is refreshed here; the category and bank
                    // flags keep their values from their own handlers.
                    IsEXR_CH_TITREInvalid = !ValidateEXR_CH_TITRE();
                }
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
        }

        /// <summary>
        /// Runs the expense deletion behind the loading dialog for the expense stored in
        /// SelectedExpense by OnTapOptionDelete.
        /// </summary>
        public async void DeleteExpense()
        {
            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.DeleteExpense");

            await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, DeleteExpenseOptionAsync);
        }

        private async Task<double> DeleteExpenseOptionAsync()
        {
            // Clears the three date fields on SelectedExpense itself before sending the request.
            SelectedExpense.EXP_DT_CREATION = null;
            SelectedExpense.EXP_DT_DATE = null;
            SelectedExpense.EXR_DT_ENVOI = null;

            ApiResponseBase<object> response = await _apiService.DeleteExpense(SelectedExpense);

            if (response != null)
            {
                string errMsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);

                if (errMsg == "")
                {
                    // Finds the expense by EXP_N_ID and removes it from both ExpClaim.Expenses and
                    // AllExpenses, since these are separate collections; when no match is found,
                    // Remove gets null and nothing is removed.
                    Expense selExpense = ExpClaim.Expenses.Where(x => x.EXP_N_ID == SelectedExpense.EXP_N_ID).FirstOrDefault();
                    ExpClaim.Expenses?.Remove(selExpense);
                    AllExpenses?.Remove(selExpense);
                    OnPropertyChanged(nameof(AllExpenses));
                    OnPropertyChanged(nameof(ExpClaim));
                    // For example, deleting the only expense takes the count from 1 to 0, so
                    // HasNoExpense turns true, the list height becomes 0 and the category becomes
                    // editable again.
                    ObjToUI();

                    AppCenterUtils.TrackEvent("ExpenseClaimViewModel.DeleteExpenseOptionAsync", new Dictionary<string , string> {
                        {"PushAsync(new AlertPopup(AppResource.EXPENSE_DELETED, Constants.BUTTON_TYPE_CLOSE, this), false)" , "before"}
                    });

                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.EXPENSE_DELETED, Constants.BUTTON_TYPE_CLOSE, this), false);

                    AppCenterUtils.TrackEvent("ExpenseClaimViewModel.DeleteExpenseOptionAsync", new Dictionary<string, string> {
                        {"PopupNavigation?.PopupStack?.Count", "" + PopupNavigation?.PopupStack?.Count }
                    });
                }
                else
                {
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(errMsg, Constants.BUTTON_TYPE_CLOSE, this), false);
                }
            }
            else
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup("apiResponseBase null", Constants.BUTTON_TYPE_CLOSE, this), false);
            }

            return 0;
        }

        /// <summary>
        /// A claim with a null id was never saved, so the page is just popped; otherwise the server
        /// delete must succeed before navigation.
        /// </summary>
        public async Task DeleteExpenseClaim()
        {
            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.DeleteExpenseClaim" , new Dictionary<string, string> {
                {"ExpClaim?.EXR_N_ID?", "" + ExpClaim?.EXR_N_ID }
            });

            try
            {
                if (ExpClaim.EXR_N_ID != null)
                {
                    if (await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, DeleteClaimAsync))
                    {
                        // Removes the claim page, pushes a new FollowUpPage, then searches again
                        // and removes any ExpenseClaimPage still on the stack, since
                        // FirstOrDefault removes only one match each time.
                        Page expClaimPg = Navigation?.NavigationStack.Where(pg => typeof(ExpenseClaimPage).Equals(pg?.GetType())).FirstOrDefault();

                        if (expClaimPg != null)
                        {
                            Navigation?.RemovePage(expClaimPg);
                        }

                        AppCenterUtils.TrackEvent("ExpenseClaimViewModel.DeleteExpenseClaim", new Dictionary<string, string> {
                            {"Navigation?.PushAsync", "new FollowUpPage()" }
                        });

                        await Navigation?.PushAsync(new FollowUpPage(), false);

                        Page expClaimPg1 = Navigation?.NavigationStack.Where(pg => typeof(ExpenseClaimPage).Equals(pg?.GetType())).FirstOrDefault();

                        if (expClaimPg1 != null)
                        {
                            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.ValidateAndUpdateClaim Navigation?.RemovePage(expClaimPg)");

                            Navigation?.RemovePage(expClaimPg1);
                        }
                    }
                }
                else
                {
                    await Navigation?.PopAsync(false);
                }
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
        }

        public async void ValidateAndSubmitClaim()
        {
            AppCenterUtils.TrackEvent("ExpenseClaimViewModel.ValidateAndSubmitClaim");

            // Stamps the send date before saving, which marks the claim as submitted; the date
            // remains on ExpClaim even if validation or the save then fails.
            ExpClaim.EXR_DT_ENVOI = DateTime.Now;
            await ValidateAndUpdateClaim();
        }

        //On pg leaves we check data, so we can propose user to save the data before leaves the pg.
        public async Task LeavePg(bool isOnTabReselected)
        {
            // Passes isOnTabReselected on to the popup or the pop, so both leave paths handle a
            // tab reselect the same way.
            ConfirmationPopupOptions options = new ConfirmationPopupOptions {
                IsOnTabReselected = isOnTabReselected
            };

            // Only an unsubmitted claim asks before leaving; a submitted claim is popped at once
            // through NavigationUtils.Pop.
            if (IsUnsubmitted)
            {
                AppCenterUtils.TrackEvent("ExpenseClaimViewModel.LeavePg ConfirmationPopup", new Dictionary<string, string> {
                    {"PushAsync(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, options), false))" , "before"}
                });

                await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, options), false);

                AppCenterUtils.TrackEvent("ExpenseClaimViewModel.LeavePg ConfirmationPopup", new Dictionary<string, string> {
                    {"PopupNavigation?.PopupStack?.Count", "" + PopupNavigation?.PopupStack?.Count }
                });
            }
            else
            {
                await NavigationUtils.Pop(Navigation, isOnTabReselected);
            }
        }
    }
}
