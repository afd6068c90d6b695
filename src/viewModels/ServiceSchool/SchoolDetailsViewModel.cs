/*
 * View model for a school's detail screen. It takes the school passed in and sets visibility flags
 * for the website, description and activity sections from that school's fields. It then loads the
 * school's photos through a loading-dialog helper. The photo load replaces the photo collection,
 * shows the media tab only when photos exist, and copies the first photo into School.FirstImage.
 * The website and directions commands disable themselves while the browser or map call is awaited,
 * then enable themselves again. The page must set TopNavBarSchoolDetails and CurrentPage before it
 * calls UpdateUI.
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
using SollaRia.Models.Common;
using SollaRia.Models.Zenvivan.ServiceSchool;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views.NavBars;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SollaRia.ViewModels.ServiceSchool
{
    public class SchoolDetailsViewModel : BaseViewModel
    {
        private School _school = new School();
        private ObservableCollection<PhotoCI> _photoCIList = new ObservableCollection<PhotoCI>();
        /// <summary>
        /// These flags start false, and the ShowHide methods only ever set them to true, so calling
        /// those methods again never hides a section.
        /// </summary>
        private bool _isUrlVisible;
        private bool _isDescActiviteVisible;
        private bool _isDescVisible;
        private bool _isMediaTabVisible;
        private IApiService _apiService;

        public School School
        {
            get => _school;
            set => SetProperty(ref _school, value);
        }

        public bool IsUrlVisible
        {
            get => _isUrlVisible;
            set => SetProperty(ref _isUrlVisible, value);
        }

        public bool IsDescActiviteVisible
        {
            get => _isDescActiviteVisible;
            set => SetProperty(ref _isDescActiviteVisible, value);
        }

        public bool IsDescVisible
        {
            get => _isDescVisible;
            set => SetProperty(ref _isDescVisible, value);
        }

        public ObservableCollection<PhotoCI> AllPhotoCIs
        {
            get => _photoCIList;
            set => SetProperty(ref _photoCIList, value);
        }

        public bool IsMediaTabVisible
        {
            get => _isMediaTabVisible;
            set => SetProperty(ref _isMediaTabVisible, value);
        }

        public ICommand OnTapWebsiteCommand { get; }

        /// <summary>
        /// The command's CanExecute reads this flag. It is changed only through
        /// CanInitiateOnTapWebsite, which also raises ChangeCanExecute so bound controls refresh
        /// their enabled state.
        /// </summary>
        private bool _canTapWebsiteCommand = true;

        /// <summary>
        /// The cast works because Command&lt;string&gt; derives from Command.
        /// </summary>
        private void CanInitiateOnTapWebsite(bool value)
        {
            _canTapWebsiteCommand = value;
            ((Command)OnTapWebsiteCommand).ChangeCanExecute();
        }

        public ICommand OnTapGetDirectionsCommand { get; }

        private bool _canTapGetDirectionsCommand = true;

        private void CanInitiateOnTapGetDirections(bool value)
        {
            _canTapGetDirectionsCommand = value;
            ((Command)OnTapGetDirectionsCommand).ChangeCanExecute();
        }

        public SchoolDetailsViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation,
            School preSelectedSchool, IApiService apiService)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            // GetData reads School's fields from inside this constructor, so School is assigned
            // before that call.
            School = preSelectedSchool;
            OnTapGetDirectionsCommand = new Command(async () => await OnTapGetDirections(),
                () => _canTapGetDirectionsCommand);
            OnTapWebsiteCommand =
                new Command<string>(async url => await OnTapWebsite(url), url => _canTapWebsiteCommand);
            GetData();
        }

        private async Task OnTapWebsite(string url)
        {
            // Disabling the command before the await stops a second tap from opening another
            // browser while the first one is still launching.
            CanInitiateOnTapWebsite(false);
            await XamarinEssentialsUtils.OpenBrowser(url, BrowserLaunchMode.SystemPreferred);
            CanInitiateOnTapWebsite(true);
        }

        private async Task OnTapGetDirections()
        {
            CanInitiateOnTapGetDirections(false);
            // Invariant culture parses a value such as "48.85" as 48.85, even on devices whose
            // locale uses a comma as the decimal separator.
            await AppMapUtils.OpenMapByLocation(Convert.ToDouble(School.CIN_N_LATITUDE, CultureInfo.InvariantCulture),
                Convert.ToDouble(School.CIN_N_LONGITUDE, CultureInfo.InvariantCulture));

            CanInitiateOnTapGetDirections(true);
        }

        public void ShowHideWebsite()
        {
            // The website is shown only when Settings.Base is "DB_ER" and the school has a site
            // value.
            if (Settings.Base.Equals("DB_ER") && !string.IsNullOrEmpty(School.CIN_CH_SITE))
            {
                IsUrlVisible = true;
            }
        }

        public void ShowHideDescription()
        {
            if (!string.IsNullOrEmpty(School.TCIN_CH_DESCRIPTION))
            {
                IsDescVisible = true;
            }
        }

        public void ShowHideActivite()
        {
            if (!string.IsNullOrEmpty(School.TCIN_CH_DESCRIPTION_ACTIVITE))
            {
                IsDescActiviteVisible = true;
            }
        }

        public TopNavBar TopNavBarSchoolDetails;
        public Page CurrentPage;

        public void UpdateUI()
        {
            // If School is null, the nav bar gets a null title instead of throwing.
            TopNavBarSchoolDetails.Init(CurrentPage, true, School?.TCIN_CH_NOM);
        }

        private void GetData()
        {
            ShowHideWebsite();
            ShowHideDescription();
            ShowHideActivite();

            AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG,
                GetListPhotoCIAsync);
        }
        
        public void SelectionChangedSfTabViewSchoolDetails(object sender, EventArgs e)
        {
            // The cast assumes the event comes from a Syncfusion tab view; any other EventArgs
            // type throws InvalidCastException.
            var eventArgs = (Syncfusion.XForms.TabView.SelectionChangedEventArgs)e;
            var name = eventArgs.Name;
            if (AppResource.TAB_LIST_MEDIA_POI.Equals(name))
            {
                // If the collection is null, the null-conditional comparison is false, so no alert
                // is shown. The alert is started but not awaited.
                if (AllPhotoCIs?.Count == 0)
                {
                    Dialogs?.AlertAsync(AppResource.COMMON_NO_DATA_FOUND, AppResource.ERROR, AppResource.OK);
                }
            }
        }

        public async Task<double> GetListPhotoCIAsync()
        {
            try
            {
                List<PhotoCI> AllPhotoCIsCaptured = await BusinessLogic.SharedInstance().GetListPhotoCI(School.CIN_N_ID);
                // The whole collection is replaced rather than refilled, so the binding receives
                // one AllPhotoCIs change notification.
                AllPhotoCIs = new ObservableCollection<PhotoCI>(AllPhotoCIsCaptured);
                IsMediaTabVisible = AllPhotoCIs.Count > 0;
                var firstPhotoCi = AllPhotoCIs.FirstOrDefault();
                // With no photos, FirstOrDefault returns null, so FirstImage is set to null.
                School.FirstImage = firstPhotoCi?.CPH_CH_PHOTO;
                // Changing FirstImage does not go through the School setter, so the change
                // notification for School is raised here by hand.
                OnPropertyChanged("School");
            }
            catch (Exception exx)
            {
                // On failure, the collection, the media-tab flag and FirstImage keep their earlier
                // values.
                await Utils.Utils.HandleError(exx);
            }

            // The method returns 0 on both the success and the error path, so the value carries no
            // result.
            return 0;
        }
    }
}
