/*
 * Backs the detail page for one accommodation. At construction it decides whether the website link
 * and description are shown, builds a ranking dropdown from "1" up to the list count, and
 * preselects the stored family ranking. Three tap commands open the map or a browser, and each
 * disables itself until its awaited call returns. Leaving the comment field and changing the
 * ranking both send the accommodation to the API through a loading-dialog wrapper, which shows an
 * alert popup on a null response or an error code. UpdateUI needs
 * TopNavBarAccommodationFullDetails and CurrentPage assigned first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan.ServiceAccommodation.Properties;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views.NavBars;
using Rg.Plugins.Popup.Contracts;
using Syncfusion.XForms.ComboBox;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SollaRia.ViewModels.ServiceAccommodation.Properties
{
    public class AccommodationFullDetailsViewModel : BaseViewModel
    {
        #region --Accessors--

        public Accommodation Accommodation
        {
            get => _accommodation;
            set => SetProperty(ref _accommodation, value);
        }

        public ObservableCollection<string> AllRankings
        {
            get => _rankingList;
            set => SetProperty(ref _rankingList, value);
        }

        public string SelectedRanking
        {
            get => _selectedRanking;
            set => SetProperty(ref _selectedRanking, value);
        }

        public bool IsUrlVisible
        {
            get => _isUrlVisible;
            set => SetProperty(ref _isUrlVisible, value);
        }

        public bool IsDescVisible
        {
            get => _isDescVisible;
            set => SetProperty(ref _isDescVisible, value);
        }

        #endregion

        #region --Attributes-- 

        private IApiService _apiService;
        public TopNavBar TopNavBarAccommodationFullDetails;
        public Page CurrentPage;
        /// <summary>
        /// Starts non-null, and the constructor replaces it with the selected accommodation before
        /// any setup reads it.
        /// </summary>
        private Accommodation _accommodation = new Accommodation();
        private ObservableCollection<string> _rankingList = new ObservableCollection<string>();
        private string _selectedRanking;
        private bool _isUrlVisible;
        private bool _isDescVisible;
        #endregion

        #region ICommand
        public ICommand OnTapGetDirectionsCommand { get; }

        bool _canTapGetDirectionsCommand = true;
        /// <summary>
        /// Stores the flag read by the command's canExecute lambda, then raises CanExecuteChanged
        /// so bound controls refresh their enabled state.
        /// </summary>
        void CanInitiateOnTapGetDirections(bool value)
        {
            _canTapGetDirectionsCommand = value;
            // ReSharper disable once PossibleNullReferenceException
            (OnTapGetDirectionsCommand as Command).ChangeCanExecute();
        }
        public ICommand OnTapWebsiteCommand { get; }
		bool _canTapWebsiteCommand = true;
		/// <summary>
		/// Command&lt;string&gt; derives from Command, so the cast to Command succeeds here and in
		/// the video helper.
		/// </summary>
		void CanInitiateOnTapWebsite(bool value)
		{
			_canTapWebsiteCommand = value;
			// ReSharper disable once PossibleNullReferenceException
			(OnTapWebsiteCommand as Command).ChangeCanExecute();
		}
		public ICommand OnTapVideoCommand { get; }
		bool _canTapVideoCommand = true;
		void CanInitiateOnTapVideo(bool value)
		{
			_canTapVideoCommand = value;
			// ReSharper disable once PossibleNullReferenceException
			(OnTapVideoCommand as Command).ChangeCanExecute();
		}
		#endregion

		#region --Constructor--
		public AccommodationFullDetailsViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, Accommodation selectedAccommodation, int accommodationListCount, IApiService apiService)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            Accommodation = selectedAccommodation;

            // The canExecute lambdas read the flags each time they are queried, so a CanInitiate
            // helper only takes visible effect through its ChangeCanExecute call.
            OnTapGetDirectionsCommand = new Command(async () => await OnTapGetDirections(),
              () => _canTapGetDirectionsCommand);
            OnTapWebsiteCommand = new Command<string>(async (string url) => await OnTapWebsite(url),
              (url) => _canTapWebsiteCommand);
            OnTapVideoCommand = new Command<Media>(async (Media selectedVideo) => await OnTapVideo(selectedVideo),
              (selectedVideo) => _canTapVideoCommand);

			// Runs last, after Accommodation is assigned, because every setup step reads it.
			GetData(accommodationListCount);
        }

        #endregion

        public void UpdateUI()
        {
            // The null-conditional passes a null title when Accommodation is null, but the nav bar
            // and page fields must already be set.
            TopNavBarAccommodationFullDetails.Init(CurrentPage, true, Accommodation?.MVL_CH_ADRESSE1, true);
        }

        public void ShowHideWebsite()
        {
            // Shown only when the base setting equals "DB_ER" and a URL exists; these flags are
            // only ever set to true, so calling again after the URL is cleared leaves it visible.
            if (SollaRia.Helpers.Settings.Base.Equals("DB_ER") && !string.IsNullOrEmpty(Accommodation.MVL_CH_URL))
            {
                IsUrlVisible = true;
            }
        }

        public void ShowHideDescription()
        {
            if (!string.IsNullOrEmpty(Accommodation.TMVL_CH_COMMENTAIRES))
            {
                IsDescVisible = true;
            }
        }
        /// <summary>
        /// Populates the ranking list to be displayed on the dropdown
        /// </summary>
        public void PopulateRankingList(int accommodationListCount)
        {
            // For example, a count of 3 gives "1", "2", "3"; 0 gives an empty list; a negative
            // count makes Enumerable.Range throw ArgumentOutOfRangeException.
            var numList = new List<int>(Enumerable.Range(1, accommodationListCount));

            var strList = numList.ConvertAll(x => x.ToString());

            AllRankings = new ObservableCollection<string>(strList);
        }

        /// <summary>
        /// Initializes the rank.
        /// </summary>
        public void InitializeRank()
        {
            // A stored ranking of zero is left unselected; a stored value above the list count
            // produces a string that is not in AllRankings.
            if (Accommodation.MVL_N_CLASSEMENT_FAMILLE != 0)
            {
                SelectedRanking = Accommodation.MVL_N_CLASSEMENT_FAMILLE.ToString();
            }
        }

		#region --Private Helpers--
		async Task OnTapGetDirections()
        {
            CanInitiateOnTapGetDirections(false);
            // Invariant culture parses "43.5" the same way whatever the device locale is.
            await AppMapUtils.OpenMapByLocation(Convert.ToDouble(Accommodation.MVL_N_LATITUDE, CultureInfo.InvariantCulture),
              Convert.ToDouble(Accommodation.MVL_N_LONGITUDE, CultureInfo.InvariantCulture), String.Empty, false);
            CanInitiateOnTapGetDirections(true);
        }

		async Task OnTapWebsite(string url)
		{
			CanInitiateOnTapWebsite(false);
			await XamarinEssentialsUtils.OpenBrowser(url, BrowserLaunchMode.SystemPreferred);
			CanInitiateOnTapWebsite(true);
		}

		async Task OnTapVideo(Media selectedVideo)
		{
			CanInitiateOnTapVideo(false);
			// The browser opens the address held in the media item's VLC_CH_IMAGE field.
			await XamarinEssentialsUtils.OpenBrowser(selectedVideo.VLC_CH_IMAGE, BrowserLaunchMode.SystemPreferred);
			CanInitiateOnTapVideo(true);
		}

		/// <summary>
		/// Processes start-up and ranking data
		/// </summary>
		private void GetData(int accommodationListCount)
        {
            ShowHideWebsite();
            ShowHideDescription();
            PopulateRankingList(accommodationListCount);
            InitializeRank();
        }
  
        public void OnCommentUnfocused(object sender, FocusEventArgs e)
        {
            // Sends the whole accommodation, not only the comment, so the current ranking is saved
            // as well.
            AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, async () => await UpdateAccommodationAsync());
        }

        public void OnRankSelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // A null SelectedRanking converts to 0. For example, selecting "4" when the stored
            // value is 2 sets it to 4 and saves it; selecting the already stored value sends
            // nothing.
            var value = Convert.ToInt64(SelectedRanking, CultureInfo.InvariantCulture);

            if(Accommodation.MVL_N_CLASSEMENT_FAMILLE != value)
            {
                Accommodation.MVL_N_CLASSEMENT_FAMILLE = value;
                AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, async () => await UpdateAccommodationAsync());
            }
        }

		/// <summary>
		/// Returns 0 for success and 1 for failure, after showing an alert in the failure case.
		/// GetErrorMsg returning an empty string is treated as success.
		/// </summary>
		private async Task<double> UpdateAccommodationAsync()
		{
			var accomodationParameter = new
			{
				menuLisAccommodationId = Accommodation.MVL_N_ID,
				menuLisFamilyFriendlyComment = Accommodation.MVL_CH_COMMENTAIRES_FAMILLE_MOBILE,
				ranking = Accommodation.MVL_N_CLASSEMENT_FAMILLE,
				baseId = Helpers.Settings.Base
			};
			ApiResponseBase<ApiResponseBaseResult<object>> response = await _apiService.UpdateAccommodation(accomodationParameter);

			if (response == null)
			{
				// A null response gets a fixed alert text and counts as a failure.
				await PopupNavigationUtils.PushPopupPage(new Views.Popups.AlertPopup("apiResponseBase null", "CLOSE", this, ""), false);
				return 1d;
			}
			string errorMsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);

			if (errorMsg == "")
			{
				return 0d;
			}
			await PopupNavigationUtils.PushPopupPage(new Views.Popups.AlertPopup(errorMsg, "CLOSE", this, ""), false);
			return 1d;
		}
		#endregion
    }
}
