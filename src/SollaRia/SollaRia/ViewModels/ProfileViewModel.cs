/*
 * Backs a profile editing screen. On construction it loads the profile through BusinessLogic under
 * a loading dialog and keeps it in Login for binding. It also stores a shallow copy in
 * _initialLogin as the unchanged baseline. Each required field has a validator that sets an
 * Is...Invalid flag when the entry loses focus, and saving reruns all of them before sending Login
 * through IApiService. LeavePg compares Login with the baseline: when there are no differences it
 * navigates at once, otherwise it shows a leave confirmation popup; the change-password command
 * also goes through LeavePg.
 */
using Acr.UserDialogs;
using SollaRia.Models;
using SollaRia.Models.Zenvivan;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Helpers;
using SollaRia.Views;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SollaRia.i18n;
using SollaRia.Views.Popups;
using SollaRia.Utils.i18n;
using SollaRia.Models.Local;


namespace SollaRia.ViewModels
{
    public class ProfileViewModel : BaseViewModel
    {
        #region Fields
        private IApiService _apiService;
        /// <summary>
        /// Baseline for finding unsaved changes. It stays null until the profile loads, and each
        /// successful save refreshes it.
        /// </summary>
        private Login _initialLogin;
        /// <summary>
        /// Starts as an empty Login, so bindings and validators have an object before the profile
        /// arrives. It stays empty if the fetch returns null.
        /// </summary>
        private Login _login = new Login();
        private bool _isFAM_CH_FIRSTNAMEInvalid;
        private bool _isFAM_CH_LASTNAMEInvalid;
        private bool _isFAM_CH_TELInvalid;
        private bool _isFAM_CH_EMAILInvalid;
        /// <summary>
        /// Error text for the email entry. Only ValidateFAM_CH_EMAIL sets it, to either the
        /// required message or the bad-format message.
        /// </summary>
        private string _emailErrTxt = string.Empty;
        public Page CurrentPage;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Gets or sets the login.
        /// <value>The login.</value>
        /// </summary>
        public Login Login
        {
            get { return _login; }
            set { SetProperty(ref _login, value); }
        }

        public bool IsFAM_CH_FIRSTNAMEInvalid
        {
            get { return _isFAM_CH_FIRSTNAMEInvalid; }
            set { SetProperty(ref _isFAM_CH_FIRSTNAMEInvalid, value); }
        }

        public bool IsFAM_CH_LASTNAMEInvalid
        {
            get { return _isFAM_CH_LASTNAMEInvalid; }
            set { SetProperty(ref _isFAM_CH_LASTNAMEInvalid, value); }
        }

        public bool IsFAM_CH_TELInvalid
        {
            get { return _isFAM_CH_TELInvalid; }
            set { SetProperty(ref _isFAM_CH_TELInvalid, value); }
        }

        public bool IsFAM_CH_EMAILInvalid
        {
            get { return _isFAM_CH_EMAILInvalid; }
            set { SetProperty(ref _isFAM_CH_EMAILInvalid, value); }
        }
        
        public string EmailErrTxt
        {
            get { return _emailErrTxt; }
            set { SetProperty(ref _emailErrTxt, value); }
        }

        /// <summary>
        /// CanExecute flag of the save command. OnTapSave clears it for its whole run, so a second
        /// tap cannot send a second update.
        /// </summary>
        private bool _canTapSaveCommand = true;
        public ICommand OnTapSaveCommand { get; }

        private void CanInitiateOnTapSave(bool value)
        {
            _canTapSaveCommand = value;
            ((Command)OnTapSaveCommand).ChangeCanExecute();
        }

        private bool _canTapChangePasswordCommand = true;
        public ICommand OnTapChangePasswordCommand { get; }

        private void CanInitiateOnTapChangePassword(bool value)
        {
            _canTapChangePasswordCommand = value;
            ((Command)OnTapChangePasswordCommand).ChangeCanExecute();
        }



        #endregion Properties

        #region Ctor
        public ProfileViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation,
                                IApiService apiService)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            OnTapSaveCommand = new Command(async () => { await OnTapSave(); }, () => _canTapSaveCommand);
            OnTapChangePasswordCommand = new Command(async () => { await OnTapChangePassword(); }, () => _canTapChangePasswordCommand);
            // The profile fetch starts as soon as the view model is constructed.
            GetData();
        }

       
        #endregion Ctor

        #region Methods
        public void GetData()
        {
            // Runs GetDataAsync under a loading dialog taken from UserDialogs.Instance, not from
            // the injected Dialogs. The returned task is not awaited here.
            AppPostAndGetApiRequestUtils.GetData(UserDialogs.Instance, AppResource.LOADING_MSG, GetDataAsync);
        }

        private async Task<double> GetDataAsync()
        {
            // Returns Task<double> to match the delegate the request helper takes. The value is
            // always 0.
            return await GetProfileAsync();
        }

        private async Task<double> GetProfileAsync()
        {
            AppCenterUtils.TrackEvent("ProfileViewModel.GetProfileAsync");

            Login profile = await BusinessLogic.SharedInstance().GetProfile();
            if (profile != null)
            {
                Login = profile;
                // The copy is taken after Login is replaced, so the baseline matches exactly what
                // the form starts with.
                _initialLogin = Login.ShallowCopy();
            }
            return 0;
        }

        #region Validate Method

        /// <summary>
        /// Each unfocus handler recomputes one flag, so an error shows as soon as the user leaves
        /// that field.
        /// </summary>
        public void OnFAM_CH_FIRSTNAMEUnfocused(object sender, FocusEventArgs e)
        {
            IsFAM_CH_FIRSTNAMEInvalid = !ValidateFAM_CH_FIRSTNAME();
        }

        public void OnFAM_CH_LASTNAMEUnfocused(object sender, FocusEventArgs e)
        {
            IsFAM_CH_LASTNAMEInvalid = !ValidateFAM_CH_LASTNAME();
        }

        public void OnFAM_CH_TELUnfocused(object sender, FocusEventArgs e)
        {
            IsFAM_CH_TELInvalid = !ValidateFAM_CH_TEL();
        }

        public void OnFAM_CH_EMAILUnfocused(object sender, FocusEventArgs e)
        {
            IsFAM_CH_EMAILInvalid = !ValidateFAM_CH_EMAIL();
            
        }
        #endregion Validate Method

        #region Private Methods
        /// <summary>
        /// The name and phone checks only reject null or empty text. Whitespace, for example a
        /// single space, passes.
        /// </summary>
        private bool ValidateFAM_CH_FIRSTNAME()
        {
            return !string.IsNullOrEmpty(Login.FAM_CH_FIRSTNAME);
        }

        private bool ValidateFAM_CH_LASTNAME()
        {
            return !string.IsNullOrEmpty(Login.FAM_CH_LASTNAME);
        }

        private bool ValidateFAM_CH_TEL()
        {
            return !string.IsNullOrEmpty(Login.FAM_CH_TEL);
        }

        /// <summary>
        /// Email is checked in two stages. Empty text fails with the required message, and
        /// non-empty text that fails TextUtils' format check gets the format message. On success
        /// EmailErrTxt is left as it was.
        /// </summary>
        private bool ValidateFAM_CH_EMAIL()
        {
            if (string.IsNullOrEmpty(Login.FAM_CH_EMAIL))
            {
                EmailErrTxt = AppResource.COMMON_REQUIRED;
                return false;
            }

            
            if (!TextUtils.IsEmailCorrectFormat(Login.FAM_CH_EMAIL))
            {
                EmailErrTxt = AppResource.COMMON_INCORRECT_EMAIL_FORMAT;
                return false;
            }            

            return true;
        }


        private async Task OnTapSave()
        {
            CanInitiateOnTapSave(false);
            // Nothing is sent when any required field fails. ValidateReqFields then updates all
            // four flags so every error shows.
            if (ValidateReqFields())
            {
                AppCenterUtils.TrackEvent("ProfileViewModel.OnTapSave");
                // Awaited, so the save command stays off until the update and any resulting alert
                // push have finished.
                await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, UpdateProfileAsync);
            }
            CanInitiateOnTapSave(true);
        }

        private async Task<double> UpdateProfileAsync()
        {
            try
            {
                // Sends the whole bound Login object, including fields that were not changed.
                ApiResponseBase<ApiResponseBaseResult<object>> response = await _apiService.UpdateProfile(Login);
                if (response != null)
                {
                    // An empty message from GetErrorMsg means the reference code carries no error.
                    // Any other text is shown in a close-only alert instead.
                    string errMsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);
                    if (errMsg is "")
                    {
                        // Only an OK result updates the stored names and the baseline. An
                        // error-free response with any other result shows nothing.
                        if (ApiRequestConstants.ApiResResult.res.OK.Equals(response.Result.res))
                        {
                            AppCenterUtils.TrackEvent("ProfileViewModel.UpdateProfileAsync", new System.Collections.Generic.Dictionary<string, string>
{
{ "Login?.FAM_CH_FIRSTNAME", Login?.FAM_CH_FIRSTNAME.ToString() },
{ "Login?.FAM_CH_LASTNAME", Login?.FAM_CH_LASTNAME.ToString() },
});
                            // The saved first and last names are also written to Settings.
                            Settings.FamChFirstName = Login.FAM_CH_FIRSTNAME;
                            Settings.FamChLastName = Login.FAM_CH_LASTNAME;
                            
                            // Takes a new snapshot after saving, so LeavePg sees no changes and
                            // leaves without the confirmation popup.
                            _initialLogin = Login.ShallowCopy();
                            AppCenterUtils.TrackEvent("ProfileViewModel.LeavePg UpdateProfileAsync", new System.Collections.Generic.Dictionary<string, string>
{
{ "PushAsync(new AlertPopup(AppResource.COMMON_YOUR_CHANGES_HAS_BEEN_SAVED, Constants.BUTTON_TYPE_CLOSE, this), false)", "before" },
});
                            await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.COMMON_YOUR_CHANGES_HAS_BEEN_SAVED, Constants.BUTTON_TYPE_CLOSE, this));
                            AppCenterUtils.TrackEvent("ProfileViewModel.UpdateProfileAsync", new System.Collections.Generic.Dictionary<string, string>
{
{ "PopupNavigation?.PopupStack?.Count", PopupNavigation?.PopupStack?.Count.ToString() },
});
                        }
                    }
                    else
                    {
                        await PopupNavigationUtils.PushPopupPage(new AlertPopup(errMsg, Constants.BUTTON_TYPE_CLOSE));
                    }
                }
                else
                {
                    // A null response goes to the shared handler instead of being shown here.
                    await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                }
            }
            catch (Exception e)
            {
                // Exceptions from the call or the popups are handled here, and the method returns
                // 0 either way.
                await Utils.Utils.HandleError(e);
            }
            return 0;

        }

        private bool ValidateReqFields()
        {
            // The || chain stops at the first failing check, in the order last name, first name,
            // phone, email. So on failure all four checks are rerun one by one to refresh every
            // flag. For example, with an empty last name and a bad email, the email flag would
            // otherwise stay unset.
            if (!ValidateFAM_CH_LASTNAME() || !ValidateFAM_CH_FIRSTNAME() || !ValidateFAM_CH_TEL() ||
                !ValidateFAM_CH_EMAIL())
            {
                IsFAM_CH_LASTNAMEInvalid = !ValidateFAM_CH_LASTNAME();
                IsFAM_CH_FIRSTNAMEInvalid = !ValidateFAM_CH_FIRSTNAME();
                IsFAM_CH_TELInvalid = !ValidateFAM_CH_TEL();
                IsFAM_CH_EMAILInvalid = !ValidateFAM_CH_EMAIL();
                return false;
            }

            return true;
        }

        private async Task OnTapChangePassword()
        {
            CanInitiateOnTapChangePassword(false);
            AppCenterUtils.TrackEvent("ProfileViewModel.OnTapChangePassword");

            // Goes through LeavePg with the change-password action, so unsaved edits bring up the
            // leave confirmation instead of being dropped.
            await LeavePg(ApiRequestConstants.Actions.PROFILE_CHANGE_PWD);
            CanInitiateOnTapChangePassword(true);
        }

        #endregion Private methods

        #region Override Methods

        /// <summary>
        /// The default action is PROFILE_BACK. The TAB_RESELECTED case is detected here so both the
        /// plain pop and the confirmation options can carry it.
        /// </summary>
        public async Task LeavePg(string action = ApiRequestConstants.Actions.PROFILE_BACK)
        {
            try
            {
                bool onTabReselected = ApiRequestConstants.Actions.TAB_RESELECTED.Equals(action);

                // With no edits it navigates directly. The change-password action pushes
                // ChangePasswordPage without animation, and any other action pops through
                // NavigationUtils.
                if (!ObjectUtils.CheckChangesInObjects(_initialLogin, Login))
                {
                    switch(action)
                    {
                        case ApiRequestConstants.Actions.PROFILE_CHANGE_PWD:
                            AppCenterUtils.TrackEvent("ProfileViewModel.LeavePg", new System.Collections.Generic.Dictionary<string, string>
{
{ "Navigation?.PushAsync", "new ChangePasswordPage()" },
});
                            await Navigation?.PushAsync(new ChangePasswordPage(), false);
                            break;
                        default:
                            await NavigationUtils.Pop(Navigation, onTabReselected);
                            break;
                    }
                }
                else
                {
                    // With unsaved changes the popup gets a request code: BackPage by default and
                    // ChangePassword for the password action. A reselected tab keeps BackPage and
                    // sets IsOnTabReselected in the options.
                    int fnReq = (int)ProfilePage.RequestOf.BackPage;
                    ConfirmationPopupOptions options = new ConfirmationPopupOptions();
                    switch (action)
                    {
                        case ApiRequestConstants.Actions.PROFILE_CHANGE_PWD:
                            fnReq = (int)ProfilePage.RequestOf.ChangePassword;
                            break;

                        case ApiRequestConstants.Actions.TAB_RESELECTED:
                            options.IsOnTabReselected = onTabReselected;
                            break;
                    }
                    AppCenterUtils.TrackEvent("ProfileViewModel.LeavePg ConfirmationPopup", new System.Collections.Generic.Dictionary<string, string>
{
{ "PushAsync(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, fnReq, options), false))", "before" },
});
                    await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage,AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION , null, fnReq, options));
                    AppCenterUtils.TrackEvent("ProfileViewModel.LeavePg ConfirmationPopup", new System.Collections.Generic.Dictionary<string, string>
{
{ "PopupNavigation?.PopupStack?.Count", PopupNavigation?.PopupStack?.Count.ToString() },
});
                }
            }
            catch (Exception e)
            {
                // Navigation or popup errors go to the shared handler and are not rethrown from
                // LeavePg.
                await Utils.Utils.HandleError(e);
            }
        }

        #endregion Override Methods
        #endregion Methods
    }
}
