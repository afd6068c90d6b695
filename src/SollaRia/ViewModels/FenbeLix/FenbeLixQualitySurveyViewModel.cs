/*
 * Shows and submits one quality survey, chosen by the Type of the QQModel given to the
 * constructor. GetData loads all surveys, keeps the first one with that type and, if it already
 * has a rating, locks rating and comment and hides the submit button. A rating of 3 or lower makes
 * the comment visible and required. Submitting validates, then posts file number, type, rating and
 * comment. On a success status it shows a confirmation, removes the survey page from the
 * navigation stack and reloads, which puts the survey into its read-only state.
 */
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.FenbeLix;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views.FenbeLix;
using SollaRia.Views.Popups;
using Rg.Plugins.Popup.Contracts;
using Syncfusion.SfRating.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels.FenbeLix
{
    public class FenbeLixQualitySurveyViewModel : BaseViewModel

    {
        private IApiService _apiService;
        bool _canTapSubmitCommand = true;
        /// <summary>
        /// Survey type taken from the constructor's model. It picks the matching survey from the
        /// fetched list and is sent with the submission.
        /// </summary>
        public string qualitySurveyType;
        QQModel _qualitySurvey = new QQModel();
        ObservableCollection<QQModel> _allSurvey = new ObservableCollection<QQModel>();
        private bool _isCommentEnabled = true;
        private bool _isRatingEnabled = true;
        private bool _isCommentInvalid = false;

        public ICommand OnTapSubmitCommand { get; }

        /// <summary>
        /// Updates the submit flag and raises ChangeCanExecute so the submit button's enabled state
        /// follows it.
        /// </summary>
        private void CanInitiateOnTapSubmit(bool value)
        {
            _canTapSubmitCommand = value;
            ((Command)OnTapSubmitCommand).ChangeCanExecute();
        }

        public QQModel QualitySurvey
        {
            get { return _qualitySurvey; }
            set { SetProperty(ref _qualitySurvey, value); }
        }

        public ObservableCollection<QQModel> AllQualitySurvey
        {
            get { return _allSurvey; }
            set { SetProperty(ref _allSurvey, value); }
        }    

        public bool IsCommentEnabled
        {
            get { return _isCommentEnabled; }
            set { SetProperty(ref _isCommentEnabled, value); }
        }

        public bool IsRatingEnabled
        {
            get { return _isRatingEnabled; }
            set { SetProperty(ref _isRatingEnabled, value); }
        }

        public bool IsCommentInvalid
        {
            get { return _isCommentInvalid; }
            set { SetProperty(ref _isCommentInvalid, value); }
        }

        public FenbeLixQualitySurveyViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService, QQModel data)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            // Only the type is kept from data. The survey actually shown is the one GetData
            // fetches.
            qualitySurveyType = data.Type;            

            OnTapSubmitCommand = new Command(
            async () => { await OnTapSubmitQualitySurvey(); },
            (() => { return _canTapSubmitCommand; }));

            GetData();
        }

        public async void GetData()
        {
            AppCenterUtils.TrackTriggerEvent(this);
            await AppPostAndGetApiRequestUtils.GetDataList(
               PopupNavigation,
               true,
               Dialogs,
               AppResource.LOADING_MSG,
               GetRequestGetAllQQGetDetails,
               OnRequestGetAllQQGetDetailsSuccess,
               false
               );
        }

        public async Task<List<QQModel>> GetRequestGetAllQQGetDetails()
        {
            return await _apiService.FenbeLixQQGetDetails(null);
        }

        public async Task<double> OnRequestGetAllQQGetDetailsSuccess(List<QQModel> data)
        {
            QualitySurvey = new QQModel();
            if (data.Count != 0)
            {
                // The Select also clears both submit flags on the chosen item itself, and
                // SetReadOnly below sets showSubmitButton again from the rating. No match yields
                // null, which is replaced by a new model.
                QualitySurvey= data.Where(c => c.Type == qualitySurveyType).Select(s =>
                {
                    s.showSubmitButton = false;
                    s.showCommentSubmitButton = false;
                    return s;
                }).FirstOrDefault();

                if (QualitySurvey == null)
                {
                    QualitySurvey = new QQModel();
                }
            }

            // Convert.ToInt32 turns a null rating into 0, so a survey with no rating starts with
            // the comment visible.
            SetCommentVisible(QualitySurvey.Rating);
            await SetReadOnly(QualitySurvey.Rating);

            return 1;
        }

        public void SelectedRating(QQModel qQModel)
        {

        }

        /// <summary>
        /// The submit command stays disabled through validation, the post and its success handler,
        /// so a second tap cannot start another submission meanwhile.
        /// </summary>
        public async Task OnTapSubmitQualitySurvey()
        {
            CanInitiateOnTapSubmit(false);
            if (await validateReqFields())
            {
                AppCenterUtils.TrackTriggerEvent(this);
                await AppPostAndGetApiRequestUtils.PostDataObjArcania(
               PopupNavigation,
               true,
               Dialogs,
               AppResource.LOADING_MSG,
               PostRequestFenbeLixQQAdd,
               OnRequestFenbeLixQQAddSuccess
               );
            }
            
            CanInitiateOnTapSubmit(true);
        }

        public async Task<ApiResponseBaseArcania<string>> PostRequestFenbeLixQQAdd()
        {
            // Arguments are passed in the order file number, survey type, rating, comment.
            RequestParams<string, string, string, string> vparam = new RequestParams<string, string, string, string>(QualitySurvey.FileNumber, qualitySurveyType, QualitySurvey.Rating, QualitySurvey.Comment);            

            return await _apiService.FenbeLixQQAdd(vparam);
        }

        public async Task<double> OnRequestFenbeLixQQAddSuccess(ApiResponseBaseArcania<string> data)
        {
            AppCenterUtils.TrackTriggerEvent(this);
            // Only the status text success leads to the confirmation, page removal and reload. For
            // any other status this method just returns 0.
            if (data.Status == "success")
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.FENBELIX_QS_SUCCESS_MSG, "CLOSE"), false);
                // Takes the first page on the stack whose exact type is FenbeLixQualitySurveyPage.
                // If Navigation is null the whole chain yields null and no page is removed.
                var currentQuestionSurveyPage = Navigation?.NavigationStack
                    .Where(pg => typeof(FenbeLixQualitySurveyPage).Equals(pg?.GetType()))
                    .FirstOrDefault();
                if (currentQuestionSurveyPage != null)
                {
                    AppCenterUtils.TrackTriggerEvent(this);
                    Navigation?.RemovePage(currentQuestionSurveyPage);
                }
                // Reloading picks up the stored rating, so SetReadOnly locks the fields and hides
                // the submit button.
                GetData();
            }

            return 0;
        }

        /// <summary>
        /// Uses the double overload of SetCommentVisible with the control's live value. It then
        /// raises the change for QualitySurvey so views bound through it re-read showComment.
        /// </summary>
        public async Task OnRatingValueChanged(object sender, ValueEventArgs e)
        {
            SetCommentVisible(e.Value);
            OnPropertyChanged(nameof(QualitySurvey));
        }

        /// <summary>
        /// A rating is required, and a rating of 3 or lower also needs a non-empty comment.
        /// Example: rating 2 with no comment sets IsCommentInvalid and returns false, while rating
        /// 4 passes without a comment.
        /// </summary>
        private async Task<bool> validateReqFields()
        {
            if (string.IsNullOrEmpty(QualitySurvey.Rating))
            {
                // The popup task is discarded, so validation returns false without waiting for the
                // alert to close.
                _ = PopupNavigationUtils.PushPopupPage(new AlertPopup(AppResource.FENBELIX_QS_RATING_REQUIRED, "CLOSE", this), false);
                return false;
            }

            if(Convert.ToInt32(QualitySurvey.Rating) <= 3)
            {
                IsCommentInvalid = !ValidateComment();
                return !IsCommentInvalid;
            }

            return true;
        }

        /// <summary>
        /// Re-checks the comment when it loses focus, so the invalid state shows before submitting.
        /// With no rating, Convert.ToInt32 gives 0, so the check still runs.
        /// </summary>
        public void OnCommentUnfocused(object sender, FocusEventArgs e)
        {
            if (Convert.ToInt32(QualitySurvey.Rating) <= 3)
            {
                IsCommentInvalid = !ValidateComment();
            }
        }

        private bool ValidateComment()
        {
            return !string.IsNullOrEmpty(QualitySurvey.Comment);
        }

        /// <summary>
        /// Both overloads use the same boundary: a rating of 3 shows the comment and 4 hides it.
        /// </summary>
        private void SetCommentVisible(double ratingValue)
        {
            if (ratingValue <= 3)
            {
                QualitySurvey.showComment = true;
            } else
            {
                QualitySurvey.showComment = false;
            }
        }

        private void SetCommentVisible(string ratingValue)
        {
            if (Convert.ToInt32(ratingValue) <= 3)
            {
                QualitySurvey.showComment = true;
            }
            else
            {
                QualitySurvey.showComment = false;
            }
        }

        /// <summary>
        /// Any non-empty rating counts as already submitted. The change for QualitySurvey is raised
        /// by hand so views re-read the flags set on the same object. It returns 0 in both cases.
        /// </summary>
        private async Task<double> SetReadOnly(string ratingValue)
        {
            if (!string.IsNullOrEmpty(ratingValue))
            {
                QualitySurvey.showSubmitButton = false;
                IsCommentEnabled = false;
                IsRatingEnabled = false;
            } else
            {
                QualitySurvey.showSubmitButton = true;
                IsCommentEnabled = true;
                IsRatingEnabled = true;
            }
            OnPropertyChanged(nameof(QualitySurvey));
            return 0;
        }
    }
}
