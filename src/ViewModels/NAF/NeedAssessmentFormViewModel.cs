/*
 * Drives a questionnaire screen built from blocks of questions. LoadDataForPage stores the chosen
 * NafCDC and, on the main thread, runs GetListNafBloc. That method fetches the blocks, sets each
 * question's display flags, preset answer and block height, then appends the blocks to AllNafBlocs
 * for binding. The Next and Skip commands only show a ConfirmationPopup; SaveFunctionality and
 * SkipFunctionality are public and are not called in this class. SaveFunctionality runs UpdateNaf,
 * which reads the answers back from the same flags, checks mandatory questions and posts one
 * NafResponse. Both follow-up methods choose the next page from Settings.PabNId.
 */
using Acr.UserDialogs;
using SollaRia.Exceptions;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan.Common;
using SollaRia.Models.Zenvivan.Common.NAF;
using SollaRia.Models.Local;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views;
using SollaRia.Views.Popups;
using SollaRia.Views.ServiceAccommodation.Properties;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels.NAF
{
    /// <summary>
    /// View model for the assessment form; UpdateNaf depends on the flags GetListNafBloc sets on
    /// each question, so the two must agree on question types.
    /// </summary>
    public class NeedAssessmentFormViewModel : BaseViewModel
    {
        public NeedAssessmentFormViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            // Each command's CanExecute reads a bool field that the matching CanInitiate method
            // flips and re-announces, so bound buttons disable while the popup push is awaited.
            OnTapNextCommand = new Command(async () => await OnTapNext(), () => _canTapNextCommand);
            OnTapSkipCommand = new Command(async () => await OnTapSkip(), () => _canTapSkipCommand);
        }

        /// <summary>
        /// Passed as the first argument to every ConfirmationPopup built here (Next, Skip,
        /// LeavePg), so it should hold the hosting page before any of those run.
        /// </summary>
        public Page CurrentPage;

        private async Task OnTapNext()
        {
            // Disabling the command first means a second tap during the awaited push cannot start
            // another OnTapNext and stack a second confirmation popup.
            CanInitiateOnTapNext(false);
            // The tracked event records a "before" marker ahead of the push; the event after it
            // records the popup stack count, so the pair shows whether the push took effect.
            AppCenterUtils.TrackEvent("NAFViewModel.OnTapNext", new Dictionary<string, string>
                {
                    { "PushAsync(new ConfirmationPopup(CurrentPage, AppResource.SAVE_ASSESSMENT_FORM, string.Empty, Constants.CONFIRMATION, null, Constants.NAF_SAVE), false))", "before" }
                }
            );
            // Only shows the save confirmation; this method saves nothing itself.
            await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.SAVE_ASSESSMENT_FORM, string.Empty, "confirmation", null, 3), false);
            AppCenterUtils.TrackEvent("NAFViewModel.OnTapNext", new Dictionary<string, string>
                {
                    { "PopupNavigation?.PopupStack?.Count", PopupNavigation.PopupStack?.Count.ToString() }
                }
            );
            // Re-enabled once the push completes, so the button can be used again after the popup
            // is handled.
            CanInitiateOnTapNext(true);
        }

        private async Task OnTapSkip()
        {
            // Same guard as OnTapNext: the Skip button stays disabled while its confirmation popup
            // is being pushed.
            CanInitiateOnTapSkip(false);
            AppCenterUtils.TrackEvent("NAFViewModel.OnTapSkip", new Dictionary<string, string>
                {
                    { "PushAsync(new ConfirmationPopup(CurrentPage, AppResource.SKIP_ASSESSMENT_FORM, string.Empty, Constants.CONFIRMATION, null, Constants.NAF_SKIP), false))", "before" }
                }
            );
            // Shows the skip confirmation; the navigation for a skip is in SkipFunctionality.
            await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.SKIP_ASSESSMENT_FORM, string.Empty, "confirmation", null, 1), false);
            AppCenterUtils.TrackEvent("NAFViewModel.OnTapSkip", new Dictionary<string, string>
                {
                    { "PopupNavigation?.PopupStack?.Count", PopupNavigation.PopupStack?.Count.ToString() }
                }
            );
            CanInitiateOnTapSkip(true);
        }

        #region PROPERTIES
        int mainparentheight;
        IApiService _apiService;
        private int _currentStep = 1;
        private int _lastStep = 5;

        /// <summary>
        /// Backing field for SelectedNafCDC; LoadDataForPage writes it directly, and GetListNafBloc
        /// reads its Idcdc to choose which blocks to fetch.
        /// </summary>
        NafCDC selectedCDC = new NafCDC();
        public NafCDC SelectedNafCDC
        {
            get { return selectedCDC; }
            set { SetProperty(ref selectedCDC, value); }
        }

        /// <summary>
        /// Blocks for the bound list; GetListNafBloc only appends to it and never clears it, and
        /// UpdateNaf walks it in order to collect answers.
        /// </summary>
        ObservableCollection<NafBloc> nafBlocs = new ObservableCollection<NafBloc>();
        public ObservableCollection<NafBloc> AllNafBlocs
        {
            get { return nafBlocs; }
            set { SetProperty(ref nafBlocs, value); }
        }


        /// <summary>
        /// Bindable through SetProperty, so the view is notified when the value changes;
        /// mainparentheight is its backing field.
        /// </summary>
        public int HeightOfMainParent
        {
            get { return mainparentheight; }
            set { SetProperty(ref mainparentheight, value); }
        }


        #endregion


        #region UIActions
        public ICommand OnTapNextCommand { get; }
        private bool _canTapNextCommand = true;
        /// <summary>
        /// Stores the flag and raises ChangeCanExecute so bound controls query CanExecute again;
        /// changing the field without this call would leave the button state stale.
        /// </summary>
        private void CanInitiateOnTapNext(bool value)
        {
            _canTapNextCommand = value;
            ((Command)OnTapNextCommand).ChangeCanExecute();
        }

        public ICommand OnTapSkipCommand { get; }
        private bool _canTapSkipCommand = true;
        private void CanInitiateOnTapSkip(bool value)
        {
            _canTapSkipCommand = value;
            ((Command)OnTapSkipCommand).ChangeCanExecute();
        }
        #endregion

        #region Operations

        /// <summary>
        /// async void, so callers cannot await it and its exceptions are not returned to them.
        /// Accommodation, school and work visa push their list pages. The eight listed ids, and any
        /// id not listed, leave the user on the current page.
        /// </summary>
        public async void SkipFunctionality()
        {
            switch (Settings.PabNId)
            {
                case (int)Enum.PabN.ACCOMMODATION_SUMMARY:
                case (int)Enum.PabN.TELEPHONE_SIM_CARD:
                case (int)Enum.PabN.MOBILITY:
                case (int)Enum.PabN.FINANCE:
                case (int)Enum.PabN.TRANSPORT:
                case (int)Enum.PabN.ELECTRICITY_WATER_GAS:
                case (int)Enum.PabN.CLEANING_SERVICE:
                case (int)Enum.PabN.HOBBIES:
                    break;
                case (int)Enum.PabN.ACCOMMODATION:
                    // Navigation?. skips the push when Navigation is null.
                    await Navigation?.PushAsync(new AccommodationListPage());
                    break;
                case (int)Enum.PabN.SCHOOL:
                    await Navigation?.PushAsync(new SchoolListPage());
                    break;
                case (int)Enum.PabN.WORK_VISA:
                    await Navigation?.PushAsync(new ImmigrationListPage());
                    break;
            }
        }

        /// <summary>
        /// Calls PopWhenContainsPg(true) before validation, so any alert popups UpdateNaf pushes
        /// come after that call. Navigation happens only when UpdateNaf returns 0, which it does
        /// only after a non-null API response. Every validation or API failure returns 1 and keeps
        /// the user on the form.
        /// </summary>
        public async void SaveFunctionality()
        {
            await PopupNavigationUtils.PopWhenContainsPg(true);
            // UpdateNaf returns only 0 or 1, so this check passes only on a successful save.
            var res = await UpdateNaf();
            if (res != 1)
            {
                switch (Settings.PabNId)
                {
                    case (int)Enum.PabN.ACCOMMODATION_SUMMARY:
                    case (int)Enum.PabN.TELEPHONE_SIM_CARD:
                    case (int)Enum.PabN.MOBILITY:
                    case (int)Enum.PabN.FINANCE:
                    case (int)Enum.PabN.TRANSPORT:
                    case (int)Enum.PabN.ELECTRICITY_WATER_GAS:
                    case (int)Enum.PabN.CLEANING_SERVICE:
                    case (int)Enum.PabN.HOBBIES:
                        break;
                    case (int)Enum.PabN.ACCOMMODATION:
                        // Pushed with the default animation, while the school and work visa pages
                        // below pass false and are pushed without animation.
                        await Navigation?.PushAsync(new AccommodationListPage());
                        break;
                    case (int)Enum.PabN.SCHOOL:
                        await Navigation?.PushAsync(new SchoolListPage(), false);
                        break;
                    case (int)Enum.PabN.WORK_VISA:
                        await Navigation?.PushAsync(new ImmigrationListPage(), false);
                        break;
                }
            }
        }


        /// <summary>
        /// A null argument does nothing: no fetch and no change to the selection. Assigning the
        /// field rather than SelectedNafCDC raises no property-changed event for it.
        /// </summary>
        public void LoadDataForPage(NafCDC nafCDC)
        {
            if (nafCDC != null)
            {
                selectedCDC = nafCDC;
                // GetData receives the dialogs, a loading message and GetListNafBloc as the
                // request delegate, and is started on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetListNafBloc);
                });
            }
        }

        /// <summary>
        /// Always returns 0, whether the data loaded, was empty or failed, so the return value
        /// carries no status. A null response goes to the shared null handler. A non-empty error
        /// message from ReferenceErrorCode is shown in an AlertPopup. An empty result list adds
        /// nothing.
        /// </summary>
        async Task<double> GetListNafBloc()
        {
            var res = await _apiService.GetListNafBloc(selectedCDC.Idcdc);

            if (res == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
            }
            else
            {
                string errMsg = AppPostAndGetApiRequestUtils.GetErrorMsg(res.ReferenceErrorCode);
                // An empty string from GetErrorMsg means the error code is not mapped to an error,
                // and only then are the blocks processed.
                if (errMsg == "")
                {
                    if (res.Result.Count > 0)
                    {
                        // One try wraps the whole loop, so an exception on any block stops the
                        // loop; blocks already appended stay and later blocks are not added.
                        try
                        {
                            foreach (var item in res.Result)
                            {
                                // A block title adds 70 to the block height. For example, a titled
                                // block with one "liste" and one "text" question grows by 70 + 75
                                // + 75 = 220 over its starting HeightOfBlockParent.
                                if (!string.IsNullOrEmpty(item.TBLO_CH_TITRE))
                                {
                                    item.isTitleVisible = true;
                                    item.HeightOfBlockParent = item.HeightOfBlockParent + 70;
                                }
                                else
                                {
                                    item.isTitleVisible = false;
                                    item.HeightOfBlockParent = item.HeightOfBlockParent + 0;
                                }

                                // Each question starts as shown with its title label hidden. The
                                // branches below then set the type flags that both the view and
                                // UpdateNaf read.
                                if (item.LISTEQUESTION?.Count > 0)
                                {
                                    item.isBlockVisible = true;
                                    foreach (var ques in item.LISTEQUESTION)
                                    {
                                        ques.isQuestionDisplayed = true;
                                        ques.isTitreDisplayed = false;
                                        if (!string.IsNullOrEmpty(ques.QUE_CH_TITRE))
                                        {
                                            // Mandatory questions get " *" after the title, e.g. a
                                            // mandatory title "Name" becomes "Name *".
                                            if (ques.QUE_CH_OBLIGATOIRE)
                                                ques.TitleText = ques.QUE_CH_TITRE + " *";
                                            else
                                                ques.TitleText = ques.QUE_CH_TITRE;
                                        }

                                        // A question with no title gets no input type. If it also
                                        // has no answer list, the question is hidden and the block
                                        // is marked invisible. A later typed question in the same
                                        // block sets isBlockVisible back to true, so the order of
                                        // questions decides the final value.
                                        if (string.IsNullOrEmpty(ques.QUE_CH_TITRE))
                                        {
                                            ques.isDropdown = false;
                                            ques.isTextQues = false;
                                            ques.isDate = false;
                                            ques.isNumeric = false;
                                            ques.isCheckbox = false;
                                            if (ques.LISTEREPONSE == null)
                                            {
                                                ques.isQuestionDisplayed = false;
                                                item.isBlockVisible = false;
                                            }
                                        }

                                        // A titled question with no response type is shown as a
                                        // title label only and adds 75 to the block height.
                                        if (!string.IsNullOrEmpty(ques.QUE_CH_TITRE) && string.IsNullOrEmpty(ques.QUE_CH_TYPE_REPONSE))
                                        {
                                            item.HeightOfBlockParent = item.HeightOfBlockParent + 75;
                                            ques.isTitreDisplayed = true;
                                        }

                                        // Questions with no response type stop here, so the type
                                        // checks below never call ToLower on null or empty.
                                        if (string.IsNullOrEmpty(ques.QUE_CH_TYPE_REPONSE))
                                            continue;

                                        // Types are compared in lower case, so "Liste", "LISTE"
                                        // and "liste" all match. A type matching none of the
                                        // branches keeps the earlier flags and adds no height.
                                        if (ques.QUE_CH_TYPE_REPONSE.ToLower() == "liste")
                                        {
                                            ques.isDropdown = true;
                                            ques.isTextQues = false;
                                            ques.isDate = false;
                                            ques.isNumeric = false;
                                            ques.isCheckbox = false;

                                            // The stored answer for a list is an option id. Empty
                                            // or "0" leaves nothing selected; otherwise the option
                                            // whose XXX_N_ID text equals it is preselected, e.g.
                                            // "12" selects the option with XXX_N_ID 12.
                                            if (!string.IsNullOrEmpty(ques.MIQD_CH_VALEUR) && ques.MIQD_CH_VALEUR != "0")
                                            {
                                                if (ques?.LISTEREPONSE?.Count > 0)
                                                {
                                                    var current_list = ques.LISTEREPONSE.Where(x => x.XXX_N_ID.ToString() == ques.MIQD_CH_VALEUR).FirstOrDefault();
                                                    if (current_list != null)
                                                        ques.DropDownSelectedValue = current_list;
                                                    else
                                                    {
                                                        // No option matches the stored id: the question id,
                                                        // field and stored value are tracked, and a new
                                                        // empty LISTEREPONSE becomes the selection instead
                                                        // of leaving the previous value.
                                                        AppCenterUtils.TrackTriggerEvent(this, null,
                                                            new Dictionary<string, string>
                                                            {
                                                                { "ques?.QUE_N_ID", ques?.QUE_N_ID.ToString() },
                                                                { "ques?.QUE_CH_CHAMP", ques?.QUE_CH_CHAMP.ToString() },
                                                                { "ques?.MIQD_CH_VALEUR", ques?.MIQD_CH_VALEUR.ToString()
                                                                }
                                                            }
                                                        );
                                                        ques.DropDownSelectedValue = new LISTEREPONSE();
                                                    }
                                                }
                                            }

                                            item.HeightOfBlockParent = item.HeightOfBlockParent + 75;
                                            item.isBlockVisible = true;

                                        }
                                        else if (ques.QUE_CH_TYPE_REPONSE.ToLower() == "text" || ques.QUE_CH_TYPE_REPONSE.ToLower() == "url")
                                        {
                                            ques.isDropdown = false;
                                            ques.isTextQues = true;
                                            ques.isDate = false;
                                            ques.isNumeric = false;
                                            ques.isCheckbox = false;
                                            // Text and URL questions share one text input; the
                                            // stored value becomes the editable answer that
                                            // UpdateNaf later sends back.
                                            ques.answer = ques.MIQD_CH_VALEUR;

                                            item.HeightOfBlockParent = item.HeightOfBlockParent + 75;
                                            item.isBlockVisible = true;
                                        }
                                        else if (ques.QUE_CH_TYPE_REPONSE.ToLower() == "numerique")
                                        {
                                            ques.isDropdown = false;
                                            ques.isTextQues = false;
                                            ques.isDate = false;
                                            ques.isNumeric = true;
                                            ques.isCheckbox = false;
                                            ques.answer = ques.MIQD_CH_VALEUR;

                                            item.HeightOfBlockParent = item.HeightOfBlockParent + 75;
                                            item.isBlockVisible = true;
                                        }
                                        else if (ques.QUE_CH_TYPE_REPONSE.ToLower() == "date")
                                        {
                                            ques.isDropdown = false;
                                            ques.isTextQues = false;
                                            ques.isDate = true;
                                            ques.isNumeric = false;
                                            ques.isCheckbox = false;

                                            item.HeightOfBlockParent = item.HeightOfBlockParent + 75;
                                            item.isBlockVisible = true;

                                            if (!string.IsNullOrEmpty(ques.MIQD_CH_VALEUR))
                                            {
                                                // Tries day/month/year with the invariant culture
                                                // first, then falls back to DateTime.Parse with the
                                                // current culture. If the fallback throws, the catch
                                                // below ends the loop for the remaining blocks.
                                                ques.SelectedDate = DateTime.TryParseExact(ques.MIQD_CH_VALEUR, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var storedDate) ? storedDate : DateTime.Parse(ques.MIQD_CH_VALEUR);
                                            }
                                            else
                                            {
                                                // With no stored date the picker starts at the
                                                // current local time. UpdateNaf always formats
                                                // SelectedDate, so a date question is always sent
                                                // with a value.
                                                ques.SelectedDate = DateTime.Now; 
                                            }
                                        }
                                        else if (ques.QUE_CH_TYPE_REPONSE.ToLower() == "checkbox")
                                        {
                                            ques.isDropdown = false;
                                            ques.isTextQues = false;
                                            ques.isDate = false;
                                            ques.isNumeric = false;
                                            ques.isCheckbox = true;
                                            if (!string.IsNullOrEmpty(ques.MIQD_CH_VALEUR))
                                            {
                                                // Compared without case, so "True" and "TRUE" check
                                                // the box and any other non-empty text clears it. An
                                                // empty value leaves isSelected as it was.
                                                if (ques.MIQD_CH_VALEUR.ToLower() == "true")
                                                    ques.isSelected = true;
                                                else
                                                    ques.isSelected = false;
                                            }

                                            item.HeightOfBlockParent = item.HeightOfBlockParent + 75;
                                            item.isBlockVisible = true;

                                        }
                                    }
                                }
                                else
                                    item.isBlockVisible = false;

                                // Tracks each block's id and title as it is added, whether or not
                                // it is visible.
                                AppCenterUtils.TrackTriggerEvent(this, null,
                                    new Dictionary<string, string>
                                    {
                                        { "itm?.BLO_N_ID", item?.BLO_N_ID.ToString() },
                                        { "itm?.TBLO_CH_TITRE", item?.TBLO_CH_TITRE }
                                    }
                                );

                                AllNafBlocs.Add(item);
                            }
                        }
                        catch (Exception ex)
                        {
                            await Utils.Utils.HandleError(ex);
                        }
                    }
                }
                else
                {
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(errMsg, "CLOSE", null), false);
                }
            }
            return 0;
        }


        /// <summary>
        /// Returns 0 only after a non-null API response and 1 in every other case. It stops at the
        /// first mandatory question with no answer and shows an alert naming that question.
        /// </summary>
        private async Task<double> UpdateNaf()
        {
            var listAns = new List<ListValues>();
            // Overwritten for every block, including blocks with no questions, so the response
            // carries the last block's MIQ_N_ID; with blocks holding 4 then 9, 9 is sent.
            long miqNId = 0;

            try
            {
                foreach (var item in AllNafBlocs)
                {
                    miqNId = item.MIQ_N_ID;
                    if (item.LISTEQUESTION == null)
                        continue;
                    foreach (var ques in item.LISTEQUESTION)
                    {
                        // bool.ToString yields "True" or "False", so a checkbox answer is never
                        // empty and never fails the mandatory check.
                        if (ques.isCheckbox)
                        {
                            ques.answer = ques.isSelected.ToString();
                        }

                        if (ques.isDropdown)
                        {
                            // The answer becomes the option's id only when an option with a
                            // non-empty XXX_CH_VALEUR is chosen; otherwise answer keeps whatever
                            // it held before.
                            if (ques.DropDownSelectedValue != null && !string.IsNullOrEmpty(ques.DropDownSelectedValue.XXX_CH_VALEUR) == true)
                            {
                                ques.answer = ques.DropDownSelectedValue.XXX_N_ID.ToString();
                            }
                        }

                        if (ques.isDate)
                        {
                            // Written back in the same dd/MM/yyyy form that GetListNafBloc tries
                            // first when reading a stored date.
                            ques.answer = ques.SelectedDate.ToString("dd/MM/yyyy");
                        }

                        // Only text, numeric and dropdown questions can fail this check. A
                        // mandatory dropdown with no options, and mandatory questions with no
                        // type, are sent with an empty value.
                        if (string.IsNullOrEmpty(ques.answer) && ques.QUE_CH_OBLIGATOIRE)
                        {
                            if (ques.isTextQues || ques.isNumeric)
                            {
                                AppCenterUtils.TrackEvent("NAFViewModel.UpdateNaf", new Dictionary<string, string>
                                        {
                                            { "PopupNavigationUtils.PushPopupPage(new SelectFilePopup(this), false)", "before" }
                                        }
                                    );
                                await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.PLEASE_INSERT_VALUE + " " + ques.QUE_CH_TITRE, "CLOSE", null), false);
                                AppCenterUtils.TrackEvent("NAFViewModel.UpdateNaf", new Dictionary<string, string>
                                        {
                                            { "PopupNavigation?.PopupStack?.Count", PopupNavigation.PopupStack?.Count.ToString() }
                                        }
                                    );
                                // Returning 1 here sends nothing to the API, so a single missing
                                // answer blocks the whole save.
                                return 1;
                            }
                            else if (ques.isDropdown)
                            {
                                if (ques.LISTEREPONSE?.Count > 0)
                                {
                                    AppCenterUtils.TrackEvent("NAFViewModel.UpdateNaf", new Dictionary<string, string>
                                            {
                                                { "PushAsync(new AlertPopup(AppResource.PLEASE_SELECT_VALUE ans.QUE_CH_TITRE, Constants.BUTTON_TYPE_CLOSE, null), false)", "before" }
                                            }
                                        );
                                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.PLEASE_SELECT_VALUE + " " + ques.QUE_CH_TITRE, "CLOSE", null), false);
                                    AppCenterUtils.TrackEvent("NAFViewModel.UpdateNaf", new Dictionary<string, string>
                                            {
                                                { "PopupNavigation?.PopupStack?.Count", PopupNavigation.PopupStack?.Count.ToString() }
                                            }
                                        );
                                    return 1;
                                }
                            }
                        }

                        // Null or empty answers are sent as an empty string, so every question in
                        // every block with a question list gets one ListValues entry.
                        var answer = string.Empty;
                        if (!string.IsNullOrEmpty(ques.answer))
                            answer = ques.answer;

                        var ele = new ListValues
                        {
                            MIQD_N_ID = ques.MIQD_N_ID,
                            MIQD_CH_VALEUR = answer
                        };

                        listAns.Add(ele);
                    }
                }

                // All answers go in a single request, dated with the current local time and with
                // an empty comment.
                var nafResponse = new NafResponse()
                {
                    MIQ_N_ID = miqNId,
                    Base = Settings.Base,
                    MIQ_DT_REPONSE = DateTime.Now,
                    MIQ_CH_COMMENTAIRES = string.Empty,
                    LISTVALUES = listAns
                };

                // apiResponse is created here and is never null, so the check below depends only
                // on the awaited result.
                var apiResponse = new ApiResponseBaseResult<Object>();
                apiResponse.res = await _apiService.UpdateNaf(nafResponse);

                if (apiResponse?.res != null)
                {
                    return 0;
                }
                else
                {
                    await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                }
            }
            catch (ApiException ex)
            {
                // The loading dialog is hidden before the alert, so it does not stay on screen
                // behind the error message.
                Dialogs?.HideLoading();
                // The alert text joins the exception's Name and Content with a colon and two
                // spaces.
                var msg = ex.Name + ":  " + ex.Content;

                await PopupNavigationUtils.PushPopupPage(new AlertPopup(msg, "CLOSE", null), false);
                return 1;

            }
            catch (Exception ex)
            {
                Dialogs?.HideLoading();
                await Utils.Utils.HandleError(ex);
                return 1;
            }

            // Reached only when the API returned null and the shared null handler has run.
            return 1;
        }

        /// <summary>
        /// Asks the user to confirm leaving the page; isOnTabReselected is passed to the popup
        /// through ConfirmationPopupOptions. Any exception while pushing is handled by the shared
        /// error handler instead of reaching the caller.
        /// </summary>
        public async Task LeavePg(bool isOnTabReselected)
        {
            var options = new ConfirmationPopupOptions
            {
                IsOnTabReselected = isOnTabReselected
            };

            try
            {
                AppCenterUtils.TrackEvent("NAFViewModel.LeavePg", new Dictionary<string, string>
                        {
                            { "PushAsync(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, options), false))", "before" }
                        }
                    );
                await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, options), false);
                AppCenterUtils.TrackEvent("NAFViewModel.LeavePg", new Dictionary<string, string>
                        {
                            { "PopupNavigation?.PopupStack?.Count", PopupNavigation.PopupStack?.Count.ToString() }
                        }
                    );
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
        }

        #endregion
    }
}
