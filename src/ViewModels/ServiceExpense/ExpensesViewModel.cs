/*
 * Shows three fixed expense tiles and sends a tap on one to its page. The constructor builds the
 * tiles, each tagged with a localized label. The tap handler compares the tapped tile's label with
 * those same resource strings to pick where to go. A flag read by the command's can-execute check
 * is cleared while each navigation is awaited, so a second tap cannot start another push in the
 * meantime.
 */
using Acr.UserDialogs;
using SollaRia.i18n;
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Utils;
using SollaRia.Views;
using SollaRia.Views.ServiceExpense.Bank;
using SollaRia.Views.ServiceExpense.Claim;
using Rg.Plugins.Popup.Contracts;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels.ServiceExpense
{
    public class ExpensesViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as an empty, non-null collection that PopulateCustomBlocks fills in place, so
        /// bindings get the three tiles without the setter being called.
        /// </summary>
        private ObservableCollection<Service> _allCustomBlocks = new ObservableCollection<Service>();
        public ObservableCollection<Service> AllCustomBlocks
        {
            get { return _allCustomBlocks; }
            set { SetProperty(ref _allCustomBlocks, value); }
        }

        private bool _canTapCustomBlockCommand = true;
        public ICommand OnTapCustomBlockCommand { get; }
        /// <summary>
        /// Stores the flag and also raises CanExecuteChanged, so bound controls re-query the
        /// can-execute lambda and disable or re-enable themselves.
        /// </summary>
        private void CanInitiateOnTapCustomBlock(bool value)
        {
            _canTapCustomBlockCommand = value;
            ((Command)OnTapCustomBlockCommand).ChangeCanExecute();
        }

        public ExpensesViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation)
        {

            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            PopulateCustomBlocks();

            // The command is created after PopulateCustomBlocks. Its can-execute lambda ignores
            // the tapped tile and reads only the shared flag.
            OnTapCustomBlockCommand = new Command<Service>(async (Service selectedCustomBlock) => await OnTapCustomBlock(selectedCustomBlock), (Service selectedCustomBlock) => _canTapCustomBlockCommand);
        }

        private async Task OnTapCustomBlock(Service selectedCustomBlock)
        {
            // Prevent spam clicking
            CanInitiateOnTapCustomBlock(false);

            string tag = selectedCustomBlock.TPAB_CH_LIBELLE;

            // Equals is called on the resource string, so a null label gives false instead of
            // throwing. A label that matches none of the three branches navigates nowhere, and the
            // flag is simply restored.
            if (AppResource.EXPENSES_NEW_EXPENSE_REPORT.Equals(tag))
            {
                await OnTapNewExpenseClaim();
            }
            else if (AppResource.EXPENSES_BANK_INFO.Equals(tag))
            {
                await OnTapBankInfo();
            }
            else if (AppResource.EXPENSES_FOLLOW_UP.Equals(tag))
            {
                await OnTapFollowUp();
            }

            // This runs only after the awaited push has completed.
            CanInitiateOnTapCustomBlock(true);
        }

        private async Task OnTapNewExpenseClaim()
        {
            AppCenterUtils.TrackEvent("ExpensesViewModel.OnTapNewExpenseClaim", null);
            await Navigation?.PushAsync(new ExpenseClaimPage(0)); // New Exepense Report
        }

        private async Task OnTapBankInfo()
        {
            AppCenterUtils.TrackEvent("ExpensesViewModel.OnTapBankInfo", new Dictionary<string, string> { { "Navigation?.PushAsync", "new BankAccountsListPage()" } });
            await Navigation?.PushAsync(new BankAccountsListPage());
        }

        private async Task OnTapFollowUp()
        {
            AppCenterUtils.TrackEvent("ExpensesViewModel.OnTapFollowUp", new Dictionary<string, string> { { "Navigation?.PushAsync", "new FollowUpPage()" } });
            await Navigation?.PushAsync(new FollowUpPage());
        }

        private void PopulateCustomBlocks()
        {
            // Insertion order sets the display order: new report, follow-up, then bank info. These
            // labels must stay identical to the strings OnTapCustomBlock compares against, or the
            // tile stops navigating.
            AllCustomBlocks.Add(new Service { TPAB_CH_LIBELLE = AppResource.EXPENSES_NEW_EXPENSE_REPORT, CachedImageSrc = "new_expense" });
            AllCustomBlocks.Add(new Service { TPAB_CH_LIBELLE = AppResource.EXPENSES_FOLLOW_UP, CachedImageSrc = "follow_up" });
            AllCustomBlocks.Add(new Service { TPAB_CH_LIBELLE = AppResource.EXPENSES_BANK_INFO, CachedImageSrc = "bank_info" });
        }
    }
}
