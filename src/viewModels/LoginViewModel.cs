/*
 * Drives the login, forgot-password and change-password screens: it holds the bound input models,
 * error texts and validation flags, and checks fields both when they lose focus and when a button
 * is tapped. Each tap command clears its own flag and calls ChangeCanExecute before its async
 * handler runs, then sets the flag back, so repeated taps are blocked while navigation or a
 * request is pending. Requests go through AppPostAndGetApiRequestUtils.GetData with a loading
 * message and one of three Task<double> methods. Each of those methods calls IApiService, turns
 * ReferenceErrorCode into text with GetErrorMsg (an empty string means no error) and shows an
 * AlertPopup on failure. A successful login writes the response into Settings, and the password
 * change later reads FamNId and Base back from there.
 */
using Acr.UserDialogs;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views;
using SollaRia.Views.Popups;
using Xamarin.Forms;
using Constants = SollaRia.Constants;
using SollaRia.Helpers;
using System;

namespace SollaRia.ViewModels
{
    /// <summary>
    /// The property setters route through SetProperty, and Navigation, Dialogs and PopupNavigation
    /// are provided by BaseViewModel and filled in by the constructor.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Assigned once in the constructor; ResetPwd, ForgetPwd and Authentication requests all go
        /// through it.
        /// </summary>
        IApiService _apiService;
        /// <summary>
        /// Each of these flags is read by the canExecute lambda of the command with the matching
        /// name. They start true, so every command is enabled when the instance is created.
        /// </summary>
        bool _canTapChooseLangCommand = true;
        bool _canTapForgetPasswordCommand = true;
        bool _canTapBackCommand = true;
        bool _canTapSaveCommand = true;
        bool _canTapLoginCommand = true;
        bool _canTapSubmitForgetPasswordCommand = true;

        public System.Windows.Input.ICommand OnTapChooseLangCommand { get; }
        /// <summary>
        /// Changing the flag alone is not enough: ChangeCanExecute makes bound buttons query the
        /// lambda again. The cast holds because the constructor assigns a Command to every one of
        /// these properties. The five methods below follow the same pattern for their own commands.
        /// </summary>
        void CanInitiateOnTapChooseLang(bool value)
		{
            _canTapChooseLangCommand = value;
            ((Command)OnTapChooseLangCommand).ChangeCanExecute();
        }

        public System.Windows.Input.ICommand OnTapForgetPasswordCommand { get; }
        void CanInitiateOnTapForgetPassword(bool value)
		{
            _canTapForgetPasswordCommand = value;
            ((Command)OnTapForgetPasswordCommand).ChangeCanExecute();
        }

        public System.Windows.Input.ICommand OnTapBackCommand { get; }
        void CanInitiateOnTapBack(bool value)
		{
            _canTapBackCommand = value;
            ((Command)OnTapBackCommand).ChangeCanExecute();
        }
        public System.Windows.Input.ICommand OnTapSaveCommand { get; }
        void CanInitiateOnTapSave(bool value)
		{
            _canTapSaveCommand = value;
            ((Command)OnTapSaveCommand).ChangeCanExecute();
        }
        public System.Windows.Input.ICommand OnTapLoginCommand { get; }
        void CanInitiateOnTapLogin(bool value)
		{
            _canTapLoginCommand = value;
            ((Command)OnTapLoginCommand).ChangeCanExecute();
        }
        public System.Windows.Input.ICommand OnTapSubmitForgetPasswordCommand { get; }
        void CanInitiateOnTapSubmitForgetPassword(bool value)
		{
            _canTapSubmitForgetPasswordCommand = value;
            ((Command)OnTapSubmitForgetPasswordCommand).ChangeCanExecute();
        }

        #region Properties
        /// <summary>
        /// Set by ValidateForgetPwdEmail to the required text when the email is empty, or to the
        /// format text when TextUtils rejects it.
        /// </summary>
        string _forgetPwdEmailErrText;
        public string ForgetPwdEmailErrText
        {
            get { return _forgetPwdEmailErrText; }
            set { SetProperty(ref _forgetPwdEmailErrText, value); }
        }

        /// <summary>
        /// Set by ValidateUsername to the required text or the invalid-username text. It is not
        /// cleared when the check passes.
        /// </summary>
        string _usernameErrTxt;
        public string UsernameErrTxt
        {
            get { return _usernameErrTxt; }
            set { SetProperty(ref _usernameErrTxt, value); }
        }

        /// <summary>
        /// OnUsernameLoseFocus sets this either way. validateReqFields only ever sets it to true,
        /// so a later focus loss is what clears it.
        /// </summary>
        bool _IsUsernameInvalid;
        public bool IsUsernameInvalid
        {
            get { return _IsUsernameInvalid; }
            set { SetProperty(ref _IsUsernameInvalid, value); }
        }

        /// <summary>
        /// Same rule as IsUsernameInvalid, but driven by ValidatePwd.
        /// </summary>
        bool _IsPwdInvalid;
        public bool IsPwdInvalid
        {
            get { return _IsPwdInvalid; }
            set { SetProperty(ref _IsPwdInvalid, value); }
        }

        /// <summary>
        /// The credentials bound to the login page. GetAuthAsync adds Token and OsStyle to this
        /// same object before sending it.
        /// </summary>
        Login _login = new Login();
        public Login Login
        {
            get { return _login; }
            set { SetProperty(ref _login, value); }
        }

        /// <summary>
        /// Private flag written only by ValidateForgetPwdEmail. It is true for an empty email or
        /// for one that fails TextUtils.IsEmailCorrectFormat.
        /// </summary>
        bool _isRegexInvalid;
        bool IsRegexInvalid
        {
            get { return _isRegexInvalid; }
            set { SetProperty(ref _isRegexInvalid, value); }
        }

        /// <summary>
        /// Set to true only for an empty email. A badly formatted email sets it to false and
        /// reports the problem through ForgetPwdEmailErrText and IsRegexInvalid instead.
        /// </summary>
        bool _isForgetPwdEmailInvalid;
        public bool IsForgetPwdEmailInvalid
        {
            get { return _isForgetPwdEmailInvalid; }
            set { SetProperty(ref _isForgetPwdEmailInvalid, value); }
        }

        /// <summary>
        /// Carries the forget-password email. The whole object is passed to _apiService.ForgetPwd.
        /// </summary>
        NewPassword _newPwd = new NewPassword();
        public NewPassword NewPassword
        {
            get { return _newPwd; }
            set { SetProperty(ref _newPwd, value); }
        }

        /// <summary>
        /// Starts empty, not null. Before ValidateChangePwdFields uses Length or Equals, both
        /// fields have already passed IsNullOrEmpty checks.
        /// </summary>
        string _changePwdOld = string.Empty;
        public string ChangePwdOld
        {
            get { return _changePwdOld; }
            set { SetProperty(ref _changePwdOld, value); }
        }

        string _changePwdNew = string.Empty;
        public string ChangePwdNew
        {
            get { return _changePwdNew; }
            set { SetProperty(ref _changePwdNew, value); }
        }

        /// <summary>
        /// Set by OnChangePwdNewLoseFocus and by ValidateChangePwdFields, which sets it to true for
        /// the empty, too-short and same-as-old cases.
        /// </summary>
        bool _isChangePwdNewInvalid;
        public bool IsChangePwdNewInvalid
        {
            get { return _isChangePwdNewInvalid; }
            set { SetProperty(ref _isChangePwdNewInvalid, value); }
        }

        bool _isChangePwdOldInvalid;
        public bool IsChangePwdOldInvalid
        {
            get { return _isChangePwdOldInvalid; }
            set { SetProperty(ref _isChangePwdOldInvalid, value); }
        }

        /// <summary>
        /// Holds COMMON_REQUIRED when the new password is empty. Holds
        /// CHANGE_PASSWORD_NEW_PASSWORD_REGEX_INVALID when it is shorter than six characters or
        /// equal to the old one.
        /// </summary>
        string _changePwdNewErrTxt;
        public string ChangePwdNewErrTxt
        {
            get { return _changePwdNewErrTxt; }
            set { SetProperty(ref _changePwdNewErrTxt, value); }
        }

        #endregion

        /// <summary>
        /// Stores the services, then builds each command from an async handler and a canExecute
        /// lambda over its flag. The command properties are get-only, so this is the only place
        /// they are set.
        /// </summary>
        public LoginViewModel(INavigation navigation, IUserDialogs dialogs, Rg.Plugins.Popup.Contracts.IPopupNavigation popupNavigation, IApiService apiService)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            // A Command built from an async lambda runs it as async void, so Execute returns at
            // the first await. Only the flag and ChangeCanExecute keep a second tap from starting
            // the handler again.
            OnTapBackCommand = new Command(async () => await OnTapBack(), () => _canTapBackCommand);
            OnTapChooseLangCommand = new Command(async () => await OnTapChooseLang(), () => _canTapChooseLangCommand);
            OnTapLoginCommand = new Command(async () => await OnTapLogin(), () => _canTapLoginCommand);
            OnTapForgetPasswordCommand = new Command(async () => await OnTapForgetPassword(), () => _canTapForgetPasswordCommand);
            OnTapSaveCommand = new Command(async () => await OnTapSave(), () => _canTapSaveCommand);
            OnTapSubmitForgetPasswordCommand = new Command(async () => await OnTapSubmitForgetPassword(), () => _canTapSubmitForgetPasswordCommand);
        }

        /// <summary>
        /// Recomputes the flag from the validator each time the field loses focus, so correcting
        /// the entry and leaving it clears the error.
        /// </summary>
        public void OnUsernameLoseFocus(object sender, FocusEventArgs e) 
        {
            IsUsernameInvalid = !ValidateUsername();
        }

        public void OnEmailUnfocused(object sender, FocusEventArgs e) 
        {
            IsForgetPwdEmailInvalid = !ValidateForgetPwdEmail();
        }

        public void OnPwdLoseFocus(object sender, FocusEventArgs e) 
        {
            IsPwdInvalid = !ValidatePwd();
        }

        /// <summary>
        /// The button is disabled until the push without animation completes, so a double tap
        /// cannot stack two ForgetPasswordPage instances.
        /// </summary>
        async System.Threading.Tasks.Task OnTapForgetPassword()
		{
            CanInitiateOnTapForgetPassword(false);
            AppCenterUtils.TrackEvent($"{nameof(LoginViewModel)}.ForgetPasswordPage");
            await Navigation?.PushAsync(new ForgetPasswordPage(), false);
            CanInitiateOnTapForgetPassword(true);
        }

        /// <summary>
        /// The button is blocked until PopAsync finishes, so a quick double tap does not pop two
        /// pages.
        /// </summary>
        async System.Threading.Tasks.Task OnTapBack()
		{
            CanInitiateOnTapBack(false);
            await Navigation?.PopAsync(false);
            CanInitiateOnTapBack(true);
        }

        /// <summary>
        /// All validation popups come from ValidateChangePwdFields. The request runs only when that
        /// method returns true, and the button is re-enabled on both paths.
        /// </summary>
        async System.Threading.Tasks.Task OnTapSave()
		{
            CanInitiateOnTapSave(false);
            if (await ValidateChangePwdFields())
			{
                AppCenterUtils.TrackEvent($"{nameof(LoginViewModel)}.{nameof(OnTapSave)} after {nameof(ValidateChangePwdFields)}");
                await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, ResetPwdAsync, null);
            }
            CanInitiateOnTapSave(true);
        }

        /// <summary>
        /// Depends on a prior login, because Settings.FamNId and Settings.Base are stored by
        /// GetAuthAsync. The request pairs them with the old and new password fields.
        /// </summary>
        async System.Threading.Tasks.Task<double> ResetPwdAsync()
        {
            var data = new RequestParams<long, string, string, string>(Settings.FamNId, Settings.Base, ChangePwdOld, ChangePwdNew);
            var response = await _apiService.ResetPwd(data);

            if (response != null)
            {
                // GetErrorMsg maps the numeric code to display text, and an empty result means the
                // call succeeded.
                var error = AppPostAndGetApiRequestUtils.GetErrorMsg((int)response.ReferenceErrorCode);
                if (error == "")
                {
                    // The saved popup and the page pop happen only when Result.res is exactly
                    // "OK". Any other res with no error code shows nothing and leaves the page
                    // open.
                    if ("OK".Equals(response.Result.res))
                    {
                        AppCenterUtils.TrackEvent(nameof(LoginViewModel) + "." + nameof(ResetPwdAsync), new System.Collections.Generic.Dictionary<string, string>
                        {
                            { $"PushAsync(new AlertPopup(AppResource.COMMON_YOUR_CHANGES_HAS_BEEN_SAVED, Constants.BUTTON_TYPE_CLOSE, this), false)", "before" },
                        });
                        // This is awaited first, so the page pop at the later step runs only after
                        // the push call returns.
                        await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.COMMON_YOUR_CHANGES_HAS_BEEN_SAVED, Constants.BUTTON_TYPE_CLOSE, this));
                        AppCenterUtils.TrackEvent(nameof(LoginViewModel) + "." + nameof(ResetPwdAsync), new System.Collections.Generic.Dictionary<string, string>
                        {
                            { $"{nameof(PopupNavigation)}?.PopupStack?.Count", $"{PopupNavigation.PopupStack?.Count}"},
                        });
                        await Navigation?.PopAsync(false);
                    }
                }
                else
                {
                    // This error popup is created without the view model argument, unlike the
                    // other AlertPopups in this class.
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(error, Constants.BUTTON_TYPE_CLOSE));
                }
            }
            else
			{
                // A null response goes to the shared null-response handler instead of a popup
                // built here.
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
            }

            // Every path returns 0, so the value never tells the caller which outcome occurred.
            return 0;
        }

        /// <summary>
        /// Checks run in order: presence of both fields, then new-password length, then equality
        /// with the old one. For example, old "abc123" and new "abc12" fails the length check (5
        /// &lt; 6). Old "abc123" and new "abc123" passes length but fails equality.
        /// </summary>
        async System.Threading.Tasks.Task<bool> ValidateChangePwdFields()
		{
            // The validators are run again inside the branch so both flags are refreshed together.
            // ValidateChangePwdNew also sets COMMON_REQUIRED as the error text when the new
            // password is empty.
            if (!ValidateChangePwdOld() || !ValidateChangePwdNew())
            {
                IsChangePwdOldInvalid = !ValidateChangePwdOld();
                IsChangePwdNewInvalid = !ValidateChangePwdNew();
                return false;
            }
            // Length is safe here because the check above has already rejected a null or empty
            // value.
            if (ChangePwdNew.Length < 6)
			{
                AppCenterUtils.TrackEvent($"{nameof(LoginViewModel)}.{nameof(ValidateChangePwdFields)}", new System.Collections.Generic.Dictionary<string, string>
                {
                    { $"PushAsync(new AlertPopup(AppResource.CHANGE_PASSWORD_NEW_PASSWORD_REGEX, Constants.BUTTON_TYPE_CLOSE, this), false)", "before" },
                });
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.CHANGE_PASSWORD_NEW_PASSWORD_REGEX, Constants.BUTTON_TYPE_CLOSE, this));
                AppCenterUtils.TrackEvent($"{nameof(LoginViewModel)}.{nameof(ValidateChangePwdFields)}", new System.Collections.Generic.Dictionary<string, string>
                {
                    { $"{nameof(PopupNavigation)}?.PopupStack?.Count", $"{PopupNavigation.PopupStack?.Count}"},
                });
                IsChangePwdNewInvalid = true;
                ChangePwdNewErrTxt = AppResource.CHANGE_PASSWORD_NEW_PASSWORD_REGEX_INVALID;
                return false;
            }
            // string.Equals compares ordinally, so "Abc123" and "abc123" count as different and
            // pass this check.
            if (ChangePwdOld.Equals(ChangePwdNew))
			{
                AppCenterUtils.TrackEvent($"{nameof(LoginViewModel)}.{nameof(ValidateChangePwdFields)}", new System.Collections.Generic.Dictionary<string, string>
                {
                    { $"PushAsync(new AlertPopup(AppResource.CHANGE_PASSWORD_NEW_PWD_MATCH_OLD_PWD, Constants.BUTTON_TYPE_CLOSE, this), false)", "before" },
                });
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.CHANGE_PASSWORD_NEW_PWD_MATCH_OLD_PWD, Constants.BUTTON_TYPE_CLOSE, this));
                AppCenterUtils.TrackEvent($"{nameof(LoginViewModel)}.{nameof(ValidateChangePwdFields)}", new System.Collections.Generic.Dictionary<string, string>
                {
                    { $"{nameof(PopupNavigation)}?.PopupStack?.Count", $"{PopupNavigation.PopupStack?.Count}"},
                });
                IsChangePwdNewInvalid = true;
                // Both this case and the too-short case set the same error text on the
                // new-password field.
                ChangePwdNewErrTxt = AppResource.CHANGE_PASSWORD_NEW_PASSWORD_REGEX_INVALID;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks presence only. Unlike ValidateChangePwdNew, it sets no error text.
        /// </summary>
        bool ValidateChangePwdOld()
		{
            if(string.IsNullOrEmpty(ChangePwdOld))
			{
                return false;
            }
            return true;
		}

        /// <summary>
        /// On failure it also sets the error text. When the check passes it leaves
        /// ChangePwdNewErrTxt unchanged.
        /// </summary>
        bool ValidateChangePwdNew()
		{
            if (string.IsNullOrEmpty(ChangePwdNew))
            {
                ChangePwdNewErrTxt = AppResource.COMMON_REQUIRED;
                return false;
            }
            return true;
        }
        public void OnChangePwdOldLoseFocus(object sender, FocusEventArgs e)
        {
            IsChangePwdOldInvalid = !ValidateChangePwdOld();
        }

        public void OnChangePwdNewLoseFocus(object sender, FocusEventArgs e)
        {
            IsChangePwdNewInvalid = !ValidateChangePwdNew();
        }

        /// <summary>
        /// Returns 1 when the response is null, or when there is no error but Result is null.
        /// Returns 0 after an error popup or a success popup.
        /// </summary>
        async System.Threading.Tasks.Task<double> GetForgetPwdAsync()
        {
            var apiResponse = await _apiService.ForgetPwd(NewPassword);

            if (apiResponse == null)
			{
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                return 1;
            }

            var error = AppPostAndGetApiRequestUtils.GetErrorMsg((int)apiResponse.ReferenceErrorCode);
            // A server-side error ends the flow here with that message in a popup.
            if (error != "")
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(error, Constants.BUTTON_TYPE_CLOSE, this));
                return 0;
            }

            // Any non-null Result counts as success; its contents are not inspected.
            if (apiResponse.Result != null)
			{
                AppCenterUtils.TrackEvent(nameof(LoginViewModel) + "." + nameof(GetForgetPwdAsync), new System.Collections.Generic.Dictionary<string, string>
                {
                    { $"PushAsync(new AlertPopup(AppResource.FORGET_PASSWORD_EMAIL_SUCCESS, Constants.BUTTON_TYPE_CLOSE, this), false)", "before" },
                });
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.FORGET_PASSWORD_EMAIL_SUCCESS, Constants.BUTTON_TYPE_CLOSE, this));
                AppCenterUtils.TrackEvent(nameof(LoginViewModel) + "." + nameof(GetForgetPwdAsync), new System.Collections.Generic.Dictionary<string, string>
                {
                    { $"{nameof(PopupNavigation)}?.PopupStack?.Count", $"{PopupNavigation.PopupStack?.Count}"},
                });
                // Only the success path changes the navigation stack here, and it does so after
                // the popup push returns.
                NavigationUtils.RemovePreviousPages(Navigation);
                return 0;
            }

            await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
            return 1;
        }

        /// <summary>
        /// An invalid email shows the required popup and stays on the page. A valid one runs the
        /// request and then pushes a new LoginPage, whatever GetForgetPwdAsync returned.
        /// </summary>
        async System.Threading.Tasks.Task OnTapSubmitForgetPassword()
		{
            CanInitiateOnTapSubmitForgetPassword(false);
            if (!ValidateForgetPwdEmail())
            {
                // The numeric last argument is passed through to TrackTriggerEvent as given.
                AppCenterUtils.TrackTriggerEvent(this, null, null, 387);
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.FORGET_PASSWORD_EMAIL_REQUIRED, Constants.BUTTON_TYPE_CLOSE, this));
                AppCenterUtils.TrackEvent($"{nameof(LoginViewModel)}.{nameof(OnTapSubmitForgetPassword)}", new System.Collections.Generic.Dictionary<string, string>
                {
                    { $"{nameof(PopupNavigation)}?.PopupStack?.Count", $"{PopupNavigation.PopupStack?.Count}"},
                });
            }
            else
			{
                AppCenterUtils.TrackEvent($"{nameof(LoginViewModel)}.{nameof(OnTapSubmitForgetPassword)} after {nameof(ValidateForgetPwdEmail)}");
                await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetForgetPwdAsync, null);
                await Navigation?.PushAsync(new LoginPage(), false);
            }
            CanInitiateOnTapSubmitForgetPassword(true);
        }

        /// <summary>
        /// Every return value is 0. The outcome shows only through Settings, navigation or a popup,
        /// and exceptions are rethrown to GetData.
        /// </summary>
        async System.Threading.Tasks.Task<double> GetAuthAsync()
        {
            AppCenterUtils.TrackEvent($"{nameof(LoginViewModel)}.{nameof(GetAuthAsync)}");
            try
            {
                // Token and OsStyle are written into the bound Login object so they travel with
                // the credentials in one request.
                Login.Token = Settings.FirebaseToken;
                Login.OsStyle = Utils.Utils.IsIos ? "iOS" : "Android";
                var apiResponse = await _apiService.Authentication(Login);

                if (apiResponse == null)
                {
                    await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                    return 0;
                }

                var error = AppPostAndGetApiRequestUtils.GetErrorMsg((int)apiResponse.ReferenceErrorCode);
                if (error == "")
                {
                    var loginResponse = apiResponse.Result;

                    if (loginResponse != null)
                    {
                        // Source must be stored first because the LoginToken choice below depends
                        // on it. For the one source value checked here LoginToken is FAMS_N_ID,
                        // otherwise it is FAM_N_ID.
                        Settings.Source = loginResponse.Source;
                        if(Settings.Source == "FENBELIX")
						{
                            Settings.LoginToken = loginResponse.FAMS_N_ID;
                        }
                        else
						{
                            Settings.LoginToken = loginResponse.FAM_N_ID;
                        }
                        Settings.LoginEmail = loginResponse.LoginEmail;
                        // These FamNId and Base values are what ResetPwdAsync sends later.
                        Settings.FamNId = loginResponse.FAM_N_ID;
                        Settings.FamsNId = loginResponse.FAMS_N_ID;
                        Settings.Base = loginResponse.Base;
                        Settings.FamChFirstName = loginResponse.FAM_CH_FIRSTNAME;
                        Settings.FamChLastName = loginResponse.FAM_CH_LASTNAME;
                        Settings.ClinNId = loginResponse.CLI_N_ID;
                        Settings.IdLog = loginResponse.idlog;
                        Settings.Ip = loginResponse.Ip;
                        Settings.FamChLangue = loginResponse.FAM_CH_LANGUE;
                        Settings.CliChStyle = loginResponse.CLI_CH_STYLE;

                        // This runs only after every Settings value above is written, so it can
                        // read the new login state. Earlier pages are removed after it completes.
                        await BusinessLogic.SharedInstance().OnTapLogin();
                        NavigationUtils.RemovePreviousPages(Navigation);
                        return 0;
                    }
                    else
                    {
                        await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                        return 0;
                    }
                }
                else
                {
                    // Code 901 replaces the mapped text with the wrong username or password
                    // message; any other code keeps GetErrorMsg's text.
                    if (apiResponse.ReferenceErrorCode == 901)
                        error = AppResource.LOGIN_WRONG_USERNAME_PWD;
                }
                // Reached only from the error branch, because the success and null-result branches
                // both return earlier.
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(error, Constants.BUTTON_TYPE_CLOSE, this));
                return 0;
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Previous pages are removed before validation, so this happens even when the fields turn
        /// out to be invalid.
        /// </summary>
        async System.Threading.Tasks.Task OnTapLogin()
		{
            CanInitiateOnTapLogin(false);
            NavigationUtils.RemovePreviousPages(Navigation);
			if (!validateReqFields())
			{
                AppCenterUtils.TrackTriggerEvent(this, null, null, 487);
                // ValidatePwd checks presence only, so when both fields are non-empty the failure
                // must come from the email format. That case gets the wrong-format popup.
                if (string.IsNullOrEmpty(Login.LoginEmail) || string.IsNullOrEmpty(Login.Pwd))
                {
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.LOGIN_PLEASE_ENTER_EMAIL_PASSWORD, Constants.BUTTON_TYPE_CLOSE, this));
                    AppCenterUtils.TrackTriggerEvent(this, null, new System.Collections.Generic.Dictionary<string, string>
                    {
                        { $"{nameof(PopupNavigation)}?.PopupStack?.Count", $"{PopupNavigation.PopupStack?.Count}"},
                    }, 491);
                }
                else
                {
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.LOGIN_USERNAME_WRONG_FORMAT, Constants.BUTTON_TYPE_CLOSE, this));
                    AppCenterUtils.TrackTriggerEvent(this, null, new System.Collections.Generic.Dictionary<string, string>
                    {
                        { $"{nameof(PopupNavigation)}?.PopupStack?.Count", $"{PopupNavigation.PopupStack?.Count}"},
                    }, 497);
                }
            }
			else
			{
                AppCenterUtils.TrackEvent($"{nameof(LoginViewModel)}.{nameof(OnTapLogin)} after {nameof(validateReqFields)}");
                await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetAuthAsync, null);
            }
            CanInitiateOnTapLogin(true);
        }
        /// <summary>
        /// For example, an empty email sets the required text and IsForgetPwdEmailInvalid = true.
        /// An address that TextUtils rejects sets the format text and IsForgetPwdEmailInvalid =
        /// false. A passing email changes none of the flags or texts.
        /// </summary>
        bool ValidateForgetPwdEmail()
		{
            if (string.IsNullOrEmpty(NewPassword.LoginEmail))
            {
                ForgetPwdEmailErrText = AppResource.COMMON_REQUIRED;
                // This is always true in this branch, because the condition above already
                // established the email is empty.
                IsForgetPwdEmailInvalid = string.IsNullOrEmpty(NewPassword.LoginEmail);
                IsRegexInvalid = true;
                return false;
            }
            else
            {
                if (!TextUtils.IsEmailCorrectFormat(NewPassword.LoginEmail))
                {
                    ForgetPwdEmailErrText = AppResource.FORGET_PWD_EMAIL_REQUIRED;
                    IsRegexInvalid = !TextUtils.IsEmailCorrectFormat(NewPassword.LoginEmail);
                    IsForgetPwdEmailInvalid = false;
                    return false;
                }
            }
            return true;
		}

        /// <summary>
        /// An empty email gets the required text. A non-empty one is checked with
        /// TextUtils.IsEmailCorrectFormat and gets the invalid-username text on failure.
        /// </summary>
        bool ValidateUsername()
		{
            if (string.IsNullOrEmpty(Login.LoginEmail))
            {
                UsernameErrTxt = AppResource.COMMON_REQUIRED;
                return false;
            }
            else
            {
                if (Constants.VALIDATE_DB_ER.Equals(Constants.VALIDATE_DB_ER)
                    && !TextUtils.IsEmailCorrectFormat(Login.LoginEmail))
                {
                    UsernameErrTxt = AppResource.LOGIN_USERNAME_INVALID;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// At login only presence is checked; the six-character minimum applies only to a changed
        /// password.
        /// </summary>
        bool ValidatePwd()
		{
            if (string.IsNullOrEmpty(Login.Pwd)) return false;
            return true;
        }

        /// <summary>
        /// The validators run again inside the branch so that only the failing field is flagged.
        /// This also refreshes UsernameErrTxt, and the flags are only set to true here.
        /// </summary>
        bool validateReqFields()
		{
			if (!ValidateUsername() ||
				!ValidatePwd())
			{
				if (!ValidateUsername()) IsUsernameInvalid = true;
				if (!ValidatePwd()) IsPwdInvalid = true;
				return false;
			}
			return true;
		}

        /// <summary>
        /// Logs before and after the language popup push. The after event records the popup stack
        /// count, and the button is re-enabled once PushPopupPage returns.
        /// </summary>
        async System.Threading.Tasks.Task OnTapChooseLang()
		{
			CanInitiateOnTapChooseLang(false);
            AppCenterUtils.TrackEvent($"{nameof(LoginViewModel)}.{nameof(OnTapChooseLang)}", new System.Collections.Generic.Dictionary<string, string>
            {
                { $"PushAsync(new ChooseLanguagePopup(), false)", "before" },
            });
            await PopupNavigationUtils.PushPopupPage(new ChooseLanguagePopup());
            AppCenterUtils.TrackEvent($"{nameof(LoginViewModel)}.{nameof(OnTapChooseLang)}", new System.Collections.Generic.Dictionary<string, string>
            {
                { $"{nameof(PopupNavigation)}?.PopupStack?.Count", $"{PopupNavigation.PopupStack?.Count}"},
            });
            CanInitiateOnTapChooseLang(true);
        }
    }
}
