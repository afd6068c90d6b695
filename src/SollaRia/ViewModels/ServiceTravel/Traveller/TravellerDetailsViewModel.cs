/*
 * Drives the form for creating or editing one traveller record. The constructor normalises the
 * record's dates and keeps a shallow snapshot of it. UpdateUI loads the title list and then copies
 * the record into bindable properties through ObjToUI. Focus and selection handlers check one
 * field each. Saving checks every field, copies the UI back with UIToObj, sends the record through
 * the API and then swaps this page for a fresh list page. LeavePg compares the record with the
 * snapshot to decide whether to ask before leaving. TopNavBarTravellerDetails and CurrentPage must
 * be set before UpdateUI, because UpdateNavBar uses both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan.ServiceTravel.Traveller;
using SollaRia.Services;
using SollaRia.Utils;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Contracts;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;

namespace SollaRia.ViewModels.ServiceTravel.Traveller
{
    using Models.Local;
    using Views;
    using Views.NavBars;
    using Views.Popups;
    using Views.ServiceTravel;

    public class TravellerDetailsViewModel : BaseViewModel
    {
        private IApiService _apiService;
        private Models.Zenvivan.ServiceTravel.Traveller.TravelTraveller _traveller = new Models.Zenvivan.ServiceTravel.Traveller.TravelTraveller();
        /// <summary>
        /// Snapshot taken at the end of the constructor, after the date and type defaults are
        /// applied, so those defaults never count as user edits when LeavePg compares.
        /// </summary>
        private Models.Zenvivan.ServiceTravel.Traveller.TravelTraveller _initialTravelTraveller;

        public Models.Zenvivan.ServiceTravel.Traveller.TravelTraveller Traveller
        {
            get
            { return this._traveller; }
            set { SetProperty(ref this._traveller, value); }
        }

        private DateTime _dobExpiration;
        private DateTime _passportExpiration;

        /// <summary>
        /// Both flags come from the operation string, and both stay false for any value other than
        /// "CREATE" or "UPDATE".
        /// </summary>
        private bool _isCreate;
        private bool _isUpdate;
        /// <summary>
        /// The spouse and child flags are set from Traveller.type in ObjToUI and written back in
        /// UIToObj. For a "main" traveller neither is set, so the type stays "main" on save.
        /// </summary>
        private bool _isRelationVisible;
        private bool _isRelationSpouse;
        private bool _isRelationChild;
        /// <summary>
        /// Start visible. OnRelationSfRadioGroupCheckedChanged hides both when the relation is
        /// child, matching the validators that skip phone and email for children.
        /// </summary>
        private bool _isTelephoneVisible = true;
        private bool _isEmailVisible = true;

        public bool IsCreate
        {
            get => this._isCreate;
            set { SetProperty(ref this._isCreate, value); }
        }
        public bool IsUpdate
        {
            get => this._isUpdate;
            set { SetProperty(ref this._isUpdate, value); }
        }

        public bool IsRelationVisible
        {
            get { return this._isRelationVisible; }
            set { SetProperty(ref this._isRelationVisible, value); }
        }

        public bool IsRelationSpouse
        {
            get { return this._isRelationSpouse; }
            set { SetProperty(ref this._isRelationSpouse, value); }
        }

        public bool IsRelationChild
        {
            get { return this._isRelationChild; }
            set { SetProperty(ref this._isRelationChild, value); }
        }

        public bool IsTelephoneVisible
        {
            get { return this._isTelephoneVisible; }
            set { SetProperty(ref this._isTelephoneVisible, value); }
        }

        public bool IsEmailVisible
        {
            get { return this._isEmailVisible; }
            set { SetProperty(ref this._isEmailVisible, value); }
        }

        /// <summary>
        /// Each invalid flag is set by its own unfocus handler, or by validateReqFields when a save
        /// attempt fails.
        /// </summary>
        private bool _isTIT_N_IDInvalid;

        public bool IsTIT_N_IDInvalid
        {
            get { return this._isTIT_N_IDInvalid; }
            set { SetProperty(ref this._isTIT_N_IDInvalid, value); }
        }

        public ObservableCollection<ArcaniaTitles> AllMitatorTitles
        {
            get
            { return this._allMitatorTitles; }
            set { SetProperty(ref this._allMitatorTitles, value); }
        }

        public ArcaniaTitles SelectedMitatorTitle
        {
            get
            { return this._selectedMitatorTitle; }
            set { SetProperty(ref this._selectedMitatorTitle, value); }
        }

        private bool _isFAM_CH_NOMInvalid;
        public bool IsFAM_CH_NOMInvalid
        {
            get { return this._isFAM_CH_NOMInvalid; }
            set { SetProperty(ref this._isFAM_CH_NOMInvalid, value); }
        }

        private bool _isFAM_CH_PRENOMInvalid;
        public bool IsFAM_CH_PRENOMInvalid
        {
            get { return this._isFAM_CH_PRENOMInvalid; }
            set { SetProperty(ref this._isFAM_CH_PRENOMInvalid, value); }
        }

        private bool _isFAM_CH_TELInvalid;
        public bool IsFAM_CH_TELInvalid
        {
            get { return this._isFAM_CH_TELInvalid; }
            set { SetProperty(ref this._isFAM_CH_TELInvalid, value); }
        }

        private bool _isFAM_CH_EMAILInvalid;
        public bool IsFAM_CH_EMAILInvalid
        {
            get { return this._isFAM_CH_EMAILInvalid; }
            set { SetProperty(ref this._isFAM_CH_EMAILInvalid, value); }
        }

        private bool _isPassportInvalid;
        public bool IsFAM_CH_PASSPORTInvalid
        {
            get { return this._isPassportInvalid; }
            set { SetProperty(ref this._isPassportInvalid, value); }
        }

        private bool _isFAM_DT_NAISSANCEInvalid;
        public bool IsFAM_DT_NAISSANCEInvalid
        {
            get { return this._isFAM_DT_NAISSANCEInvalid; }
            set { SetProperty(ref this._isFAM_DT_NAISSANCEInvalid, value); }
        }

        private bool _isFAM_DT_EXPIRATION_PASSPORTInvalid;
        public bool IsFAM_DT_EXPIRATION_PASSPORTInvalid
        {
            get { return this._isFAM_DT_EXPIRATION_PASSPORTInvalid; }
            set { SetProperty(ref this._isFAM_DT_EXPIRATION_PASSPORTInvalid, value); }
        }

        /// <summary>
        /// Set only when email validation fails, to either the required or the bad-format message.
        /// A later pass does not clear it.
        /// </summary>
        private string _emailErrTxt;

        public string EmailErrTxt
        {
            get => this._emailErrTxt;
            set { SetProperty(ref this._emailErrTxt, value); }
        }

        private ObservableCollection<ArcaniaTitles> _allMitatorTitles = new ObservableCollection<ArcaniaTitles>();

        private ArcaniaTitles _selectedMitatorTitle = new ArcaniaTitles();

        /// <summary>
        /// DOB and Passport hold plain DateTime copies of the traveller's nullable dates. They are
        /// written back to the record only in UIToObj and LeavePg.
        /// </summary>
        private DateTime _dob = DateTime.Now;

        public DateTime DOB
        {
            get { return this._dob; }
            set { SetProperty(ref this._dob, value); }
        }

        private DateTime _passport = DateTime.Now;

        public DateTime Passport
        {
            get { return this._passport; }
            set { SetProperty(ref this._passport, value); }
        }

        public ICommand OnTapSaveCommand { get; }
        private bool _canTapSaveCommand = true;

        /// <summary>
        /// Stores the flag and raises ChangeCanExecute so bound controls refresh their enabled
        /// state. OnTapSave turns it off for the whole save so a second tap cannot start a parallel
        /// request. The cast requires OnTapSaveCommand to be a Command.
        /// </summary>
        private void CanInitiateOnTapSave(bool value)
        {
            _canTapSaveCommand = value;
            ((Command)OnTapSaveCommand).ChangeCanExecute();
        }

        #region Constructor

        /// <summary>
        /// The operation comparison is case-sensitive. The passed traveller object itself is
        /// modified and kept, not copied.
        /// </summary>
        public TravellerDetailsViewModel(INavigation navigation, IUserDialogs dialogs,
            IPopupNavigation popupNavigation, IApiService apiService,
            string operation,
            Models.Zenvivan.ServiceTravel.Traveller.TravelTraveller traveller)
        {
            this._apiService = apiService;
            this.Navigation = navigation;
            this.Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            try
            {
                this.IsCreate = "CREATE".Equals(operation);
                this.IsUpdate = "UPDATE".Equals(operation);
               
                // A default expiry or birth date is replaced with now, so the date pickers and the
                // .Value reads in ObjToUI always have a value.
                if (Utils.Utils.IsDateDefault(traveller.FAM_DT_EXPIRATION_PASSPORT))
                {
                    traveller.FAM_DT_EXPIRATION_PASSPORT = DateTime.Now;
                }
                if (Utils.Utils.IsDateDefault(traveller.FAM_DT_NAISSANCE))
                {
                    traveller.FAM_DT_NAISSANCE = DateTime.Now;
                }
                this.Traveller = traveller;
                if (this.IsCreate)
                {
                    // A new record starts as a spouse, so ObjToUI selects the spouse relation.
                    this.Traveller.type = "spouse";
                }

                this._initialTravelTraveller = this.Traveller.ShallowCopy();
            }
            catch (Exception ex)
            {
            }

            // The command is built after the try block, so it exists even when the setup above
            // throws.
            OnTapSaveCommand = new Command(
                execute: async () =>
                {
                    await OnTapSave();
                },
                canExecute: () => { return _canTapSaveCommand; }
            );
        }

        #endregion Constructor

        #region -- Private helpers --

        private void GetData()
        {
            // Runs GetDataAsync behind the loading message. The double results follow the helper's
            // convention of 0 for success and 1 for failure.
            AppPostAndGetApiRequestUtils.GetData(
            this.Dialogs, AppResource.LOADING_MSG, GetDataAsync);
        }

        private async Task<double> GetDataAsync()
        {
            // Titles must load first, because ObjToUI looks up the selected title in
            // AllMitatorTitles.
            await GetTitlesAsync();

            await ObjToUI();

            return 0;
        }

        private async Task<double> GetTitlesAsync()
        {
            try
            {
                // On any exception this returns 1 and leaves the previous list, which starts
                // empty.
                List<ArcaniaTitles> titles = await BusinessLogic.SharedInstance().GetArcaniaTitles();

                this.AllMitatorTitles = new ObservableCollection<ArcaniaTitles>(titles);

                return 0;
            }
            catch (Exception ex)
            {
                return 1;
            }
        }

        private async Task ObjToUI()
        {
            try
            {
                await UpdateNavBar();
                // The relation choice is shown for every type except "main", including an empty or
                // unknown type.
                this.IsRelationVisible = !"main".Equals(this.Traveller.type);
                // Only sets flags to true, so an unknown type leaves both relation flags false.
                switch (this.Traveller.type)
                {
                    case "spouse":
                        this.IsRelationSpouse = true;
                        break;

                    case "child":
                        this.IsRelationChild = true;
                        break;
                }

                // Zero means no title. FirstOrDefault yields null when the id is not in the loaded
                // list. For example, id 3 with titles 1 and 2 gives a null selection, which
                // ValidateTIT_N_ID then reports as invalid.
                if (this.Traveller.TIT_N_ID != 0)
                {
                    this.SelectedMitatorTitle = this.AllMitatorTitles.Where(t => t.TIT_N_ID == this.Traveller.TIT_N_ID).FirstOrDefault();
                }
                // Reading .Value depends on the constructor having filled in both dates.
                this.DOB = this.Traveller.FAM_DT_NAISSANCE.Value.DateTime;
                this.Passport = this.Traveller.FAM_DT_EXPIRATION_PASSPORT.Value.DateTime;
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
        }

        private async Task UIToObj()
        {
            try
            {
                // With neither flag set, the type is left unchanged.
                if (this.IsRelationSpouse)
                {
                    this.Traveller.type = "spouse";
                }
                else if (this.IsRelationChild)
                {
                    this.Traveller.type = "child";
                }
                this.Traveller.FAM_DT_NAISSANCE = this.DOB;
                this.Traveller.FAM_DT_EXPIRATION_PASSPORT = this.Passport;
                // A default passport date is sent as null rather than as the default value.
                if (Utils.Utils.IsDateDefault(this.Traveller.FAM_DT_EXPIRATION_PASSPORT))
                {
                    this.Traveller.FAM_DT_EXPIRATION_PASSPORT = null;
                }
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
        }

        private async Task OnTapSave()
        {
            // Re-enabled at the end whether validation passes or fails.
            CanInitiateOnTapSave(false);
            if (validateReqFields())
            {
                AppCenterUtils.TrackEvent("TravellerDetailsViewModel.OnTapSave after validateReqFields");

                // Copies the UI values into Traveller first, so the API request carries the edited
                // relation and dates.
                await UIToObj();
                await AppPostAndGetApiRequestUtils.GetData(
                    this.Dialogs, AppResource.LOADING_MSG, UpdateTravellersAsync);
            }

            CanInitiateOnTapSave(true);
        }

        /// <summary>
        /// Returns 0 after success or after showing a server error, and 1 when the response is null
        /// or its result is not "OK". In the not-OK case no popup is shown. An empty message from
        /// GetErrorMsg means the error code maps to no error.
        /// </summary>
        private async Task<double> UpdateTravellersAsync()
        {
            Models.ApiResponseBase<ApiResponseBaseResult<Object>> apiResponseBase =
                await this._apiService.UpdateTravellers(this.Traveller);

            if (apiResponseBase != null)
            {
                string errMsg = AppPostAndGetApiRequestUtils.GetErrorMsg(apiResponseBase.ReferenceErrorCode);
                if (errMsg == "")
                {
                    if ("OK".Equals(apiResponseBase.Result.res))
                    {
                        // Only the main traveller's name is copied into the stored settings. The
                        // comparison ignores case.
                        if (this.Traveller.type.ToLower() == "main")
                        {
                            AppCenterUtils.TrackEvent("TravellerDetailsViewModel.UpdateTravellersAsync", new Dictionary<string, string>() { { "Traveller?.FAM_CH_PRENOM", this.Traveller?.FAM_CH_PRENOM.ToString() },
                            { "Traveller?.FAM_CH_NOM", this.Traveller?.FAM_CH_NOM.ToString() } });
                            Settings.FamChFirstName = this.Traveller.FAM_CH_PRENOM;
                            Settings.FamChLastName = this.Traveller.FAM_CH_NOM;
                        }

                        AppCenterUtils.TrackEvent("TravellerDetailsViewModel.UpdateTravellersAsync", new Dictionary<string, string>() { { "Navigation?.PushAsync", "new TravellersPage()" } });

                        // Pushes a new list page and then removes the first list page and the
                        // details page found from the bottom of the stack. For example, [Home,
                        // List, Details] becomes [Home, List, Details, NewList] after the push,
                        // then [Home, Details, NewList], and finally [Home, NewList].
                        await Navigation?.PushAsync(new TravellersPage(), false);

                        Page defaultPage = Navigation?.NavigationStack.Where(pg => typeof(TravellersPage).Equals(pg?.GetType())).FirstOrDefault();
                        if (defaultPage != null)
                        {
                            Navigation?.RemovePage(defaultPage);
                        }
                        Page pg1 = Navigation?.NavigationStack.Where(pg => typeof(TravellerDetailsPage).Equals(pg?.GetType())).FirstOrDefault();
                        if (pg1 != null)
                        {
                            Navigation?.RemovePage(pg1);
                        }

                        return 0;
                    }
                }
                else
                {
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(errMsg, "CLOSE", this));
                    return 0;
                }
            }
            else
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup("apiResponseBase null", "CLOSE", this));
            }

            return 1;
        }

        #endregion -- Private helpers --

        #region -- Public API --

        /// <summary>
        /// Both are assigned from outside. UpdateNavBar calls Init on the bar with CurrentPage.
        /// </summary>
        public TopNavBar TopNavBarTravellerDetails;
        public Page CurrentPage;

        /// <summary>
        /// Starts the load: the title list first, then the field fill, all behind a loading dialog.
        /// </summary>
        public void UpdateUI()
        {
            this.GetData();
        }

        public async Task UpdateNavBar()
        {
            try
            {
                // New records show the fixed title. Otherwise a missing name part becomes empty,
                // so "Ana" with no last name gives "Ana ".
                string title = AppResource.TRAVELER_NEW;

                if (!this.IsCreate)
                {
                    var firstName = (string.IsNullOrEmpty(this.Traveller.FAM_CH_PRENOM)) ? string.Empty : this.Traveller.FAM_CH_PRENOM;
                    var lastName = (string.IsNullOrEmpty(this.Traveller.FAM_CH_NOM)) ? string.Empty : this.Traveller.FAM_CH_NOM;
                    title = firstName + " " + lastName;
                }
                TopNavBarTravellerDetails.Init(CurrentPage, true, title);
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
        }

        #endregion -- Public API --

        #region Validatate Fields For Save

        private bool validateReqFields()
        {
            // The short-circuit check stops at the first failure. The block below then re-runs
            // every validator so all invalid flags are shown at once, not just the first.
            // Re-running ValidateFAM_CH_EMAIL also refreshes EmailErrTxt.
            if (!ValidateTIT_N_ID() ||
                !ValidateFAM_CH_NOM() ||
                !ValidateFAM_CH_PRENOM() ||
                !ValidateDOB() ||
                !ValidateFAM_CH_TEL() ||
                !ValidateFAM_CH_EMAIL() ||
                !ValidateFAM_CH_PASSPORT() ||
                !ValidateFAM_DT_EXPIRATION_PASSPORT())
            {
                this.IsTIT_N_IDInvalid = !ValidateTIT_N_ID();
                this.IsFAM_CH_NOMInvalid = !ValidateFAM_CH_NOM();
                this.IsFAM_CH_PRENOMInvalid = !ValidateFAM_CH_PRENOM();
                this.IsFAM_DT_NAISSANCEInvalid = !ValidateDOB();
                this.IsFAM_CH_TELInvalid = !ValidateFAM_CH_TEL();
                this.IsFAM_CH_EMAILInvalid = !ValidateFAM_CH_EMAIL();
                this.IsFAM_CH_PASSPORTInvalid = !ValidateFAM_CH_PASSPORT();
                this.IsFAM_DT_EXPIRATION_PASSPORTInvalid = !ValidateFAM_DT_EXPIRATION_PASSPORT();
                return false;
            }
            return true;
        }

        private bool ValidateTIT_N_ID()
        {
            // A null selection or a title id of zero both count as missing.
            if (SelectedMitatorTitle == null || SelectedMitatorTitle.TIT_N_ID == 0)
            {
                return false;
            }

            return true;
        }

        private bool ValidateFAM_CH_NOM()
        {
            if (string.IsNullOrEmpty(this.Traveller.FAM_CH_NOM))
            {
                return false;
            }

            return true;
        }

        private bool ValidateFAM_CH_PRENOM()
        {
            if (string.IsNullOrEmpty(this.Traveller.FAM_CH_PRENOM))
            {
                return false;
            }

            return true;
        }

        private bool ValidateFAM_CH_TEL()
        {
            // Children need no phone number, so this check passes for them even when the field is
            // empty.
            if (!this.IsRelationChild && string.IsNullOrEmpty(this.Traveller.FAM_CH_TEL))
            {
                return false;
            }

            return true;
        }

        private bool ValidateFAM_CH_EMAIL()
        {
            // For children the email is not checked at all, so even a badly formed address passes.
            if (!this.IsRelationChild)
            {
                if (string.IsNullOrEmpty(this.Traveller.FAM_CH_EMAIL))
                {
                    this.EmailErrTxt = AppResource.COMMON_REQUIRED;
                    return false;
                }
                else
                {
                    if (!(TextUtils.IsEmailCorrectFormat(this.Traveller.FAM_CH_EMAIL)))
                    {
                        this.EmailErrTxt = AppResource.COMMON_INCORRECT_EMAIL_FORMAT;
                        return false;
                    }
                }
            }

            return true;
        }

        private bool ValidateFAM_CH_PASSPORT()
        {
            if (string.IsNullOrEmpty(this.Traveller.FAM_CH_PASSPORT))
            {
                return false;
            }

            return true;
        }

        private bool ValidateDOB()
        {
            // Needs both a stored birth date and a non-default DOB. The stored date is refreshed
            // from DOB only in UIToObj and LeavePg, so before a save it holds the value from the
            // constructor.
            if (!this.Traveller.FAM_DT_NAISSANCE.HasValue ||
                Utils.Utils.IsDateDefault(this.DOB))
            {
                return false;
            }

            return true;
        }

        private bool ValidateFAM_DT_EXPIRATION_PASSPORT()
        {
            // Same rule as ValidateDOB, applied to the stored passport expiry and the Passport
            // picker value.
            if (!this.Traveller.FAM_DT_EXPIRATION_PASSPORT.HasValue ||
                Utils.Utils.IsDateDefault(this.Passport))
            {
                return false;
            }

            return true;
        }

        #endregion Validatate Fields For Save

        #region ---- Events ----

        /// <summary>
        /// Each handler re-checks one field when its control loses focus and updates only that
        /// field's flag.
        /// </summary>
        public void OnTitleUnfocused(object sender, FocusEventArgs e)
        {
            this.IsTIT_N_IDInvalid = !ValidateTIT_N_ID();
        }

        public void OnFAM_CH_NOMUnfocused(object sender, FocusEventArgs e)
        {
            this.IsFAM_CH_NOMInvalid = !ValidateFAM_CH_NOM();
        }

        public void OnFAM_CH_PRENOMUnfocused(object sender, FocusEventArgs e)
        {
            this.IsFAM_CH_PRENOMInvalid = !ValidateFAM_CH_PRENOM();
        }

        public void OnFAM_CH_TELUnfocused(object sender, FocusEventArgs e)
        {
            this.IsFAM_CH_TELInvalid = !ValidateFAM_CH_TEL();
        }

        public void OnFAM_CH_EMAILUnfocused(object sender, FocusEventArgs e)
        {
            this.IsFAM_CH_EMAILInvalid = !ValidateFAM_CH_EMAIL();
        }

        public void OnDOBUnfocused(object sender, FocusEventArgs e)
        {
            this.IsFAM_DT_NAISSANCEInvalid = !ValidateDOB();
        }

        public void OnPassportExpirationDateUnfocused(object sender, FocusEventArgs e)
        {
            this.IsFAM_DT_EXPIRATION_PASSPORTInvalid = !ValidateFAM_DT_EXPIRATION_PASSPORT();
        }

        public void OnFAM_CH_PASSPORTUnfocused(object sender, FocusEventArgs e)
        {
            this.IsFAM_CH_PASSPORTInvalid = !ValidateFAM_CH_PASSPORT();
        }

        /// <summary>
        /// Copies the chosen id into the record, so LeavePg sees a title change as an edit. A null
        /// selection keeps the earlier id but still marks the title invalid.
        /// </summary>
        public void OnTitleSelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (this.SelectedMitatorTitle != null)
            {
                this.Traveller.TIT_N_ID = this.SelectedMitatorTitle.TIT_N_ID;
            }
            this.IsTIT_N_IDInvalid = !ValidateTIT_N_ID();
        }

        public void OnRelationSfRadioGroupCheckedChanged(object sender, Syncfusion.XForms.Buttons.CheckedChangedEventArgs e)
        {
            // Children hide both phone and email. Any other relation shows them.
            IsTelephoneVisible = IsEmailVisible = !IsRelationChild;
        }

        #endregion ---- Events ----

        #region --- Navigation ---

        /// <summary>
        /// Birth and expiry dates are copied into the record before comparing, so date edits count
        /// as changes. Create mode always asks for confirmation. When it asks, the confirmation
        /// popup takes over and no pop happens here. With no changes, the page pops right away.
        /// </summary>
        public async Task LeavePg(bool isOnTabReselected)
        {
            ConfirmationPopupOptions options = new ConfirmationPopupOptions() { IsOnTabReselected = isOnTabReselected };
            try
            {
                this.Traveller.FAM_DT_NAISSANCE = DOB;
                this.Traveller.FAM_DT_EXPIRATION_PASSPORT = Passport;

                // test if there are changes
                if (IsCreate || ObjectUtils.CheckChangesInObjects(_initialTravelTraveller, Traveller))
                {
                    AppCenterUtils.TrackEvent("TravellerDetailsViewModel.LeavePg ConfirmationPopup", new Dictionary<string, string>() { { "PushAsync(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, options), false))", "before" } });

                    await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(this.CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG,
                        string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, options), false);

                    // Logs how many popups are on the stack after pushing the confirmation, or
                    // null if the stack itself is null.
                    AppCenterUtils.TrackEvent("TravellerDetailsViewModel.LeavePg ConfirmationPopup", new Dictionary<string, string>() { { "PopupNavigation?.PopupStack?.Count", PopupNavigation.PopupStack?.Count.ToString() } });
                    return;
                }

                await NavigationUtils.Pop(Navigation, isOnTabReselected);
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
        }

        #endregion --- Navigation ---
    }
}
