/*
 * Loads a quality questionnaire for the CDC id in SelectedIdCdc and turns every block and question
 * into display flags and selected-item flags that the view binds to. It also sends the answers
 * back on save. The page sets SelectedIdCdc and then calls LoadDataForPage, which runs
 * GetListQualityBlocsAsync behind a loading dialog and appends blocks to ListQualityBlocs;
 * UpdateQQ later reads that same collection. CanEdit is shared state: a closed questionnaire
 * clears it on load, a successful save clears it, and LeavePg uses it to choose between a leave
 * confirmation and a plain pop. Saving is guarded by a yes/no dialog and by its own can-execute
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan.Common;
using SollaRia.Models.Local;
using SollaRia.Services;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;
using SollaRia.Utils;
using SollaRia.Views;
using SollaRia.Views.Popups;
using SollaRia.Helpers;

namespace SollaRia.ViewModels.QQ
{
    /// <summary>
    /// QQView's View Model
    /// </summary>
    public class QQViewModel : BaseViewModel
    {
        #region constructors

        private string _name = string.Empty;
        private IApiService _apiService;
        private ObservableCollection<QualityBloc> qualityblocs = new ObservableCollection<QualityBloc>();
        private QualityBloc selectedqq = new QualityBloc();

        /// <summary>
        /// Assigned from outside. It is only read when LeavePg builds the leave confirmation, which
        /// receives it as is, including null.
        /// </summary>
        public Page CurrentPage;

        private int mainheight;
        /// <summary>
        /// Sent with both the load request and the save request. It is 0 until the page assigns a
        /// value.
        /// </summary>
        private long selectedIdcdc;
        /// <summary>
        /// Starts true, so until a load or save says otherwise, LeavePg asks for confirmation
        /// before leaving.
        /// </summary>
        private bool canedit = true;
        private string comment = string.Empty;

        /// <summary>
        /// Wires the save command to a can-execute flag and fills Name from Settings. The
        /// questionnaire itself is not fetched here; LoadDataForPage does that.
        /// </summary>
        public QQViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            OnTapSaveCommand = new Command(async () => await OnTapSave(), () => _canTapSaveCommand);
            GetData();
        }

        #endregion

        #region properties

        public string Name
        {
            get => _name;
            set
            {
                SetProperty(ref _name, value);
            }
        }
        public ObservableCollection<QualityBloc> ListQualityBlocs
        {
            get => qualityblocs;
            set
            {
                SetProperty(ref qualityblocs, value);
            }
        }
        public QualityBloc SelectedQQ
        {
            get => selectedqq;
            set
            {
                SetProperty(ref selectedqq, value);
            }
        }
        public int MainHeight
        {
            get => mainheight;
            set
            {
                SetProperty(ref mainheight, value);
            }
        }
        public long SelectedIdCdc
        {
            get => selectedIdcdc;
            set
            {
                SetProperty(ref selectedIdcdc, value);
            }
        }
        public bool CanEdit
        {
            get => canedit;
            set
            {
                SetProperty(ref canedit, value);
            }
        }
        public string Comments
        {
            get => comment;
            set
            {
                SetProperty(ref comment, value);
            }
        }

        private bool _canTapSaveCommand = true;

        #endregion

        #region commands

        public ICommand OnTapSaveCommand { get; }

        #endregion

        #region privte methods

        /// <summary>
        /// Stores the flag read by the save command's can-execute delegate and raises
        /// ChangeCanExecute so bound buttons refresh; ?. skips the call while the command is null.
        /// </summary>
        private void CanInitiateOnTapSave(bool value)
        {
            _canTapSaveCommand = value;
            ((Command)OnTapSaveCommand)?.ChangeCanExecute();
        }

        private void GetData()
        {
            Name = Settings.FamChFirstName;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Starts the load without awaiting it, so this returns while the request may still be
        /// running, and results appear through the bound properties. GetListQualityBlocsAsync
        /// appends to ListQualityBlocs without clearing it, so a second call adds every block
        /// again.
        /// </summary>
        public void LoadDataForPage()
        {
            AppPostAndGetApiRequestUtils.GetData(Dialogs,
                AppResource.LOADING_MSG,
                GetListQualityBlocsAsync);
        }

        /// <summary>
        /// Branches on the response. A null response goes to HandleAPI_RESPONSE_BASE_NULL. A
        /// non-empty message from GetErrorMsg(ReferenceErrorCode) is shown in an AlertPopup. An
        /// empty message with a null Result changes nothing. Otherwise the closed flag and comments
        /// are copied and each block is decorated and appended. The only return value is 0.
        /// </summary>
        public async Task<double> GetListQualityBlocsAsync()
        {
            var data = await _apiService.GetListQualityBlocsAndStatus(SelectedIdCdc);

            if (data != null)
            {
                var error_msg = AppPostAndGetApiRequestUtils.GetErrorMsg(data.ReferenceErrorCode);
                if (error_msg == "")
                {

                    if (data.Result != null)
                    {

                        // CanEdit is set back to true before the check, so reloading an open
                        // questionnaire re-enables editing. Only IsClosed equal to true disables
                        // it.
                        CanEdit = true;
                        if (data.Result.IsClosed == true)
                        {
                            CanEdit = false;
                        }

                        Comments = data.Result.MIQ_CH_COMMENTAIRES;
                        // ?.Count > 0 is false for a null list, so a missing or empty qualityBlocs
                        // leaves the collection untouched.
                        if (data.Result.qualityBlocs?.Count > 0)
                        {
                            foreach (var bloc in data.Result.qualityBlocs)
                            {
                                // The block title is shown only when TBLO_CH_TITRE is non-empty;
                                // an empty or null title hides it.
                                if (!string.IsNullOrEmpty(bloc.TBLO_CH_TITRE))
                                {
                                    bloc.isTitleVisible = true;
                                }
                                else
                                {
                                    bloc.isTitleVisible = false;
                                }
                                // A block with a null or empty LISTEQUESTION is marked hidden
                                // below, but it is still appended.
                                if (bloc.LISTEQUESTION?.Count > 0)
                                {
                                    bloc.isBlockVisible = true;
                                    foreach (var ans in bloc.LISTEQUESTION)
                                    {
                                        // Each question starts out displayed with its title
                                        // hidden; the steps below switch these flags on or off by
                                        // title and response type.
                                        ans.isQuestionDisplayed = true;
                                        ans.isTitreDisplayed = false;
                                        if (!string.IsNullOrEmpty(ans.TQUE_CH_TITRE))
                                        {
                                            ans.isTitreDisplayed = true;

                                            // A mandatory question gets " *" after its title, so a
                                            // title "Quality" becomes "Quality *". The star is
                                            // only in TitleText; TQUE_CH_TITRE keeps the plain
                                            // title, which the save alert uses.
                                            if (ans.QUE_CH_OBLIGATOIRE)
                                            {
                                                ans.TitleText = ans.TQUE_CH_TITRE + " *";
                                            }
                                            else
                                            {
                                                ans.TitleText = ans.TQUE_CH_TITRE;
                                            }
                                        }
                                        // A question with no title is hidden whatever its type.
                                        // The type branches below repeat this for known types and
                                        // also clear isTextQues there.
                                        if (string.IsNullOrEmpty(ans.TQUE_CH_TITRE))
                                        {
                                            ans.isQuestionDisplayed = false;
                                            ans.isRadioQues = false;
                                            ans.isYesNoQues = false;
                                        }
                                        // A titled question with no response type keeps
                                        // isQuestionDisplayed true but has its title hidden again,
                                        // which undoes the title step above.
                                        if (!string.IsNullOrEmpty(ans.TQUE_CH_TITRE) && string.IsNullOrEmpty(ans.QUE_CH_TYPE_REPONSE))
                                        {
                                            bloc.HeightOfBlockParent = bloc.HeightOfBlockParent;
                                            ans.isTitreDisplayed = false;
                                        }
                                        // Response types are compared after ToLower, so "ON" and
                                        // "On" also match. A null type makes ?. yield null, which
                                        // matches none of the three branches and leaves the
                                        // selection flags as loaded. Type "on" is shown as a
                                        // yes/no question.
                                        if (ans.QUE_CH_TYPE_REPONSE?.ToLower() == "on")
                                        {
                                            if (string.IsNullOrEmpty(ans.TQUE_CH_TITRE))
                                            {
                                                ans.isYesNoQues = false;
                                                ans.isRadioQues = false;
                                                ans.isTextQues = false;
                                                ans.isQuestionDisplayed = false;
                                            }
                                            else
                                            {
                                                ans.isYesNoQues = true;
                                                ans.isRadioQues = false;
                                                ans.isTextQues = false;
                                                // MIQD_N_VALEUR holds the stored answer as a string.
                                                // "1" and "2" select the first or second item, and
                                                // "0" clears all four. Any other value, including
                                                // null, leaves the flags as the model already had
                                                // them.
                                                switch (ans.MIQD_N_VALEUR)
                                                {
                                                    case "0":
                                                        ans.IsItemOneSelected = false;
                                                        ans.IsItemTwoSelected = false;
                                                        ans.IsItemThreeSelected = false;
                                                        ans.IsItemFourSelected = false;
                                                        break;
                                                    case "1":
                                                        ans.IsItemOneSelected = true;
                                                        ans.IsItemTwoSelected = false;
                                                        ans.IsItemThreeSelected = false;
                                                        ans.IsItemFourSelected = false;
                                                        break;
                                                    case "2":
                                                        ans.IsItemOneSelected = false;
                                                        ans.IsItemTwoSelected = true;
                                                        ans.IsItemThreeSelected = false;
                                                        ans.IsItemFourSelected = false;
                                                        break;
                                                }
                                                // Each displayed yes/no or radio question adds 145
                                                // to its block's HeightOfBlockParent, and each
                                                // displayed text question adds 100. A block with two
                                                // radio questions and one text question therefore
                                                // grows by 145 + 145 + 100 = 390 over its starting
                                                // value. Untitled questions add nothing.
                                                bloc.HeightOfBlockParent = bloc.HeightOfBlockParent + 145;
                                                bloc.isBlockVisible = true;
                                            }

                                        }
                                        else if (ans.QUE_CH_TYPE_REPONSE?.ToLower() == "4")
                                        {
                                            if (string.IsNullOrEmpty(ans.TQUE_CH_TITRE))
                                            {
                                                ans.isRadioQues = false;
                                                ans.isYesNoQues = false;
                                                ans.isTextQues = false;
                                                ans.isQuestionDisplayed = false;
                                            }
                                            else
                                            {
                                                // Type "4" is shown as a radio question with four
                                                // items. "1", "2" and "3" select items one, two and
                                                // four. Item three is selected by "2.5" or by "2,5",
                                                // so either decimal separator in the stored value
                                                // lands on the same item. "0" clears all four.
                                                ans.isRadioQues = true;
                                                ans.isYesNoQues = false;
                                                ans.isTextQues = false;
                                                switch (ans.MIQD_N_VALEUR)
                                                {
                                                    case "0":
                                                        ans.IsItemOneSelected = false;
                                                        ans.IsItemTwoSelected = false;
                                                        ans.IsItemThreeSelected = false;
                                                        ans.IsItemFourSelected = false;
                                                        break;
                                                    case "1":
                                                        ans.IsItemOneSelected = true;
                                                        ans.IsItemTwoSelected = false;
                                                        ans.IsItemThreeSelected = false;
                                                        ans.IsItemFourSelected = false;
                                                        break;
                                                    case "2":
                                                        ans.IsItemOneSelected = false;
                                                        ans.IsItemTwoSelected = true;
                                                        ans.IsItemThreeSelected = false;
                                                        ans.IsItemFourSelected = false;
                                                        break;
                                                    case "2.5":
                                                        ans.IsItemOneSelected = false;
                                                        ans.IsItemTwoSelected = false;
                                                        ans.IsItemThreeSelected = true;
                                                        ans.IsItemFourSelected = false;
                                                        break;
                                                    case "2,5":
                                                        ans.IsItemOneSelected = false;
                                                        ans.IsItemTwoSelected = false;
                                                        ans.IsItemThreeSelected = true;
                                                        ans.IsItemFourSelected = false;
                                                        break;
                                                    case "3":
                                                        ans.IsItemOneSelected = false;
                                                        ans.IsItemTwoSelected = false;
                                                        ans.IsItemThreeSelected = false;
                                                        ans.IsItemFourSelected = true;
                                                        break;
                                                }
                                                bloc.HeightOfBlockParent = bloc.HeightOfBlockParent + 145;
                                                bloc.isBlockVisible = true;
                                            }
                                        }
                                        else if (ans.QUE_CH_TYPE_REPONSE?.ToLower() == "text")
                                        {
                                            if (string.IsNullOrEmpty(ans.TQUE_CH_TITRE))
                                            {
                                                ans.isRadioQues = false;
                                                ans.isYesNoQues = false;
                                                ans.isTextQues = false;
                                                ans.isQuestionDisplayed = false;
                                            }
                                            else

                                            {
                                                // Type "text" is shown as a free-text question. No
                                                // selected-item flags are touched, so MIQD_N_VALEUR
                                                // carries the typed answer unchanged into UpdateQQ.
                                                ans.isRadioQues = false;
                                                ans.isYesNoQues = false;
                                                ans.isTextQues = true;
                                                bloc.HeightOfBlockParent = bloc.HeightOfBlockParent + 100;
                                                bloc.isBlockVisible = true;

                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    bloc.isBlockVisible = false;
                                }
                                // Every block is appended whether visible or not, and UpdateQQ
                                // later walks all of them.
                                ListQualityBlocs.Add(bloc);

                            }
                        }
                    }
                }
                else
                {
                    // The load error is only shown; nothing is appended, and the method still
                    // returns 0.
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(error_msg,
                        "CLOSE",
                        null));
                }
            }
            else
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
            }
            return 0;
        }

        /// <summary>
        /// Builds one ListValuesQQ for each question across all blocks, then posts them with
        /// SelectedIdCdc, Settings.Base and Comments in a QualityResponse. It returns 1 when it
        /// stops on a missing mandatory answer or on a server error message. It returns 0
        /// otherwise, including after a null response or a Result whose res is not "OK".
        /// </summary>
        private async Task<double> UpdateQQ()
        {
            AppCenterUtils.TrackEvent("QQViewModel.UpdateQQ");

            List<ListValuesQQ> list = new List<ListValuesQQ>();

            foreach (QualityBloc item in ListQualityBlocs)
            {
                // Blocks whose question list is null contribute nothing and are skipped rather
                // than enumerated.
                if (item.LISTEQUESTION == null)
                {
                    continue;
                }
                foreach (var ans in item.LISTEQUESTION)
                {
                    // The four flags overwrite MIQD_N_VALEUR in order, so when several are set the
                    // last one wins: items two and four both true gives "3". With no flag set, the
                    // loaded value is kept, so a stored "0" is sent back as "0". A loaded "2,5"
                    // sets item three and is therefore sent back as "2.5".
                    if (ans.IsItemOneSelected == true)
                    {
                        ans.MIQD_N_VALEUR = "1";
                    }
                    if (ans.IsItemTwoSelected == true)
                    {
                        ans.MIQD_N_VALEUR = "2";
                    }
                    if (ans.IsItemThreeSelected == true)
                    {
                        ans.MIQD_N_VALEUR = "2.5";
                    }
                    if (ans.IsItemFourSelected == true)
                    {
                        ans.MIQD_N_VALEUR = "3";
                    }
                    // Validation stops at the first mandatory question whose value is null or
                    // empty, shows its title in an alert and returns 1 before any request is sent.
                    // A value of "0" counts as answered. Values already written into MIQD_N_VALEUR
                    // for earlier questions stay on the models.
                    if (string.IsNullOrEmpty(ans.MIQD_N_VALEUR) && ans.QUE_CH_OBLIGATOIRE == true)
                    {
                        AppCenterUtils.TrackEvent("QQViewModel.UpdateQQ", new Dictionary<string, string>
                        {
                            {"PushAsync(new AlertPopup(AppResource.PLEASE_INSERT_VALUE ans.TQUE_CH_TITRE, Constants.BUTTON_TYPE_CLOSE, null), false)", $"before"},
                        });
                        await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.PLEASE_INSERT_VALUE + " " + ans.TQUE_CH_TITRE,
                        "CLOSE", null));
                        AppCenterUtils.TrackEvent("QQViewModel.UpdateQQ", new Dictionary<string, string>
                        {
                            {"PopupNavigation?.PopupStack?.Count", PopupNavigation.PopupStack?.Count.ToString()},
                        });
                        return 1;
                    }
                    // Every question is sent, including untitled, hidden and unanswered optional
                    // ones, whose value may be null or empty.
                    ListValuesQQ item1 = new ListValuesQQ()
                    {
                        MIQD_N_ID = ans.MIQD_N_ID,
                        MIQD_N_VALEUR = ans.MIQD_N_VALEUR,
                    };
                    list.Add(item1);
                }
            }
            QualityResponse _qualityResponse = new QualityResponse()
            {
                CDC_N_ID = SelectedIdCdc,
                Base = Settings.Base,
                MIQ_CH_COMMENTAIRES = Comments,
                LISTVALUES = list
            };

            // The same null, error-message and Result checks as the load path are applied to the
            // save response below.
            var data = await _apiService.UpdateQQ(_qualityResponse);
            if (data != null)
            {

                var error_msg = AppPostAndGetApiRequestUtils.GetErrorMsg(data.ReferenceErrorCode);
                if (error_msg == "")
                {
                    // Expects a Result whenever there is no error message. Only res equal to "OK",
                    // matched exactly and case-sensitively, shows the saved alert and locks
                    // editing; any other res falls through to return 0 with nothing shown.
                    if ("OK".Equals(data.Result.res))
                    {
                        AppCenterUtils.TrackEvent("QQViewModel.UpdateQQ", new Dictionary<string, string>
                        {
                            {"PushAsync(new AlertPopup(AppResource.QQSAVED, Constants.BUTTON_TYPE_CLOSE, this), false)", $"before"},
                        });
                        await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.QQSAVED,
                        "CLOSE", this));
                        AppCenterUtils.TrackEvent("QQViewModel.UpdateQQ", new Dictionary<string, string>
                        {
                            {"PopupNavigation?.PopupStack?.Count", PopupNavigation.PopupStack?.Count.ToString()},
                        });
                        // After a successful save the form becomes read-only, and LeavePg then
                        // pops directly instead of asking the user to confirm leaving.
                        CanEdit = false;
                        OnPropertyChanged("CanEdit");
                    }
                }
                else
                {
                    // A server error message stops the save with return 1 and leaves CanEdit
                    // unchanged, so the user can correct the answers and save again.
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(error_msg,
                        "CLOSE",
                        this));
                    return 1;
                }
            }
            else
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
            }
            return 0;
        }


        /// <summary>
        /// While CanEdit is true, leaving shows a ConfirmationPopup that receives CurrentPage and
        /// the options carrying isOnTabReselected. Once editing is off, the page is popped directly
        /// with that flag. Any exception is passed to Utils.HandleError and not rethrown to the
        /// caller.
        /// </summary>
        public async Task LeavePg(bool isOnTabReselected)
        {
            try
            {
                ConfirmationPopupOptions options = new ConfirmationPopupOptions()
                {
                    IsOnTabReselected = isOnTabReselected
                };
                if (CanEdit == true)
                {
                    AppCenterUtils.TrackEvent("QQViewModel.LeavePg", new Dictionary<string, string>
                    {
                        {"PushAsync(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, options), false))", $"before"},
                    });
                    await PopupNavigationUtils.PushPopupPage(
                        new ConfirmationPopup(
                            CurrentPage,
                            AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty,
                            "confirmation",
                            null, 2, options));
                    AppCenterUtils.TrackEvent("QQViewModel.LeavePg", new Dictionary<string, string>
                    {
                        {"PopupNavigation?.PopupStack?.Count", PopupNavigation.PopupStack?.Count.ToString()},
                    });
                }
                else
                {
                    await NavigationUtils.Pop(Navigation, isOnTabReselected);
                }
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
        }

        #endregion

        #region events

        private async Task OnTapSave()
        {
            // The save button is disabled first, so a second tap while the dialog or the request
            // is open is ignored until the end of this method.
            CanInitiateOnTapSave(false);
            AppCenterUtils.TrackEvent("QQViewModel.OnTapSave");

            var answer = await Dialogs?.ConfirmAsync(
                AppResource.QQ_SUBMIT_CONFIRMATION,
                AppResource.CONFIRMATION,
                AppResource.YES,
                AppResource.NO);
            AppCenterUtils.TrackEvent("QQViewModel.OnTapSave", new Dictionary<string, string>
            {
                {"answer", $"{answer}"},
            });

            // Nothing is sent unless the user answers yes; the answer is logged either way.
            if (answer)
            {
                // Awaited, so the button stays disabled until UpdateQQ, including any validation
                // or result alert it awaits, has finished.
                await AppPostAndGetApiRequestUtils.GetData(
                    Dialogs,
                    AppResource.LOADING_MSG,
                    UpdateQQ);
            }

            CanInitiateOnTapSave(true);
        }

        #endregion
    }
}
