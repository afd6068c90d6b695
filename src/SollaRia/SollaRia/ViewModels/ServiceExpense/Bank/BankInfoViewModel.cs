/*
 * Backs the screen shown when the user has no bank account yet. Its single command logs an
 * AppCenter event and opens BankAccountDetailsPage in "CREATE" mode with a new ExpenseBank,
 * staying disabled until that push completes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SollaRia.Enum;
using SollaRia.Helpers;
using SollaRia.ViewModels.ServiceAccommodation;
using SollaRia.Views;
using SollaRia.Views.NavBars;
using SollaRia.Views.Popups;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Extensions;
using SollaRia.Utils;
using Xamarin.Forms;
using SollaRia.Services;
using SollaRia.Models;
using SollaRia.Models.Zenvivan.ServiceAccommodation.Properties; 
using SollaRia.Models.ServiceExpense.Bank;
using SollaRia.Views.ServiceExpense;
using SollaRia.Views.ServiceExpense.Bank;

namespace SollaRia.ViewModels.ServiceExpense.Bank
{
    public class BankInfoViewModel : BaseViewModel
    {
        #region -- Public Properties --

        /// <summary>
        /// Read by the command's CanExecute. CanInitiateOnTapAddBankAccount toggles it and
        /// refreshes bound controls.
        /// </summary>
        private bool _canTapAddBankAccountCommand = true;
        public ICommand OnTapAddBankAccountCommand { get; }

        private void CanInitiateOnTapAddBankAccount(bool value)
        {
            _canTapAddBankAccountCommand = value;
            ((Command)OnTapAddBankAccountCommand).ChangeCanExecute();
        }
        #endregion
        #region -- Constructors --
        /// <summary>
        /// Needs no API service, because this screen only navigates.
        /// </summary>
        public BankInfoViewModel(INavigation navigation,
                                         IUserDialogs dialogs,
                                         IPopupNavigation popupNavigation)
        {
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            OnTapAddBankAccountCommand = new Command(async () => await OnTapAddBankAccount(), () => _canTapAddBankAccountCommand);
        }
        #endregion
       
        #region -- Private Helpers --       
        async Task OnTapAddBankAccount()
        {
            CanInitiateOnTapAddBankAccount(false);
            AppCenterUtils.TrackEvent($"{nameof(BankInfoViewModel)}.{nameof(OnTapAddBankAccount)}");
            // Unlike the list screen's add command, this one pushes without animation.
            await Navigation?.PushAsync(new BankAccountDetailsPage("CREATE",new ExpenseBank()), false);
            CanInitiateOnTapAddBankAccount(true);
        }

        #endregion
    }
}
