/*
 * Backs the screen for one expense line inside an expense claim. It loads the currency list and,
 * when an expense id is given, the stored expense, then fills the bound fields and up to two
 * receipt photos. The constructor builds four commands and starts LoadData, which runs
 * GetDataAsync through the base GetData helper; GetCurrencies finishes first so SetData can match
 * the stored currency code. Saving checks amount, photos, currency and subcategory in that order,
 * builds a fresh Expense from the fields and sends it with IApiService.UpdateExpense. Deleting
 * sends the loaded record with its dates cleared. Each async command disables itself while it runs
 * and re-enables itself when it finishes normally.
 */
using SollaRia.Helpers;
using SollaRia.Models;
using SollaRia.Models.Local;
using SollaRia.Models.ServiceExpense.Claim;
using SollaRia.Models.Zenvivan.ServiceExpense.Claim;
using SollaRia.Views.Popups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Net.Http;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SollaRia.Services;
using SollaRia.Utils;
using static SollaRia.Utils.AppPostAndGetApiRequestUtils;
using SollaRia.i18n;
using Syncfusion.XForms.PopupLayout;
using System.Windows.Input;
using System.Net.NetworkInformation;
using SollaRia.Views;
using Rg.Plugins.Popup.Contracts;
using Acr.UserDialogs;

namespace SollaRia.ViewModels.ServiceExpense.Claim
{
    /// <summary>
    /// Bound fields are plain SetProperty wrappers; the logic lives in the load, save, delete and
    /// validation methods further down, which read and write these properties directly.
    /// </summary>
    public class ExpenseDetailsViewModel : BaseViewModel
    {
        private ExpenseClaim _expClaim = new ExpenseClaim();
        public ExpenseClaim ExpClaim
        {
            get => _expClaim;
            set
            {
                SetProperty(ref _expClaim, value);
            }
        }

        /// <summary>
        /// Backs AllExpenseCategories. The constructor fills the selected category from its
        /// argument, not from this list.
        /// </summary>
        private ObservableCollection<CategoryExpense> _expenseCategoriesList = new ObservableCollection<CategoryExpense>();
        public ObservableCollection<CategoryExpense> AllExpenseCategories
        {
            get => _expenseCategoriesList;
            set
            {
                SetProperty(ref _expenseCategoriesList, value);
            }
        }

        /// <summary>
        /// Set from the constructor argument. Its ListSubCategory decides whether a subcategory is
        /// required, shown and preselected.
        /// </summary>
        private CategoryExpense _selectedExpenseCategory = new CategoryExpense();
        public CategoryExpense SelectedExpenseCategory
        {
            get => _selectedExpenseCategory;
            set
            {
                SetProperty(ref _selectedExpenseCategory, value);
            }
        }

        /// <summary>
        /// Chosen from SelectedExpenseCategory.ListSubCategory, either the first entry for a new
        /// expense or the entry whose CCHD_N_ID matches the loaded expense. It may end up null when
        /// the list is empty or nothing matches.
        /// </summary>
        private SubCategoryExpense _selectedSubExpenseCategory = new SubCategoryExpense();
        public SubCategoryExpense SelectedSubCategoryExpense
        {
            get => _selectedSubExpenseCategory;
            set
            {
                SetProperty(ref _selectedSubExpenseCategory, value);
            }
        }

        /// <summary>
        /// Defaults to the moment the view model is built. SetData overwrites it from the loaded
        /// expense.
        /// </summary>
        private DateTime _expenseDate = DateTime.Now;
        public DateTime ExpenseDate
        {
            get => _expenseDate;
            set
            {
                SetProperty(ref _expenseDate, value);
            }
        }

        /// <summary>
        /// Holds the construction time as its initial value.
        /// </summary>
        private DateTime maxdate = DateTime.Now;

        public DateTime MaxDateSelectable
        {
            get => maxdate;
            set
            {
                SetProperty(ref maxdate, value);
            }
        }

        private string invoice = String.Empty;
        public string InvoiceNo
        {
            get => invoice;
            set
            {
                SetProperty(ref invoice, value);
            }
        }

        /// <summary>
        /// Amount kept as the raw text the user typed. It is converted only at save time, when
        /// commas become dots.
        /// </summary>
        private string montant = String.Empty;
        public string Montant
        {
            get => montant;
            set
            {
                SetProperty(ref montant, value);
            }
        }

        private string commentaires = String.Empty;
        public string Commentaires
        {
            get => commentaires;
            set
            {
                SetProperty(ref commentaires, value);
            }
        }


        /// <summary>
        /// Set when the date field loses focus, if the picked date equals
        /// Constants.DEFAULT_DATE_PICKER_DATE.
        /// </summary>
        private bool _isExpenseDateInvalid;
        public bool IsExpenseDateInvalid
        {
            get => _isExpenseDateInvalid;
            set
            {
                SetProperty(ref _isExpenseDateInvalid, value);
            }
        }

        /// <summary>
        /// Replaced as a whole by GetCurrencies. SetData searches it by CUR_CH_ISO3, so it has to
        /// be filled before SetData runs.
        /// </summary>
        private ObservableCollection<ArcaniaCurrencies> _allMitatorCurrencies = new ObservableCollection<ArcaniaCurrencies>();
        public ObservableCollection<ArcaniaCurrencies> AllMitatorCurrencies
        {
            get => _allMitatorCurrencies;
            set
            {
                SetProperty(ref _allMitatorCurrencies, value);
            }
        }

        /// <summary>
        /// Must have a non-empty CUR_CH_ISO3 before a save is sent. A FirstOrDefault lookup can set
        /// it to null, and the save check handles that through the null-conditional access.
        /// </summary>
        private ArcaniaCurrencies selectedCurrency = new ArcaniaCurrencies();
        public ArcaniaCurrencies SelectedCurrency
        {
            get => selectedCurrency;
            set
            {
                SetProperty(ref selectedCurrency, value);
            }
        }

        /// <summary>
        /// Holds at most two photos: OnTapUploadDoc refuses to add when the count is already 2.
        /// Each photo's IsPhoto1 flag tells UpdateExpense which of the two server slots it fills.
        /// </summary>
        private ObservableCollection<PhotoModel> _photos = new ObservableCollection<PhotoModel>();
        public ObservableCollection<PhotoModel> AllPhotos
        {
            get => _photos;
            set
            {
                SetProperty(ref _photos, value);
            }
        }

        /// <summary>
        /// Server ids of the two stored photos, taken from EXD_N_ID1 and EXD_N_ID2 on load and sent
        /// back unchanged as EXD_N_ID1 and EXD_N_ID2 on save.
        /// </summary>
        private long? photoId1;
        public long? PhotoId1
        {
            get => photoId1;
            set
            {
                SetProperty(ref photoId1, value);
            }
        }

        private long? photoId2;
        public long? PhotoId2
        {
            get => photoId2;
            set
            {
                SetProperty(ref photoId2, value);
            }
        }

        /// <summary>
        /// Drives whether the subcategory picker is shown. Both SetData and
        /// SetSubCategoryVisibility set it after a 500 ms delay.
        /// </summary>
        private bool isSubCatVisible = false;

        public bool IsSubCatVisible
        {
            get => isSubCatVisible;
            set
            {
                SetProperty(ref isSubCatVisible, value);
            }
        }

        /// <summary>
        /// True while AllPhotos has at least one item. SetData and DeleteSavedImageFromList keep it
        /// in step with the count.
        /// </summary>
        private bool displayPhotos = false;
        public bool DisplayPhotos
        {
            get => displayPhotos;
            set
            {
                SetProperty(ref displayPhotos, value);
            }
        }

        /// <summary>
        /// Request body built from scratch by UpdateExpense on each save. It is never the loaded
        /// record.
        /// </summary>
        private Expense expense = new Expense();
        public Expense ExpenseData
        {
            get => expense;
            set
            {
                SetProperty(ref expense, value);
            }
        }

        /// <summary>
        /// The expense as returned by InfoExpense. SetData reads the fields from it,
        /// DeleteExpenseOptionAsync sends it, and UpdateExpense takes its EXR_N_ID when
        /// EXR_N_ID_DATA is null. For a new expense it stays the empty default instance.
        /// </summary>
        private Expense expensedatafromclaims = new Expense();
        public Expense ExpenseDataFromClaims
        {
            get => expensedatafromclaims;
            set
            {
                SetProperty(ref expensedatafromclaims, value);
            }
        }

        /// <summary>
        /// When true, leaving the page asks for confirmation first; when false, LeavePg pops
        /// straight away.
        /// </summary>
        private bool caneditData = true;
        public bool CanEditData
        {
            get => caneditData;
            set
            {
                SetProperty(ref caneditData, value);
            }
        }
        /// <summary>
        /// The constructor sets this to whether an expense id was passed. GetCurrencies preselects
        /// the default currency only when it is false.
        /// </summary>
        private bool isExpAvailable = true;
        public bool IsExpenseAvailable
        {
            get => isExpAvailable;
            set
            {
                SetProperty(ref isExpAvailable, value);
            }
        }

        /// <summary>
        /// Claim id override for saving. When it is non-null, UpdateExpense uses it as EXR_N_ID and
        /// does not set EXP_N_ID.
        /// </summary>
        private long? exr_n_id = null;
        public long? EXR_N_ID_DATA
        {
            get => exr_n_id;
            set
            {
                SetProperty(ref exr_n_id, value);
            }
        }

        /// <summary>
        /// Id of the expense being edited. Null means a new expense: no InfoExpense call and no
        /// EXP_N_ID in the save body.
        /// </summary>
        private long? exp_n_id = null;
        public long? EXP_N_ID_DATA
        {
            get => exp_n_id;
            set
            {
                SetProperty(ref exp_n_id, value);
            }
        }

        private IApiService _apiService;
        public Page CurrentPage;
        public ICommand OnTapSaveCommand { get; }
        private bool _canTapSaveCommand = true;

        /// <summary>
        /// Each CanInitiate method stores its flag and then calls ChangeCanExecute so bound buttons
        /// re-query the command. Setting it to false at the start of a handler stops a second tap
        /// from starting the same work while the first is still awaiting.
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

        public ICommand OnTapUploadDocCommand { get; }
        private bool _canTapUploadDocCommand = true;

        private void CanInitiateOnTapUploadDoc(bool value)
        {
            _canTapUploadDocCommand = value;

            ((Command)OnTapUploadDocCommand).ChangeCanExecute();
        }

        public ICommand RemoveImageCommand { get; }
        private bool canRemoveImage = true;

        private void CanInitiateNewRemoveImage(bool value)
        {
            canRemoveImage = value;

            ((Command)RemoveImageCommand).ChangeCanExecute();
        }


        /// <summary>
        /// Order matters here. IsExpenseAvailable must be set before LoadData, because
        /// GetCurrencies reads it to decide whether to preselect a currency. LoadData comes last so
        /// the commands and ids already exist when loading starts.
        /// </summary>
        public ExpenseDetailsViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService, CategoryExpense preSelectedExpenseCategory, ExpenseClaim expClaim, long? exp_n_id = null)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            EXP_N_ID_DATA = exp_n_id;
            ExpClaim = expClaim;
            SelectedExpenseCategory = preSelectedExpenseCategory;

            if(exp_n_id.HasValue)
                IsExpenseAvailable = true;
            else
                IsExpenseAvailable = false;

            OnTapSaveCommand = new Command(
                execute: async () => await OnTapSave(),
                 () => {
                     return _canTapSaveCommand;
                 }
            );

            OnTapDeleteCommand = new Command(
                execute: async () => await OnTapDelete(),
                 () => {
                     return _canTapDeleteCommand;
                 }
            );

            OnTapUploadDocCommand = new Command(
                execute: async () => await OnTapUploadDoc(),
                 () => {
                     return _canTapUploadDocCommand;
                 }
            );

            // Takes the tapped PhotoModel as the command parameter. A null parameter re-enables
            // the command and returns without changing anything.
            RemoveImageCommand = new Command(
                execute: async (object selectedphoto) =>
                {
                    CanInitiateNewRemoveImage(false);

                    AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(RemoveImageCommand)}");

                    if (selectedphoto == null)
                    {
                        CanInitiateNewRemoveImage(true);
                        return;
                    }

                    var data = ((PhotoModel)selectedphoto);

                    DeleteSavedImageFromList(data);

                    // This notification repeats the one DeleteSavedImageFromList already raises.
                    OnPropertyChanged(nameof(AllPhotos));

                    CanInitiateNewRemoveImage(true);

                },
                (arg) => {
                    return canRemoveImage;
                }
            );

            LoadData();
        }

        /// <summary>
        /// Hands GetDataAsync to the base GetData helper together with the loading message. The
        /// constructor calls it once.
        /// </summary>
        public void LoadData()
        {
            GetData(Dialogs, AppResource.LOADING_MSG, GetDataAsync);
        }

        /// <summary>
        /// Currencies load first so SetData, which InfoExpense queues on the main thread, can match
        /// EXP_CH_MONAIE against a filled list. For a new expense it only prepares the subcategory
        /// picker. Callers use the returned value only to signal completion, and it is always 0.
        /// </summary>
        private async Task<double> GetDataAsync()
        {
            await GetCurrencies();

            if (EXP_N_ID_DATA != null)
            {
                AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(GetDataAsync)} InfoExpense", new Dictionary<string, string>
                {
                    { nameof(EXP_N_ID_DATA), $"{EXP_N_ID_DATA}" }
                });

                await InfoExpense();
            }
            else
            {
                // Not awaited. Its 500 ms delay runs on its own, so the subcategory value is set
                // at once and visibility follows later.
                _ = SetSubCategoryVisibility();
                SetSubCategoryValue();
            }

            return 0;
        }

        /// <summary>
        /// Removes the photo by reference. When the last one goes, the photo area is hidden, and
        /// both properties are raised so the view refreshes.
        /// </summary>
        public void DeleteSavedImageFromList(PhotoModel photoData)
        {
            AllPhotos.Remove(photoData);
            if (AllPhotos.Count == 0)
            {
                DisplayPhotos = false;
            }
            OnPropertyChanged(nameof(AllPhotos));
            OnPropertyChanged(nameof(DisplayPhotos));
        }

        /// <summary>
        /// Stops at the first failed check. Each failing check shows a CLOSE alert, logs the popup
        /// stack size and re-enables the command before it returns. The checks run in this order:
        /// amount, at least one photo, currency, subcategory. Only when all four pass does
        /// UpdateExpense run under the loading dialog.
        /// </summary>
        private async Task OnTapSave()
        {
            CanInitiateOnTapSave(false);

            AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapSave)}");

            // Any amount text that begins with "0" is refused here, so "0", "05" and "0.50" all
            // fail, while "12" and "1,5" pass.
            if (string.IsNullOrEmpty(Montant) || Montant.StartsWith("0"))
            {
                // Telemetry pattern used throughout: one event before a popup is pushed and one
                // after it, with the popup stack count.
                AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapSave)}", new Dictionary<string, string>
                {
                    { "PushAsync(new AlertPopup(AppResource.EXPENSE_PLEASE_INSERT_VALID_AMOUT, Constants.BUTTON_TYPE_CLOSE, this), false)", "before" }
                });
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(message: AppResource.EXPENSE_PLEASE_INSERT_VALID_AMOUT, buttonType: "CLOSE", isAcceptCallback: this));

                AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapSave)}", new Dictionary<string, string>
                {
                    { $"{nameof(PopupNavigation)}?.{nameof(PopupNavigation.PopupStack)}?.Count", PopupNavigation.PopupStack?.Count.ToString() }
                });

                CanInitiateOnTapSave(true);

                return;
            }

            if (AllPhotos.Count == 0)
            {
                AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapSave)}", new Dictionary<string, string>
                {
                    { "PushAsync(new AlertPopup(AppResource.EXPENSE_ONLY_ONE_PHOTO, Constants.BUTTON_TYPE_CLOSE, this), false)", "before" }
                });
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(message: AppResource.EXPENSE_ONLY_ONE_PHOTO, buttonType: "CLOSE", isAcceptCallback: this));

                AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapSave)}", new Dictionary<string, string>
                {
                    { $"{nameof(PopupNavigation)}?.{nameof(PopupNavigation.PopupStack)}?.Count", PopupNavigation.PopupStack?.Count.ToString() }
                });

                CanInitiateOnTapSave(true);

                return;
            }

            if (string.IsNullOrEmpty(SelectedCurrency?.CUR_CH_ISO3))
            {
                AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapSave)}", new Dictionary<string, string>
                {
                    { "PushAsync(new AlertPopup(AppResource.EXPENSE_PLEASE_SELECT_CURRENCY, Constants.BUTTON_TYPE_CLOSE, this), false)", "before" }
                });
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(message: AppResource.EXPENSE_PLEASE_SELECT_CURRENCY, buttonType: "CLOSE", isAcceptCallback: this));

                AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapSave)}", new Dictionary<string, string>
                {
                    { $"{nameof(PopupNavigation)}?.{nameof(PopupNavigation.PopupStack)}?.Count", PopupNavigation.PopupStack?.Count.ToString() }
                });

                CanInitiateOnTapSave(true);

                return;
            }

            // When the check fails, its result is evaluated a second time to set
            // IsSubCategoryInvalid, so the field is marked as well as the alert being shown.
            if (!ValidateSubCategoryExpense())
            {
                IsSubCategoryInvalid = !ValidateSubCategoryExpense();
                AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapSave)}", new Dictionary<string, string>
                {
                    { "PushAsync(new AlertPopup(AppResource.EXPENSE_PLEASE_SELECT_SUB_CAT, Constants.BUTTON_TYPE_CLOSE, this), false)", "before" }
                });
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(message: AppResource.EXPENSE_PLEASE_SELECT_SUB_CAT, buttonType: "CLOSE", isAcceptCallback: this));

                AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapSave)}", new Dictionary<string, string>
                {
                    { $"{nameof(PopupNavigation)}?.{nameof(PopupNavigation.PopupStack)}?.Count", PopupNavigation.PopupStack?.Count.ToString() }
                });

                CanInitiateOnTapSave(true);

                return;
            }


            await GetData(Dialogs, AppResource.LOADING_MSG, UpdateExpense);

            CanInitiateOnTapSave(true);
        }

        /// <summary>
        /// Shows only a confirmation popup for the current page. The removal itself is done by
        /// DeleteExpense, which this method does not call.
        /// </summary>
        private async Task OnTapDelete()
        {
            CanInitiateOnTapDelete(false);

            AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapDelete)}", new Dictionary<string, string>
            {
                { "PushAsync(new ConfirmationPopup(CurrentPage, AppResource.DO_YOU_WANT_TO_DELETE_EXPENSE, string.Empty, Constants.CONFIRMATION, null), false))", "before" }
            });
            await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.DO_YOU_WANT_TO_DELETE_EXPENSE, string.Empty, "confirmation", null));

            AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapDelete)}", new Dictionary<string, string>
            {
                { $"{nameof(PopupNavigation)}?.{nameof(PopupNavigation.PopupStack)}?.Count", PopupNavigation.PopupStack?.Count.ToString() }
            });

            CanInitiateOnTapDelete(true);
        }


        /// <summary>
        /// When two photos are already attached, shows the ONLY_TWO_PHOTOS alert. Otherwise it
        /// opens SelectFilePopup and passes this view model to it.
        /// </summary>
        private async Task OnTapUploadDoc()
        {
            CanInitiateOnTapUploadDoc(false);

            AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapUploadDoc)}");
            if (AllPhotos.Count == 2)
            {
                AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapUploadDoc)}", new Dictionary<string, string>
                {
                    { "PushAsync(new AlertPopup(AppResource.ONLY_TWO_PHOTOS, Constants.BUTTON_TYPE_CLOSE, this), false)", "before" }
                });
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(message: AppResource.ONLY_TWO_PHOTOS, buttonType: "CLOSE", isAcceptCallback: this));

                AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapUploadDoc)}", new Dictionary<string, string>
                {
                    { $"{nameof(PopupNavigation)}?.{nameof(PopupNavigation.PopupStack)}?.Count", PopupNavigation.PopupStack?.Count.ToString() }
                });
            }
            else
            {
                AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapUploadDoc)}", new Dictionary<string, string>
                {
                    { "PopupNavigationUtils.PushPopupPage(new SelectFilePopup(this), false)", "before" }
                });
                await PopupNavigationUtils.PushPopupPage(new SelectFilePopup(this));

                AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(OnTapUploadDoc)}", new Dictionary<string, string>
                {
                    { $"{nameof(PopupNavigation)}?.{nameof(PopupNavigation.PopupStack)}?.Count", PopupNavigation?.PopupStack?.Count.ToString() }
                });
            }

            CanInitiateOnTapUploadDoc(true);
        }

        /// <summary>
        /// Wired to the date picker's Unfocused event. It flags the date only when it still equals
        /// the picker default constant.
        /// </summary>
        public void OnExpenseDateUnfocused(object sender, FocusEventArgs e)
        {
            IsExpenseDateInvalid = Constants.DEFAULT_DATE_PICKER_DATE.Equals(ExpenseDate);
        }

        /// <summary>
        /// Replaces AllMitatorCurrencies with the list from BusinessLogic. For a new expense it
        /// preselects the currency whose ISO3 code equals Settings.DestinationCurrency, and leaves
        /// the selection null if none matches. Any exception is caught and ignored, which leaves
        /// the previous list and selection in place, and the method still returns 0.
        /// </summary>
        private async Task<double> GetCurrencies()
        {
            try
            {
                List<ArcaniaCurrencies> currencies = await BusinessLogic.SharedInstance().GetArcaniaCurrencies();
                AllMitatorCurrencies = new ObservableCollection<ArcaniaCurrencies>(currencies);
                if (!IsExpenseAvailable)
                {
                    SelectedCurrency = AllMitatorCurrencies
                        .Where(x => x.CUR_CH_ISO3 == Settings.DestinationCurrency)
                        .FirstOrDefault();
                }
            }
            catch (Exception)
            {

            }

            return 0;
        }

        /// <summary>
        /// Fetches the stored expense with the encrypted login payload. An empty error message
        /// counts as success: the result goes into ExpenseDataFromClaims and SetData is queued on
        /// the main thread. Otherwise, or when the response is null, an alert shows the message. An
        /// exception shows its stack trace in an alert.
        /// </summary>
        private async Task<double> InfoExpense()
        {
            try
            {
                if (EXP_N_ID_DATA != default(long) || EXP_N_ID_DATA.HasValue)
                {
                    Models.Zenvivan.Login user = BusinessLogic.SharedInstance().ConstructDataPostEncryted();

                    ApiResponseBase<Expense> apiResponseBase = await _apiService.InfoExpense(EXP_N_ID_DATA.Value, user);

                    if (apiResponseBase != null)
                    {
                        string msgError = GetErrorMsg(apiResponseBase.ReferenceErrorCode);
                        if (msgError == "")
                        {
                            ExpenseDataFromClaims = apiResponseBase.Result;

                            // SetData sets many bound properties and adds to an
                            // ObservableCollection, so it is marshalled to the UI thread instead
                            // of running on the thread this await resumes on.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                SetData();
                            });
                        }
                        else
                        {
                            await PopupNavigationUtils.PushPopupPage(new AlertPopup(message: msgError, buttonType: "CLOSE", isAcceptCallback: this));
                        }
                    }
                    else
                    {
                        await PopupNavigationUtils.PushPopupPage(new AlertPopup(message: "apiResponseBase null", buttonType: "CLOSE", isAcceptCallback: this));
                    }
                }
            }
            catch (Exception ex)
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(message: ex.StackTrace, buttonType: "CLOSE", isAcceptCallback: this));
            }

            return 0;
        }

        /// <summary>
        /// Copies the loaded expense into the bound fields. The subcategory is found by CCHD_N_ID
        /// inside the preselected category, and the currency by ISO3 code in the already loaded
        /// list. Photo slot 1 and slot 2 are added only when their URL is non-empty, tagged
        /// IsPhoto1 true and false. It is async void, so callers cannot await it, and the 500 ms
        /// delay means the later fields appear after the date, invoice and subcategory.
        /// </summary>
        public async void SetData()
        {
            // A missing EXP_DT_DATE falls back to the current time. Otherwise the DateTime part of
            // the stored value is used.
            ExpenseDate = ExpenseDataFromClaims.EXP_DT_DATE.HasValue ? ExpenseDataFromClaims.EXP_DT_DATE.Value.DateTime : DateTime.Now;
            InvoiceNo = ExpenseDataFromClaims.EXP_CH_FACTURE;
            SelectedSubCategoryExpense = SelectedExpenseCategory?.ListSubCategory?.Where(x => x.CCHD_N_ID == ExpenseDataFromClaims.CCHD_N_ID).FirstOrDefault();

            await Task.Delay(500);

            if (!CanEditData)
            {
                if (SelectedSubCategoryExpense?.CCHD_N_ID != null)
                {
                    IsSubCatVisible = true;
                }
                else
                {
                    IsSubCatVisible = false;
                }
            }
            else
            {
                IsSubCatVisible = true;
            }

            if (SelectedSubCategoryExpense?.CCHD_N_ID != null)
            {
                IsSubCatVisible = true;
            }
            else
            {
                IsSubCatVisible = false;
            }

            Montant = ExpenseDataFromClaims.EXP_N_MONTANT;
            SelectedCurrency = AllMitatorCurrencies.Where(v => v.CUR_CH_ISO3 == ExpenseDataFromClaims.EXP_CH_MONAIE).FirstOrDefault();
            Commentaires = ExpenseDataFromClaims.EXP_CH_COMMENTAIRES;

            if (!string.IsNullOrEmpty(ExpenseDataFromClaims.EXD_CH_URL1))
            {
                PhotoId1 = ExpenseDataFromClaims.EXD_N_ID1;
                PhotoModel photo1 = new PhotoModel
                {
                    base64string = ExpenseDataFromClaims.EXD_CH_BASE1,
                    ImagePath = ExpenseDataFromClaims.EXD_CH_URL1,
                    id = PhotoId1,
                    IsPhoto1 = true,
                };

                AllPhotos.Add(photo1);
            }

            if (!string.IsNullOrEmpty(ExpenseDataFromClaims.EXD_CH_URL2))
            {
                PhotoId2 = ExpenseDataFromClaims.EXD_N_ID2;
                PhotoModel photo2 = new PhotoModel
                {
                    base64string = ExpenseDataFromClaims.EXD_CH_BASE2,
                    ImagePath = ExpenseDataFromClaims.EXD_CH_URL2,
                    id = PhotoId2,
                    IsPhoto1 = false,
                };

                AllPhotos.Add(photo2);
            }

            // Shows the photo area for one or two stored photos and hides it when none were
            // stored.
            if (AllPhotos.Count > 0)
            {
                DisplayPhotos = true;
            }
            else
            {
                DisplayPhotos = false;
            }

            // Raises every field again after the batch of assignments, including
            // SelectedExpenseCategory, which this method does not assign.
            OnPropertyChanged(nameof(ExpenseDate));
            OnPropertyChanged(nameof(InvoiceNo));
            OnPropertyChanged(nameof(SelectedExpenseCategory));
            OnPropertyChanged(nameof(SelectedSubCategoryExpense));
            OnPropertyChanged(nameof(IsSubCatVisible));
            OnPropertyChanged(nameof(Montant));
            OnPropertyChanged(nameof(SelectedCurrency));
            OnPropertyChanged(nameof(Commentaires));
            OnPropertyChanged(nameof(AllPhotos));
            OnPropertyChanged(nameof(DisplayPhotos));
        }

        /// <summary>
        /// Entry point for the actual deletion. It runs DeleteExpenseOptionAsync under the loading
        /// dialog and is async void, so its caller cannot await it.
        /// </summary>
        public async void DeleteExpense()
        {
            AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(DeleteExpense)}");
            await GetData(Dialogs, AppResource.LOADING_MSG, DeleteExpenseOptionAsync);
        }

        /// <summary>
        /// Sends ExpenseDataFromClaims, the record loaded by InfoExpense, with its creation,
        /// expense and send dates set to null. On success the stack is rebuilt in three steps:
        /// remove the existing ExpenseClaimPage, push a fresh one for the same claim id, then
        /// remove this details page. The old claim page has to go before the push, because the
        /// lookups take the first page of each type found.
        /// </summary>
        private async Task<double> DeleteExpenseOptionAsync()
        {
            ExpenseDataFromClaims.EXP_DT_CREATION = null;
            ExpenseDataFromClaims.EXP_DT_DATE = null;
            ExpenseDataFromClaims.EXR_DT_ENVOI = null;

            ApiResponseBase<Object> apiResponseBase = await _apiService.DeleteExpense(ExpenseDataFromClaims);

            if (apiResponseBase != null)
            {
                string msgError = GetErrorMsg(apiResponseBase.ReferenceErrorCode);
                if (msgError == "")
                {
                    //Remove ExpenseClaimPage form the page
                    Page page = (from pg in Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack
                                 where typeof(ExpenseClaimPage).Equals(pg?.GetType())
                                 select pg).FirstOrDefault();

                    if (page != null)
                        Navigation?.RemovePage(page);

                    AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(DeleteExpenseOptionAsync)}", new Dictionary<string, string>
                    {
                        { $"{nameof(ExpenseDataFromClaims)}?.{nameof(ExpenseDataFromClaims.EXP_N_ID)}?", ExpenseDataFromClaims?.EXP_N_ID?.ToString() }
                    });

                    // EXR_N_ID.Value throws if the loaded record has no claim id.
                    await Navigation?.PushAsync(new ExpenseClaimPage(ExpenseDataFromClaims.EXR_N_ID.Value), false);


                    //Also remove the expenseDatails page from the page
                    Page deletepage = (from pg in Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack
                                       where typeof(Views.ServiceExpense.Claim.ExpenseDetailsPage).Equals(pg?.GetType())
                                       select pg).FirstOrDefault();

                    if (deletepage != null)
                        Navigation?.RemovePage(deletepage);
                }
                else
                {
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(message: msgError, buttonType: "CLOSE", isAcceptCallback: this));
                }
            }
            else
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(message: "apiResponseBase null", buttonType: "CLOSE", isAcceptCallback: this));
            }
            return 0;
        }

        /// <summary>
        /// When editing is allowed, shows a leave confirmation carrying IsOnTabReselected in its
        /// options and does not pop here. Otherwise it pops straight away through NavigationUtils,
        /// using the same flag.
        /// </summary>
        public async Task LeavePg(bool isOnTabReselected)
        {
            var options = new ConfirmationPopupOptions
            {
                IsOnTabReselected = isOnTabReselected,
            };

            if (CanEditData)
            {
                AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(LeavePg)} ConfirmationPopup", new Dictionary<string, string>
                {
                    { "PushAsync(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, options), false))", "before" }
                });
                await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, options));

                AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(LeavePg)}", new Dictionary<string, string>
                {
                    { $"{nameof(PopupNavigation)}?.{nameof(PopupNavigation.PopupStack)}?.Count", PopupNavigation.PopupStack?.Count.ToString() }
                });
            }
            else
            {
                await NavigationUtils.Pop(Navigation, isOnTabReselected);
            }
        }

        /// <summary>
        /// Builds the save body from the bound fields, maps photos onto the two server slots, sets
        /// the ids, then calls UpdateExpense. On success it pushes a new ExpenseClaimPage for the
        /// claim and then removes the ExpenseClaimPage and ExpenseDetailsPage instances found in
        /// the stack. Errors and a null response show a CLOSE alert. It returns 0.
        /// </summary>
        private async Task<double> UpdateExpense()
        {
            ExpenseData = new Expense
            {
                FAM_N_ID = Settings.FamNId,
                FAMS_N_ID = Settings.FamsNId,
                CCH_N_ID = SelectedExpenseCategory?.CCH_N_ID,
                CCHD_N_ID = SelectedSubCategoryExpense?.CCHD_N_ID,
                EXP_DT_DATE = ExpenseDate,
                EXP_CH_FACTURE = InvoiceNo,
                EXP_N_MONTANT = Montant.Replace(",", "."),
                EXP_CH_MONAIE = SelectedCurrency.CUR_CH_ISO3,
                EXP_N_TAUX = null,
                EXP_CH_COMMENTAIRES = Commentaires,
                EXP_DT_CREATION = DateTime.Now,
                EXR_DT_ENVOI = null,
                TCCH_CH_TITRE = null,
                TCCHD_CH_TITRE = null,
                EXD_N_ID1 = PhotoId1,
                EXD_N_ID2 = PhotoId2
            };

            // Photo slots on the server are fixed at two. With one photo, its IsPhoto1 flag picks
            // the slot, and the other slot stays null.
            if (AllPhotos.Count == 0)
            {
                ExpenseData.EXD_CH_BASE1 = null;
                ExpenseData.EXD_CH_URL1 = null;
                ExpenseData.EXD_CH_BASE2 = null;
                ExpenseData.EXD_CH_URL2 = null;
            }
            else
                if (AllPhotos.Count == 1)
            {
                if (AllPhotos[0].IsPhoto1)
                {
                    ExpenseData.EXD_CH_BASE1 = AllPhotos[0].base64string;
                    ExpenseData.EXD_CH_URL1 = AllPhotos[0].ImagePath;
                }
                else
                {
                    ExpenseData.EXD_CH_BASE2 = AllPhotos[0].base64string;
                    ExpenseData.EXD_CH_URL2 = AllPhotos[0].ImagePath;
                }
            }
            else
                    if (AllPhotos.Count == 2)
            {
                // With two photos, the IsPhoto1 flags route each photo when either one is tagged.
                // When neither is tagged, list order decides: the first photo goes to slot 1 and
                // the second to slot 2.
                if (AllPhotos[0].IsPhoto1 || AllPhotos[1].IsPhoto1)
                {
                    foreach (PhotoModel item in AllPhotos)
                    {
                        if (item.IsPhoto1)
                        {
                            ExpenseData.EXD_CH_BASE1 = item.base64string;
                            ExpenseData.EXD_CH_URL1 = item.ImagePath;
                        }
                        else
                        {
                            ExpenseData.EXD_CH_BASE2 = item.base64string;
                            ExpenseData.EXD_CH_URL2 = item.ImagePath;
                        }
                    }
                }
                else
                {
                    ExpenseData.EXD_CH_BASE1 = AllPhotos[0].base64string;
                    ExpenseData.EXD_CH_URL1 = AllPhotos[0].ImagePath;

                    ExpenseData.EXD_CH_BASE2 = AllPhotos[1].base64string;
                    ExpenseData.EXD_CH_URL2 = AllPhotos[1].ImagePath;
                }
            }

            // With no override, the expense keeps its own id and takes the claim id from the
            // loaded record. For a new expense, EXP_N_ID_DATA is null, so EXP_N_ID is sent as
            // null.
            if (EXR_N_ID_DATA == null)
            {
                ExpenseData.EXP_N_ID = EXP_N_ID_DATA;
                ExpenseData.EXR_N_ID = ExpenseDataFromClaims.EXR_N_ID;
            }
            else
            {
                ExpenseData.EXR_N_ID = EXR_N_ID_DATA;
            }


            
            ApiResponseBase<ExpenseClaim> apiResponseBase = await _apiService.UpdateExpense(ExpenseData);

            if (apiResponseBase != null)
            {
                string msgError = GetErrorMsg(apiResponseBase.ReferenceErrorCode);
                if (msgError == "")
                {
                    AppCenterUtils.TrackEvent($"{GetType().Name}.{nameof(UpdateExpense)}", new Dictionary<string, string>
                    {
                        { $"{nameof(ExpenseData)}.{nameof(ExpenseData.EXR_N_ID)}?", ExpenseData.EXR_N_ID?.ToString() }
                    });

                    // EXR_N_ID.Value throws when no claim id was resolved above. Otherwise the new
                    // claim page is pushed before the cleanup below runs.
                    await Navigation?.PushAsync(new ExpenseClaimPage(ExpenseData.EXR_N_ID.Value), false);

                    //Remove all ExpenseClaimPage from the NavigationStack
                    List<Page> pagesToRemove = Navigation?.NavigationStack
                        .Where(pg => typeof(ExpenseClaimPage).Equals(pg?.GetType()) || typeof(Views.ServiceExpense.Claim.ExpenseDetailsPage).Equals(pg?.GetType()))
                        .ToList();

                    if (pagesToRemove.Count > 0)
                    {
                        foreach (var pg in pagesToRemove)
                        {
                            Navigation?.RemovePage(pg);
                        }
                    }
                }
                else
                {
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(message: msgError, buttonType: "CLOSE", isAcceptCallback: this));
                }
            }
            else
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(message: "apiResponseBase null", buttonType: "CLOSE", isAcceptCallback: this));
            }
            return 0;
        }

        /// <summary>
        /// Despite its name, IsCurrencyInvalid tracks the amount field. It is set on unfocus when
        /// Montant is empty.
        /// </summary>
        public void OnMontantUnfocused()
        {
            IsCurrencyInvalid = !ValidateMontant();
        }

        private bool _IsCurrencyInvalid;
        public bool IsCurrencyInvalid
        {
            get => _IsCurrencyInvalid;
            set
            {
                SetProperty(ref _IsCurrencyInvalid, value);
            }
        }

        /// <summary>
        /// Checks only emptiness. The stricter leading-zero rule applies only in OnTapSave.
        /// </summary>
        private bool ValidateMontant()
        {
            return !string.IsNullOrEmpty(Montant);
        }

        private bool _isSubCategoryInvalid;
        public bool IsSubCategoryInvalid
        {
            get => _isSubCategoryInvalid;
            set
            {
                SetProperty(ref _isSubCategoryInvalid, value);
            }
        }

        /// <summary>
        /// A subcategory is required only when the selected category has one or more subcategories.
        /// In that case the selection must be non-null with CCHD_N_ID other than 0. Example: a
        /// category with three subcategories and a selection whose id is 0 gives false, while a
        /// category with no subcategory list, or an empty one, gives true.
        /// </summary>
        private bool ValidateSubCategoryExpense()
        {
            if (SelectedExpenseCategory?.ListSubCategory?.Count > 0)
            {
                if (SelectedSubCategoryExpense != null)
                {
                    return 0 != SelectedSubCategoryExpense.CCHD_N_ID ? true : false;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Wired to the subcategory picker's Unfocused event. It uses the same rule as the save
        /// check.
        /// </summary>
        public void OnSubCategoryExpenseUnfocused(object sender, FocusEventArgs e)
        {
            IsSubCategoryInvalid = !ValidateSubCategoryExpense();
        }

        /// <summary>
        /// Preselects the first subcategory of the chosen category, or null when it has none.
        /// GetDataAsync uses this only for new expenses.
        /// </summary>
        public void SetSubCategoryValue()
        {
            SelectedSubCategoryExpense = SelectedExpenseCategory?.ListSubCategory?.FirstOrDefault();
        }

        /// <summary>
        /// Both branches wait 500 ms before setting visibility. The picker is shown when the
        /// category has at least one subcategory and hidden otherwise.
        /// </summary>
        public async Task SetSubCategoryVisibility()
        {
            if (SelectedExpenseCategory?.ListSubCategory?.Count > 0)
            {
                await Task.Delay(500);
                IsSubCatVisible = true;
            }
            else
            {
                await Task.Delay(500);
                IsSubCatVisible = false;
            }
        }

    }
}
