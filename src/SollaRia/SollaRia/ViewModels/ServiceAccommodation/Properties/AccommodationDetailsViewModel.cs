/*
 * Drives an accommodation detail screen built around the accommodation passed to the constructor,
 * whose first-media fields it rewrites after loading that accommodation's media list. GetData
 * hands GetDataAsync to the shared request helper. That call fetches media for MVL_N_ID, replaces
 * AllMedias on the main thread, grows MediaHeight and chooses the first image or video to show.
 * Each tap command turns itself off while its awaited action runs (map, full-details page,
 * questionnaire, browser) and back on afterwards, so repeat taps during that await are ignored.
 * The view must set TopNavBarAccommodationDetails and CurrentPage before calling UpdateUI.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SollaRia.Enum;
using SollaRia.Helpers;
using SollaRia.Models;
using SollaRia.Models.Zenvivan;
using SollaRia.Models.Zenvivan.ServiceAccommodation.Properties;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.ViewModels.ServiceAccommodation.Properties;
using SollaRia.Views;
using SollaRia.Views.NavBars;
using SollaRia.Views.Popups;
using SollaRia.Views.ServiceAccommodation.Properties;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace SollaRia.ViewModels.ServiceAccommodation.Properties
{
    public class AccommodationDetailsViewModel : BaseViewModel
    {
        #region -- Private Properties --
        /// <summary>
        /// Set once by the constructor. GetListMediaAsync and GetListAgreementsAsync use it for
        /// their requests.
        /// </summary>
        IApiService _apiService;
        #endregion

        #region -- Public Properties --
        /// <summary>
        /// The constructor replaces this default with the preselected accommodation.
        /// GetListMediaAsync then edits that same instance in place.
        /// </summary>
        private Accommodation _accommodation = new Accommodation();
        public Accommodation Accommodation
        {
            get { return _accommodation; }
            set
            {
                SetProperty(ref _accommodation, value);
            }
        }

        /// <summary>
        /// Not used by the screen itself; it is passed unchanged to AccommodationFullDetailsPage by
        /// OnTapMoreInfo.
        /// </summary>
        private int _accommodationListCount;
        public int AccommodationListCount
        {
            get { return _accommodationListCount; }
            set { SetProperty(ref _accommodationListCount, value); }
        }
        /// <summary>
        /// Plain public fields with no change notification. The owning view assigns them, and
        /// UpdateUI reads them.
        /// </summary>
        public TopNavBar TopNavBarAccommodationDetails;
        public Page CurrentPage;

        private ObservableCollection<Agreement> _allAgreements = new ObservableCollection<Agreement>();
        public ObservableCollection<Agreement> AllAgreements
        {
            get { return _allAgreements; }
            set
            {
                SetProperty(ref _allAgreements, value);
            }
        }
        private ObservableCollection<Media> _allMedias = new ObservableCollection<Media>();
        public ObservableCollection<Media> AllMedias
        {
            get { return _allMedias; }
            set
            {
                SetProperty(ref _allMedias, value);
            }
        }

        /// <summary>
        /// Starts at 5 and gains 315 for each media item GetListMediaAsync loads. For example, a
        /// first load of three items gives 5 + 3 × 315 = 950.
        /// </summary>
        private int mediaheight = 5;
        public int MediaHeight
        {
            get { return mediaheight; }
            set
            {
                SetProperty(ref mediaheight, value);
            }
        }

        private bool _isMediaTabVisible;
        public bool IsMediaTabVisible
        {
            get { return _isMediaTabVisible; }
            set
            {
                SetProperty(ref _isMediaTabVisible, value);
            }
        }
        private bool _isAgreementsVisible;
        public bool IsAgreementsVisible
        {
            get { return _isAgreementsVisible; }
            set
            {
                SetProperty(ref _isAgreementsVisible, value);
            }
        }
        #endregion

        #region -- Public Commands --
        /// <summary>
        /// Read by the command's CanExecute delegate. CanInitiateOnTapMoreInfo changes it and calls
        /// ChangeCanExecute so bound controls re-query it.
        /// </summary>
        private bool _canTapMoreInfoCommand = true;
        public ICommand OnTapMoreInfoCommand { get; }

        /// <summary>
        /// The cast succeeds because the constructor always assigns a Command instance to this
        /// property.
        /// </summary>
        private void CanInitiateOnTapMoreInfo(bool value)
        {
            _canTapMoreInfoCommand = value;
            ((Command)OnTapMoreInfoCommand).ChangeCanExecute();
        }

        private bool _canTapGetDirectionsCommand = true;
        public ICommand OnTapGetDirectionsCommand { get; }

        private void CanInitiateOnTapGetDirections(bool value)
        {
            _canTapGetDirectionsCommand = value;
            ((Command)OnTapGetDirectionsCommand).ChangeCanExecute();
        }

        private bool _canTapQualitySurveyCommand = true;
        public ICommand OnTapQualitySurveyCommand { get; }

        private void CanInitiateOnTapQualitySurvey(bool value)
        {
            _canTapQualitySurveyCommand = value;
            ((Command)OnTapQualitySurveyCommand).ChangeCanExecute();
        }

        private bool _canTapVideoCommand = true;
        public ICommand OnTapVideoCommand { get; }

        /// <summary>
        /// The cast to non-generic Command also works for the Command&lt;Media&gt; built in the
        /// constructor, because Command&lt;T&gt; derives from Command in Xamarin.Forms.
        /// </summary>
        private void CanInitiateOnTapVideo(bool value)
        {
            _canTapVideoCommand = value;
            ((Command)OnTapVideoCommand).ChangeCanExecute();
        }
        #endregion

        #region -- Constructors --
        public AccommodationDetailsViewModel(INavigation navigation,
                                             IUserDialogs dialogs,
                                             IPopupNavigation popupNavigation,
                                             Accommodation preSelectedAccommodation,
                                             int accommodationListCount,
                                             IApiService apiService)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            // Assigned before the commands are created, so every handler reads this accommodation.
            Accommodation = preSelectedAccommodation;
            AccommodationListCount = accommodationListCount;
            OnTapMoreInfoCommand = new Command(async () => await OnTapMoreInfo(), () => _canTapMoreInfoCommand);
            OnTapGetDirectionsCommand = new Command(async () => await OnTapGetDirections(), () => _canTapGetDirectionsCommand);
            OnTapQualitySurveyCommand = new Command(async () => await OnTapQualitySurvey(), () => _canTapQualitySurveyCommand);

            // The bound command parameter is the tapped Media item, which OnTapVideo receives as
            // selectedVideo.
            OnTapVideoCommand = new Command<Media>(async (Media selectedVideo) => await OnTapVideo(selectedVideo), (Media selectedVideo) => _canTapVideoCommand);
        }
        #endregion

        #region -- Public Helpers --
        public void UpdateUI()
        {
            // Uses MVL_CH_ADRESSE1 as the bar's text. The null-conditional passes null when
            // Accommodation is null.
            TopNavBarAccommodationDetails.Init(CurrentPage, true, Accommodation?.MVL_CH_ADRESSE1, true);
        }

        async Task OnTapGetDirections()
        {
            CanInitiateOnTapGetDirections(false);
            // With the invariant culture, string coordinates parse with a dot decimal separator
            // whatever the device language. For example, "48.85" becomes 48.85 even on a
            // comma-decimal locale.
            await AppMapUtils.OpenMapByLocation(Convert.ToDouble(Accommodation.MVL_N_LATITUDE, System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(Accommodation.MVL_N_LONGITUDE, System.Globalization.CultureInfo.InvariantCulture));
            CanInitiateOnTapGetDirections(true);
        }

        async Task OnTapMoreInfo()
        {
            CanInitiateOnTapMoreInfo(false);
            // Pushes without animation. The command stays disabled until the push task completes.
            await Navigation?.PushAsync(new AccommodationFullDetailsPage(Accommodation, AccommodationListCount), false);
            CanInitiateOnTapMoreInfo(true);
        }

        async Task OnTapQualitySurvey()
        {
            CanInitiateOnTapQualitySurvey(false);
            // The questionnaire page receives only the accommodation's CDC_N_ID.
            await Navigation?.PushAsync(new Views.QualityQuestionnaire.QualityQuestionnairePage(Accommodation.CDC_N_ID), false);
            CanInitiateOnTapQualitySurvey(true);
        }
        #endregion

        #region -- Private Helpers --        
        public void GetData()
        {
            // The helper receives GetDataAsync as the work to run, together with the dialogs and
            // the localized loading message.
            AppPostAndGetApiRequestUtils.GetData(Dialogs, i18n.AppResource.LOADING_MSG, GetDataAsync);
        }

        /// <summary>
        /// Loads only the media list. The double it returns is 0 in every case.
        /// </summary>
        async Task<double> GetDataAsync()
        {
            await GetListMediaAsync();
            return 0;
        }

        async Task<double> GetListMediaAsync()
        {
            // The login payload comes from BusinessLogic and goes to GetListMedia together with
            // MVL_N_ID.
            Login login = BusinessLogic.SharedInstance().ConstructDataPostEncryted();
            ApiResponseBase<List<Media>> result = await _apiService.GetListMedia(Accommodation.MVL_N_ID, login);
            // A null response goes to the shared handler, then falls through to the final return 0
            // with nothing changed.
            if (result is null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
            }
            else
            {
                // An empty message from GetErrorMsg is treated as success. Any other text is shown
                // in the alert popup further down.
                string error = AppPostAndGetApiRequestUtils.GetErrorMsg(result.ReferenceErrorCode);
                if (error == "")
                {
                    // Awaited so that AllMedias already holds the new list when the height loop
                    // and the first-media check read it.
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        string prefix = nameof(result.Result);
                        ClassUtils.GetAllFieldList(result.Result, prefix);
                        AllMedias = new ObservableCollection<Media>(result.Result);
                        // True only when the response held at least one media item.
                        IsMediaTabVisible = AllMedias.Count > 0;
                    });


                    foreach (var item in AllMedias)
                    {
                        MediaHeight += 315;
                    }

                    await Task.Delay(300);
                    Media firstMedia = AllMedias?.FirstOrDefault();
                    // Both flags are cleared first so that at most one branch turns a flag back
                    // on. A first item whose type is neither photo nor video leaves both false.
                    Accommodation.IsFirstImageVisible = false;
                    Accommodation.IsFirstVideoVisible = false;

                    if (firstMedia == null)
                    {
                        Accommodation.IsFirstImageVisible = true;
                        // With no media at all, the bundled placeholder image is shown.
                        Accommodation.FirstImg = "no_image.png";
                    }
                    else
                    {
                        // Compares against the enum member's name, so VLC_CH_TYPE must read
                        // exactly "photo" (case-sensitive) to count as an image.
                        if (firstMedia.VLC_CH_TYPE == ZenvivanMediaType.photo.ToString())
                        {
                            Accommodation.IsFirstImageVisible = true;
                            Accommodation.FirstImg = firstMedia.VLC_CH_IMAGE;
                        }
                        if (firstMedia != null)
                        {
                            if (firstMedia.VLC_CH_TYPE == ZenvivanMediaType.video.ToString())
                            {
                                Accommodation.IsFirstVideoVisible = true;
                                // Keeps the whole Media item. Its VLC_CH_IMAGE is the address
                                // OnTapVideo opens.
                                Accommodation.FirstVideo = firstMedia;
                            }
                        }
                    }
                    // The instance was changed in place rather than replaced, so the change is
                    // raised by name so bindings on Accommodation read it again.
                    OnPropertyChanged(nameof(Accommodation));
                    return 0;
                }
                else
                {
                    // Shows the server's error with a CLOSE button. The method still returns 0.
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(error, "CLOSE", null, ""));
                }
            }
            return 0;
        }

        async Task OnTapVideo(Media selectedVideo)
        {
            CanInitiateOnTapVideo(false);
            // VLC_CH_IMAGE is opened in the browser as the video's address.
            await XamarinEssentialsUtils.OpenBrowser(selectedVideo.VLC_CH_IMAGE);
            CanInitiateOnTapVideo(true);
        }
        /// <summary>
        /// Follows the same pattern as the media fetch but sends no login payload.
        /// BeginInvokeOnMainThread is not awaited, so return 0 can run before AllAgreements and
        /// IsAgreementsVisible change.
        /// </summary>
        async Task<double> GetListAgreementsAsync()
        {
            ApiResponseBase<List<Agreement>> result = await _apiService.GetListAgreements();
            if (result is null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
            }
            else
            {
                string error = AppPostAndGetApiRequestUtils.GetErrorMsg(result.ReferenceErrorCode);
                if (error == "")
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        AllAgreements = new ObservableCollection<Agreement>(result.Result);
                        IsAgreementsVisible = AllAgreements.Count > 0;
                    });
                    return 0;
                }
                else
                {
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(error, "CLOSE", null, ""));
                }
            }
            return 0;
        }
        #endregion
    }
}
