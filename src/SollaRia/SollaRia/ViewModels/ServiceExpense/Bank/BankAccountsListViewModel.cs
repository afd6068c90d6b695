/*
 * Backs the list of expense bank accounts. GetData hands GetListBanksAsync to the shared request
 * helper. A non-empty list from BusinessLogic replaces AllBankAccounts and marks defaults; a null
 * or empty list sends the user to BankInfoPage and clears bank and expense pages from the
 * navigation stack. The add, view and edit commands log an AppCenter event and open
 * BankAccountDetailsPage in "CREATE", "READ" or "UPDATE" mode. Back removes bank pages and pushes
 * a new ExpensesPage. Each command disables itself until its awaited navigation finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SollaRia.Enum;
using SollaRia.Models;
using SollaRia.Models.ServiceExpense.Bank;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views.NavBars;
using SollaRia.Views.ServiceExpense;
using SollaRia.Views.ServiceExpense.Bank;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;

namespace SollaRia.ViewModels.ServiceExpense.Bank
{
    public class BankAccountsListViewModel : BaseViewModel
    {
        #region -- Private Properties --
        /// <summary>
        /// Set by the constructor. The bank list itself comes from BusinessLogic rather than this
        /// service.
        /// </summary>
        IApiService _apiService;
        #endregion

        #region -- Public Properties --
        private ObservableCollection<ExpenseBank> _allBankAccounts = new ObservableCollection<ExpenseBank>();
        public ObservableCollection<ExpenseBank> AllBankAccounts
        {
            get { return _allBankAccounts; }
            set
            {
                SetProperty(ref _allBankAccounts, value);
            }
        }
        
        /// <summary>
        /// Each _canTap flag feeds its command's CanExecute. The matching CanInitiate method flips
        /// it and calls ChangeCanExecute.
        /// </summary>
        private bool _canTapBackCommand = true;
        public ICommand OnTapBackCommand { get; }

        private void CanInitiateOnTapBack(bool value)
        {
            _canTapBackCommand = value;
            ((Command)OnTapBackCommand).ChangeCanExecute();
        }

        private bool _canTapAddBankAccountCommand = true;
        public ICommand OnTapAddBankAccountCommand { get; }

        private void CanInitiateOnTapAddBankAccount(bool value)
        {
            _canTapAddBankAccountCommand = value;
            ((Command)OnTapAddBankAccountCommand).ChangeCanExecute();
        }

        private bool _canTapViewBankAccountCommand = true;
        public ICommand OnTapViewBankAccountCommand { get; }

        private void CanInitiateOnTapViewBankAccount(bool value)
        {
            _canTapViewBankAccountCommand = value;
            ((Command)OnTapViewBankAccountCommand).ChangeCanExecute();
        }
        
        private bool _canTapEditBankAccountCommand = true;
        public ICommand OnTapEditBankAccountCommand { get; }

        private void CanInitiateOnTapEditBankAccount(bool value)
        {
            _canTapEditBankAccountCommand = value;
            ((Command)OnTapEditBankAccountCommand).ChangeCanExecute();
        }
        #endregion
        #region -- Constructors --
        public BankAccountsListViewModel(INavigation navigation,
                                         IUserDialogs dialogs,
                                         IPopupNavigation popupNavigation,
                                         IApiService apiService)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            // The view and edit commands take the tapped ExpenseBank as their parameter. The back
            // and add commands take none.
            OnTapBackCommand = new Command(async () => await OnTapBack(), () => _canTapBackCommand);
            OnTapAddBankAccountCommand = new Command(async () => await OnTapAddBankAccount(), () => _canTapAddBankAccountCommand);
            OnTapViewBankAccountCommand = new Command<ExpenseBank>(async (ExpenseBank selectedAccount) => await OnTapViewBankAccount(selectedAccount), (ExpenseBank selectedAccount) => _canTapViewBankAccountCommand);
            OnTapEditBankAccountCommand = new Command<ExpenseBank>(async (ExpenseBank selectedAccount) => await OnTapEditBankAccount(selectedAccount), (ExpenseBank selectedAccount) => _canTapEditBankAccountCommand);
        }
        #endregion
        #region -- Public Helpers --
        public void GetData()
        {
            // The helper receives GetListBanksAsync as its work, along with the dialogs and the
            // loading message.
            AppPostAndGetApiRequestUtils.GetData(Dialogs, i18n.AppResource.LOADING_MSG, GetListBanksAsync);
        }
        #endregion

        #region -- Private Helpers --
        async Task OnTapBack()
        {
            CanInitiateOnTapBack(false);
            // FirstOrDefault removes only the first page of each type, so a second copy of the
            // same page type would stay on the stack.
            Page pageBankInfoPage = Navigation?.NavigationStack?.Where(pg => typeof(BankInfoPage).Equals(pg?.GetType()))?.FirstOrDefault();
            if (pageBankInfoPage != null)
                Navigation?.RemovePage(pageBankInfoPage);

            Page pageBankAccountDetailsPage = Navigation?.NavigationStack?.Where(pg => typeof(BankAccountDetailsPage).Equals(pg?.GetType()))?.FirstOrDefault();
            if (pageBankAccountDetailsPage != null)
                Navigation?.RemovePage(pageBankAccountDetailsPage);

            Page pageBankAccountsListPage = Navigation?.NavigationStack?.Where(pg => typeof(BankAccountsListPage).Equals(pg?.GetType()))?.FirstOrDefault();
            if (pageBankAccountsListPage != null)
                Navigation?.RemovePage(pageBankAccountsListPage);

            // A fresh ExpensesPage is pushed after the removals, without animation, rather than
            // popping back to an existing one.
            await Navigation?.PushAsync(new ExpensesPage(), false);
            CanInitiateOnTapBack(true);
        }

        async Task OnTapAddBankAccount()
        {
            CanInitiateOnTapAddBankAccount(false);
            AppCenterUtils.TrackEvent($"{nameof(BankAccountsListViewModel)}.{nameof(OnTapAddBankAccount)}");
            // A new, empty ExpenseBank is passed in "CREATE" mode.
            await Navigation?.PushAsync(new BankAccountDetailsPage("CREATE", new ExpenseBank()), true);
            CanInitiateOnTapAddBankAccount(true);
        }

        async Task OnTapViewBankAccount(ExpenseBank selectedAccount)
        {
            CanInitiateOnTapViewBankAccount(false);
            // With a null selectedAccount, the null-conditional makes the logged value null
            // instead of throwing.
            AppCenterUtils.TrackEvent($"{nameof(BankAccountsListViewModel)}.{nameof(OnTapViewBankAccount)}", new Dictionary<string, string>() { { "selectedAccount.FRI_N_ID", selectedAccount?.FRI_N_ID.ToString() } });
            // The same ExpenseBank object from the list is handed to the page in "READ" mode.
            await Navigation?.PushAsync(new BankAccountDetailsPage("READ", selectedAccount), true);
            CanInitiateOnTapViewBankAccount(true);
        }

        async Task OnTapEditBankAccount(ExpenseBank selectedAccount)
        {
            CanInitiateOnTapEditBankAccount(false);
            AppCenterUtils.TrackEvent($"{nameof(BankAccountsListViewModel)}.{nameof(OnTapEditBankAccount)}", new Dictionary<string, string>() { { "selectedAccount.FRI_N_ID", selectedAccount?.FRI_N_ID.ToString() } });
            // Mirrors the view handler, but opens the page in "UPDATE" mode.
            await Navigation?.PushAsync(new BankAccountDetailsPage("UPDATE", selectedAccount), true);
            CanInitiateOnTapEditBankAccount(true);
        }
        /// <summary>
        /// Returns 0 after either branch completes, or 1 if anything inside throws, navigation
        /// calls included.
        /// </summary>
        async Task<double> GetListBanksAsync()
        {
            try
            {
                List<ExpenseBank> result = await Helpers.BusinessLogic.SharedInstance().GetListBanks();
                // `result?.Count > 0` is false for both null and an empty list, so either one
                // takes the else branch.
                if (result?.Count > 0)
                {
                    AllBankAccounts = new ObservableCollection<ExpenseBank>(result);
                    SetDefaultAcct();
                }
                else
                {
                    // The info page is pushed before the removals so it is already on top when the
                    // pages below go. For example, [Home, Expenses, List] becomes [Home, Expenses,
                    // List, Info] and then [Home, Info].
                    await Navigation?.PushAsync(new BankInfoPage(), true);
                    var pages = Navigation?.NavigationStack?.Where(pg => typeof(BankAccountDetailsPage).Equals(pg?.GetType())
                                                                 || typeof(BankAccountsListPage).Equals(pg?.GetType())
                                                                 || typeof(ExpensesPage).Equals(pg?.GetType())
                                                                ).ToList();
                    if (pages.Count > 0)
                    {
                        foreach (var page in pages)
                        {
                            Navigation?.RemovePage(page);
                        }
                    }
                }
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        /// <summary>
        /// Runs after AllBankAccounts is replaced. A value of exactly "True" (case-sensitive) in
        /// FRI_CH_DEFAUT sets IsDefaultAcct; other values leave that flag as it was.
        /// </summary>
        void SetDefaultAcct()
        {
            foreach (var data in AllBankAccounts)
            {
                if(data.FRI_CH_DEFAUT == "True")
                {
                    data.IsDefaultAcct = true;
                }
                if(data.FRI_CH_DEFAUT== "False")
                {
                    data.IsNotDefaultAcct= false;
                }
            }
            
        }
        #endregion
    }
}
