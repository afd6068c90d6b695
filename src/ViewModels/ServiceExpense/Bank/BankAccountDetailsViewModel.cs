/*
 * Drives a page that creates, edits, shows or deletes one bank account record held in ExpenseBank.
 * The constructor stores the services, sets the mode flags from the operation string and wires the
 * save and delete commands. It then starts loading currencies without waiting, and only after they
 * arrive does InitializeAcctDetails match the record's currency and restore the default checkbox.
 * Save and delete both send the whole record through UpdateBank. On success each pushes a fresh
 * list page and then removes list and detail pages from the navigation stack. The Is*Valid flags
 * mean the opposite of their names: each holds true when its field is missing, and unfocus
 * handlers or a failed save set them.
 */
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Local;
using SollaRia.Models.ServiceExpense.Bank;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views.Popups;
using SollaRia.Views.ServiceExpense.Bank;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels.ServiceExpense.Bank
{
    public class BankAccountDetailsViewModel : BaseViewModel
    {
        private ObservableCollection<FlyoutPageItem> _titleList = new ObservableCollection<FlyoutPageItem>();
        public ObservableCollection<FlyoutPageItem> AllTitles
        {
            get { return _titleList; }
            set { SetProperty(ref _titleList, value); }
        }

        private FlyoutPageItem _selectedtitle = new FlyoutPageItem();
        public FlyoutPageItem SelectedTitle
        {
            get { return _selectedtitle; }
            set { SetProperty(ref _selectedtitle, value); }
        }

        private ObservableCollection<ArcaniaCurrencies> _allArcaniaCurrencies = new ObservableCollection<ArcaniaCurrencies>();
        public ObservableCollection<ArcaniaCurrencies> AllArcaniaCurrencies
        {
            get { return _allArcaniaCurrencies; }
            set { SetProperty(ref _allArcaniaCurrencies, value); }
        }

        private ArcaniaCurrencies _selectedCurrency = new ArcaniaCurrencies();
        public ArcaniaCurrencies SelectedCurrency
        {
            get { return _selectedCurrency; }
            set { SetProperty(ref _selectedCurrency, value); }
        }

        /// <summary>
        /// Public field with no setter logic and nothing in this class assigns it; it is handed to
        /// every ConfirmationPopup built here, so it must be set by the owner before delete or
        /// leave is tapped.
        /// </summary>
        public Page CurrentPage;

        /// <summary>
        /// Holds the negation of CurrencyValid(), so true means no currency is chosen; the same
        /// inversion applies to the four flags below.
        /// </summary>
        private bool _isCurrencyValid = false;
        public bool IsCurrencyValid
        {
            get { return _isCurrencyValid; }
            set { SetProperty(ref _isCurrencyValid, value); }
        }

        private bool _isAcctNameValid = false;
        public bool IsAcctNameValid
        {
            get { return _isAcctNameValid; }
            set { SetProperty(ref _isAcctNameValid, value); }
        }

        private bool _isAcctOwnerValid = false;
        public bool IsAcctOwnerValid
        {
            get { return _isAcctOwnerValid; }
            set { SetProperty(ref _isAcctOwnerValid, value); }
        }

        private bool _isIbanValid = false;
        public bool IsIbanValid
        {
            get { return _isIbanValid; }
            set { SetProperty(ref _isIbanValid, value); }
        }

        private bool _isSwiftValid = false;
        public bool IsSwiftValid
        {
            get { return _isSwiftValid; }
            set { SetProperty(ref _isSwiftValid, value); }
        }

        /// <summary>
        /// Translated to the strings "True" or "False" in FRI_CH_DEFAUT when saving, and set from
        /// that field only in update mode.
        /// </summary>
        private bool _isCheckboxChecked = false;
        public bool IsCheckboxChecked
        {
            get { return _isCheckboxChecked; }
            set { SetProperty(ref _isCheckboxChecked, value); }
        }

        private ExpenseBank _expenseBank = new ExpenseBank();
        public ExpenseBank ExpenseBank
        {
            get { return _expenseBank; }
            set { SetProperty(ref _expenseBank, value); }
        }

        /// <summary>
        /// At most one of IsCreate, IsUpdate and IsReadOnly is true, since each compares the same
        /// operation string to a different literal; any other value leaves all three false.
        /// </summary>
        private bool _isCreate;
        public bool IsCreate
        {
            get { return _isCreate; }
            set { SetProperty(ref _isCreate, value); }
        }

        private bool _isReadOnly;
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { SetProperty(ref _isReadOnly, value); }
        }

        private bool _isUpdate;
        public bool IsUpdate
        {
            get { return _isUpdate; }
            set { SetProperty(ref _isUpdate, value); }
        }

        private bool _isCheckBoxVisible = true;
        public bool IsCheckBoxVisible
        {
            get { return _isCheckBoxVisible; }
            set { SetProperty(ref _isCheckBoxVisible, value); }
        }

        private bool _isCurrencyEnabled = true;
        public bool IsCurrencyEnabled
        {
            get { return _isCurrencyEnabled; }
            set { SetProperty(ref _isCurrencyEnabled, value); }
        }

        public ICommand OnTapSaveCommand { get; }
        private bool _canTapSaveCommand = true;
        /// <summary>
        /// Clears or sets the flag read by the command's CanExecute and raises ChangeCanExecute so
        /// a bound button greys out while a save runs and a second tap cannot start another
        /// request.
        /// </summary>
        private void CanInitiateOnTapSave(bool value)
        {
            _canTapSaveCommand = value;
            ((Command)OnTapSaveCommand).ChangeCanExecute();
        }

        public ICommand OnTapDeleteCommand { get; }
        private bool _canTapDeleteCommand = true;
        private void CanInitiateOnTapDelete(bool value)
        {
            _canTapDeleteCommand = value;
            ((Command)OnTapDeleteCommand).ChangeCanExecute();
        }

        IApiService _apiService;
        public BankAccountDetailsViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService, string operation, ExpenseBank bankDetails)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            ExpenseBank = bankDetails;

            // Comparison is exact and case-sensitive. For example, "update" sets no flag, so
            // LeavePg pops with no confirmation and the default checkbox is not restored.
            IsCreate = "CREATE".Equals(operation);
            IsUpdate = "UPDATE".Equals(operation);
            IsReadOnly = "READ".Equals(operation);

            OnTapSaveCommand = new Command(async () => await OnTapSave(), () => _canTapSaveCommand);
            OnTapDeleteCommand = new Command(async () => await OnTapDelete(), () => _canTapDeleteCommand);

            // Not awaited: the constructor returns while currencies are still loading, so
            // SelectedCurrency and IsCheckboxChecked change later through SetProperty.
            GetData();
        }

        /// <summary>
        /// Must run after AllArcaniaCurrencies is filled, because the currency is found by matching
        /// CUR_CH_ISO3 against DEV_CH_DEVISE. With no match, or with an empty list after a failed
        /// fetch, FirstOrDefault gives null and the picker shows nothing. In create mode the
        /// initial empty ArcaniaCurrencies object is kept.
        /// </summary>
        private void InitializeAcctDetails()
        {
            ExpenseBank.Base = Settings.Base;
            InitFieldsVisibility();
            if (IsUpdate || IsReadOnly)
            {
                SelectedCurrency = AllArcaniaCurrencies.Where(v => v.CUR_CH_ISO3 == ExpenseBank.DEV_CH_DEVISE).FirstOrDefault();
                // Only update mode restores the checkbox; in read mode the checkbox is hidden by
                // InitFieldsVisibility, so its value is never shown.
                if (IsUpdate && ExpenseBank.FRI_CH_DEFAUT == "True")
                {
                    IsCheckboxChecked = true;
                }
            }
        }

        /// <summary>
        /// Only switches the checkbox and currency picker off for read mode; no path here turns
        /// them back on.
        /// </summary>
        public void InitFieldsVisibility()
        {
            if (IsReadOnly)
            {
                IsCheckBoxVisible = false;
                IsCurrencyEnabled = false;
            }
        }

        private async Task OnTapSave()
        {
            // Disabled before validation and re-enabled after the awaited request, so the button
            // stays off for the whole save.
            CanInitiateOnTapSave(false);

            if (validateReqFields())
            {
                AppCenterUtils.TrackEvent("BankAccountDetailsViewModel.OnTapSave");

                // The save runs through the shared helper with a loading message;
                // AddOrUpdateBankAsync yields 0d on success and 1d on a null response or an error
                // message.
                await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, AddOrUpdateBankAsync);
            }

            CanInitiateOnTapSave(true);
        }

        private async Task OnTapDelete()
        {
            CanInitiateOnTapDelete(false);

            AppCenterUtils.TrackEvent("BankAccountDetailsViewModel.OnTapDelete");

            // The default flag is a string, so only the exact value "True" blocks deletion; "true"
            // or null falls through to the confirmation path.
            if ("True".Equals(ExpenseBank.FRI_CH_DEFAUT))
            {
                AppCenterUtils.TrackEvent("BankAccountDetailsViewModel.OnTapDelete ConfirmationPopup", new Dictionary<string, string>() { { "PushAsync(new AlertPopup(AppResource.CANNOT_DELETE_DEFAULT_BANK, Constants.BUTTON_TYPE_CLOSE, this), false))", "before" } });
                // A default account gets a close-only alert, and nothing is changed on the server.
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.CANNOT_DELETE_DEFAULT_BANK, Constants.BUTTON_TYPE_CLOSE, this));
                AppCenterUtils.TrackEvent("BankAccountDetailsViewModel.OnTapDelete", new Dictionary<string, string>() { { "PopupNavigation?.PopupStack?.Count", PopupNavigation.PopupStack?.Count.ToString() } });
            }
            else
            {
                AppCenterUtils.TrackEvent("BankAccountDetailsViewModel.OnTapDelete ConfirmationPopup", new Dictionary<string, string>() { { "PushAsync(new ConfirmationPopup(CurrentPage, AppResource.DO_YOU_WANT_TO_DELETE_BANK_ACCOUNT, string.Empty, Constants.CONFIRMATION, null), false))", "before" } });
                // Only shows the confirmation. No call to DeleteBankAccountAsync is made from this
                // method; that public method is left for whoever handles the popup's answer.
                await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.DO_YOU_WANT_TO_DELETE_BANK_ACCOUNT, string.Empty, Constants.CONFIRMATION, null));
                AppCenterUtils.TrackEvent("BankAccountDetailsViewModel.OnTapDelete", new Dictionary<string, string>() { { "PopupNavigation?.PopupStack?.Count", PopupNavigation.PopupStack?.Count.ToString() } });
            }

            CanInitiateOnTapDelete(true);
        }

        /// <summary>
        /// When any required value is missing, all five error flags are recomputed at once so every
        /// empty field is marked, not only the first. When every value is present it returns true
        /// and leaves the flags as they were.
        /// </summary>
        private bool validateReqFields()
        {
            if (string.IsNullOrEmpty(ExpenseBank.FRI_CH_NOM)
                    || string.IsNullOrEmpty(ExpenseBank.FRI_CH_TITULAIRE)
                    || string.IsNullOrEmpty(ExpenseBank.FRI_CH_COMPTE)
                    || string.IsNullOrEmpty(ExpenseBank.FRI_CH_SWIFT)
                    || SelectedCurrency == null || string.IsNullOrEmpty(SelectedCurrency?.CUR_CH_ISO3))
            {
                IsAcctNameValid = !AcctNameValid();
                IsAcctOwnerValid = !AcctOwnerValid();
                IsIbanValid = !IbanValid();
                IsCurrencyValid = !CurrencyValid();
                IsSwiftValid = !SwiftValid();
                return false;
            }

            return true;
        }

        /// <summary>
        /// One server call serves both create and update. The id is forced to 0 only in create
        /// mode, the currency code is copied from the picker, the checkbox becomes "True" or
        /// "False", and FRI_CH_ACTIF is set to "True" so a saved record is always active.
        /// </summary>
        private async Task<double> AddOrUpdateBankAsync()
        {
            if (IsCreate)
            {
                ExpenseBank.FRI_N_ID = 0;
            }
            // SelectedCurrency cannot be null here, because OnTapSave reaches this method only
            // after validateReqFields has checked it.
            ExpenseBank.DEV_CH_DEVISE = SelectedCurrency.CUR_CH_ISO3;
            if (IsCheckboxChecked)
                ExpenseBank.FRI_CH_DEFAUT = "True";
            else
                ExpenseBank.FRI_CH_DEFAUT = "False";
            ExpenseBank.FRI_CH_ACTIF = "True";

            var apiResponseBase = await _apiService.UpdateBank(ExpenseBank);
            if (apiResponseBase == null)
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup("apiResponseBase null", Constants.BUTTON_TYPE_CLOSE, this));
                return 1d;
            }

            // An empty message from GetErrorMsg is read as success; any other text is shown in an
            // alert and 1d is returned.
            string msg = AppPostAndGetApiRequestUtils.GetErrorMsg(apiResponseBase.ReferenceErrorCode);
            if (msg == string.Empty)
            {
                AppCenterUtils.TrackEvent("BankAccountDetailsViewModel.AddOrUpdateBankAsync", new Dictionary<string, string>() { { "Navigation?.PushAsync", "new BankAccountsListPage()" } });
                // After the new list page is pushed, every page on the stack whose exact runtime
                // type is BankAccountsListPage or BankAccountDetailsPage is collected and removed.
                // Subclasses of those pages are not matched, because the test compares types with
                // Equals.
                await Navigation?.PushAsync(new BankAccountsListPage(), false);

                var pages = Navigation?.NavigationStack.Where(pg => typeof(BankAccountsListPage).Equals(pg?.GetType()) || typeof(BankAccountDetailsPage).Equals(pg?.GetType())).ToList();
                if (pages.Count > 0)
                {
                    foreach (var pg in pages)
                    {
                        Navigation?.RemovePage(pg);
                    }
                }
                return 0d;
            }

            await PopupNavigationUtils.PushPopupPage(new AlertPopup(msg, Constants.BUTTON_TYPE_CLOSE, this));
            return 1d;
        }

        /// <summary>
        /// Deletes by sending the record back with FRI_CH_ACTIF set to "False" through the same
        /// UpdateBank call; all other fields go as loaded. Failure shows an alert, and the method
        /// returns nothing, so callers cannot tell the outcome.
        /// </summary>
        public async Task DeleteBankAccountAsync()
        {
            ExpenseBank.FRI_CH_ACTIF = "False";
            
            var apiResponseBase = await _apiService.UpdateBank(ExpenseBank);
            if (apiResponseBase == null)
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup("apiResponseBase null", Constants.BUTTON_TYPE_CLOSE, this));
                return;
            } 

            string msg = AppPostAndGetApiRequestUtils.GetErrorMsg(apiResponseBase.ReferenceErrorCode);
            if (msg == string.Empty)
            {
                AppCenterUtils.TrackEvent("BankAccountDetailsViewModel.DeleteBankAccountAsync", new Dictionary<string, string>() { { "Navigation?.PushAsync", "new BankAccountsListPage()" } });
                await Navigation?.PushAsync(new BankAccountsListPage(), false);

                var pages = Navigation?.NavigationStack.Where(pg => typeof(BankAccountsListPage).Equals(pg?.GetType()) || typeof(BankAccountDetailsPage).Equals(pg?.GetType())).ToList();
                if (pages.Count > 0)
                {
                    foreach (var pg in pages)
                    {
                        Navigation?.RemovePage(pg);
                    }
                }
            }
            else
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(msg, Constants.BUTTON_TYPE_CLOSE, this));
            }
        }

        /// <summary>
        /// The task returned by the helper is discarded, which lets the constructor call this
        /// synchronously.
        /// </summary>
        private void GetData()
        {
            AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetDataAsync);
        }

        /// <summary>
        /// Currencies load before InitializeAcctDetails so the currency match has data. It returns
        /// 0d even when GetCurrencies reports 1d, so a failed fetch still runs initialization
        /// against an empty list.
        /// </summary>
        private async Task<double> GetDataAsync()
        {
            await GetCurrencies();

            AppCenterUtils.TrackEvent("BankAccountDetailsViewModel.GetDataAsync InitializeAcctDetails");
            InitializeAcctDetails();

            return 0d;
        }

        /// <summary>
        /// Any exception is swallowed and gives 1d. AllArcaniaCurrencies then keeps its previous
        /// contents, which is an empty collection on first load.
        /// </summary>
        private async Task<double> GetCurrencies()
        {
            try
            {
                List<ArcaniaCurrencies> currencies = await BusinessLogic.SharedInstance().GetArcaniaCurrencies();
                // Replacing the collection through the property raises a change notification, so
                // the picker rebinds to the new list.
                AllArcaniaCurrencies = new ObservableCollection<ArcaniaCurrencies>(currencies);

                return 0d;
            }
            catch (Exception)
            {
                return 1d;
            }
        }

        /// <summary>
        /// Each helper returns true when its value is present; the handlers and validateReqFields
        /// negate them to fill the error flags.
        /// </summary>
        private bool AcctNameValid() { return !string.IsNullOrEmpty(ExpenseBank.FRI_CH_NOM); }
        private bool AcctOwnerValid() { return !string.IsNullOrEmpty(ExpenseBank.FRI_CH_TITULAIRE); }
        private bool IbanValid() { return !string.IsNullOrEmpty(ExpenseBank.FRI_CH_COMPTE); }
        private bool SwiftValid() { return !string.IsNullOrEmpty(ExpenseBank.FRI_CH_SWIFT); }
        private bool CurrencyValid() { return SelectedCurrency != null && !string.IsNullOrEmpty(SelectedCurrency.CUR_CH_ISO3); }
        /// <summary>
        /// View event handlers, each recomputing only its own flag, so an error appears or clears
        /// as soon as the user leaves that field or changes the currency.
        /// </summary>
        public void OnCurrencyChange(object sender, SelectionChangedEventArgs e) { IsCurrencyValid = !CurrencyValid(); }
        public void OnAcctNameUnfocused(object sender, FocusEventArgs e) { IsAcctNameValid = !AcctNameValid(); }
        public void OnAcctOwnerUnfocused(object sender, FocusEventArgs e) { IsAcctOwnerValid = !AcctOwnerValid(); }
        public void OnIbanUnfocused(object sender, FocusEventArgs e) { IsIbanValid = !IbanValid(); }
        public void OnSwiftUnfocused(object sender, FocusEventArgs e) { IsSwiftValid = !SwiftValid(); }
        public void OnCurrencyUnfocused(object sender, FocusEventArgs e) { IsCurrencyValid = !CurrencyValid(); }

        /// <summary>
        /// In create or update mode, leaving asks for confirmation and returns at once, with no
        /// navigation done here. In read mode, or when no mode matched, the page is popped
        /// directly. Exceptions from either path go to Utils.HandleError.
        /// </summary>
        public async Task LeavePg(bool isOnTabReselected)
        {
            try
            {
                // Passes isOnTabReselected inside the options so the popup receives how the leave
                // was triggered.
                ConfirmationPopupOptions options = new ConfirmationPopupOptions() { IsOnTabReselected = isOnTabReselected };
                if (IsCreate || IsUpdate)
                {
                    AppCenterUtils.TrackEvent("BankAccountDetailsViewModel.LeavePg ConfirmationPopup", new Dictionary<string, string>() { { "PushAsync(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, options), false)", "before" } });
                    await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, options));
                    AppCenterUtils.TrackEvent("BankAccountDetailsViewModel.LeavePg ConfirmationPopup", new Dictionary<string, string>() { { "PopupNavigation?.PopupStack?.Count", PopupNavigation.PopupStack?.Count.ToString() } });
                    return;
                }

                await NavigationUtils.Pop(Navigation, isOnTabReselected);
            }
            catch (Exception e)
            {
                await Utils.Utils.HandleError(e);
            }
        }
    }
}
