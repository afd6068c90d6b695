/*
 * Builds the side menu: the item list and the profile header depend on Settings.Source. For
 * ZENVIVAN, a shared request helper runs GetDataAsync, which lists the shell sections and then
 * fills the header and coordinator contacts from the fetched profile. For FENBELIX, names stored
 * in Settings and the custom blocks are shown, and the coordinator grid is hidden. Each tap
 * handler sets its own bool before awaiting and clears it afterwards, so a second tap during the
 * await is dropped. Logout is confirmed through a popup that receives this page; LogoutConfirmed
 * clears the user data, replaces the main page and trims the navigation stack.
 */
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models.Zenvivan;
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.ViewModels;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.AvatarView;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SollaRia.Constants.Enums;

namespace SollaRia.Views.FlyoutMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SideMenuPage : ContentPage
    {
        /// <summary>
        /// Never assigned in the code shown.
        /// </summary>
        DashboardViewModel viewModel;
        /// <summary>
        /// True while PageSelected is handling a tap; later taps return at once until it is
        /// cleared.
        /// </summary>
        private bool canSelectPage;

        /// <summary>
        /// Per-handler busy flags; each is true only while that handler's awaited call is in
        /// progress.
        /// </summary>
        private bool _canTapAvatar, _canTapChooseLang, _canTapLogout, _canTapPhone, _canTapMail;

        private IApiService _apiService;
        /// <summary>
        /// Last profile loaded by GetProfileAsync; the phone and mail handlers read the
        /// coordinator's contact details from it.
        /// </summary>
        private Login _login;
        /// <summary>
        /// Holds this page and is passed to the logout confirmation popup.
        /// </summary>
        private Page CurrentPage;

        public SideMenuPage()
        {
            InitializeComponent();
            // Hides the platform navigation bar; topNavBar is initialised with this page and the
            // quick-links title.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            topNavBar.Init(this, true, AppResource.QUICK_LINKS);
            CurrentPage = this;
            _apiService = new ApiService(new Services.RequestProvider.RequestProvider());
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning from ProfilePage reloads the menu and
            // profile.
            GetData();
        }

        private async void OnTapClose(object sender, EventArgs e)
        {
            AppCenterUtils.TrackEvent(nameof(SideMenuPage) + "." + nameof(OnTapClose), null);
            // Closes the menu by popping this page without animation.
            await Navigation?.PopAsync(false);
        }

        private void GetData()
        {
            if (Settings.Source == nameof(AppSource.ZENVIVAN))
            {
                // Hands GetDataAsync to the shared request helper along with the dialog service
                // and the loading message.
                AppPostAndGetApiRequestUtils.GetData(UserDialogs.Instance, AppResource.LOADING_MSG, GetDataAsync, null);
                return;
            }
            if (Settings.Source == nameof(AppSource.FENBELIX))
            {
                DisplayProfileDetails();
                // FENBELIX has no server profile here, so the custom blocks fill the list and the
                // coordinator section is hidden.
                collectionList.ItemsSource = ViewModels.FenbeLix.FenbeLixDashboardViewModel.GetAllCustomBlocks();
                gridCoordinator.IsVisible = false;
            }
        }

        public void DisplayProfileDetails()
        {
            var fullName = Settings.FamChFirstName + " " + Settings.FamChLastName;
            lblName.Text =  fullName; 
            
            string initials = TextUtils.GetInitials(Settings.FamChFirstName, Settings.FamChLastName);
            // When GetInitials yields one character, e.g. "J" from a first name alone, the avatar
            // switches to single-character mode; otherwise its configured InitialsType is kept.
            if (initials.Length == 1)
            {
                sfAvatarView.InitialsType = InitialsType.SingleCharacter;
            }
            sfAvatarView.AvatarName = initials;
        }

        async Task<double> GetDataAsync()
        {
            // The list is filled before the profile request, so the menu entries show even when
            // the profile comes back null.
            collectionList.ItemsSource = AppShell.GetShellSections();
            return await GetProfileAsync();
        }

        async Task<double> GetProfileAsync()
        {
            AppCenterUtils.TrackEvent(nameof(SideMenuPage) + "." + nameof(GetProfileAsync), null);
            _login = await BusinessLogic.SharedInstance().GetProfile();
            if (_login != null)
            {
                await ObjToUI();
            }
            // The result is a fixed 0; the profile reaches the UI only through ObjToUI.
            return 0;
        }
        async Task ObjToUI()
        {
            try
            {
                var fullName = _login.FAM_CH_FIRSTNAME + " " + _login.FAM_CH_LASTNAME; 
                // Label updates are posted to the main thread because this runs as a continuation
                // of the awaited profile request.
                Device.BeginInvokeOnMainThread(() => lblName.Text = fullName);
                Device.BeginInvokeOnMainThread(() => lblCompanyName.Text = _login.CLI_CH_RAISON_SOCIAL);
                Device.BeginInvokeOnMainThread(() => lblCoordinatorName.Text = _login.PERSO_CH_PRENOM + " " + _login.PERSO_CH_NOM);

                // The phone and mail entries are hidden when the coordinator's number or email is
                // null or empty.
                framePhone.IsVisible = !string.IsNullOrEmpty(_login.PERSO_CH_TEL1);
                frameMail.IsVisible = !string.IsNullOrEmpty(_login.PERSO_CH_EMAIL);

                string initials = TextUtils.GetInitials(_login.FAM_CH_FIRSTNAME, _login.FAM_CH_LASTNAME);
                if(initials.Length == 1)
                {
                    sfAvatarView.InitialsType = InitialsType.SingleCharacter;
                }
                Device.BeginInvokeOnMainThread(() => sfAvatarView.AvatarName = initials);
            }
            catch (Exception ex) { await Utils.Utils.HandleError(ex); }
        }

        private async void OnChooseLangTapped(object sender, EventArgs e)
        {
            // A tap that arrives while the previous popup push is still awaited is ignored.
            if (_canTapChooseLang) { return; }
            _canTapChooseLang = true;
            AppCenterUtils.TrackEvent(nameof(SideMenuPage) + "." + nameof(OnChooseLangTapped), new System.Collections.Generic.Dictionary<string, string>
            {
                {$"PushAsync(new ChooseLanguageSideMenuPopup(), false)", "before"},
            });
            // The analytics calls before and after this push record the popup stack size once it
            // completes.
            await PopupNavigation.Instance?.PushAsync(new Popups.ChooseLanguageSideMenuPopup(), false);
            AppCenterUtils.TrackEvent(nameof(SideMenuPage) + "." + nameof(OnChooseLangTapped), new System.Collections.Generic.Dictionary<string, string>
            {
                {$"PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance?.PopupStack?.Count.ToString() },
            });
            _canTapChooseLang = false;

        }
        private async void OnLogoutTapped(object sender, EventArgs e)
        {
            if (_canTapLogout) { return; }
            _canTapLogout = true;
            AppCenterUtils.TrackEvent(nameof(SideMenuPage) + "." + nameof(OnLogoutTapped), new System.Collections.Generic.Dictionary<string, string>
            {
                {$"PushAsync(new ConfirmationPopup(CurrentPage, AppResource.DO_YOU_WANT_TO_LOGOUT, string.Empty, Constants.CONFIRMATION, null), false))", "before"},
            });
            // Passes this page to the confirmation popup along with the logout question and the
            // "confirmation" key.
            await PopupNavigation.Instance?.PushAsync(new Popups.ConfirmationPopup(CurrentPage, AppResource.DO_YOU_WANT_TO_LOGOUT, string.Empty, "confirmation", null), false);
            AppCenterUtils.TrackEvent(nameof(SideMenuPage) + "." + nameof(OnLogoutTapped), new System.Collections.Generic.Dictionary<string, string>
            {
                {$"PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance?.PopupStack?.Count.ToString() },
            });
            _canTapLogout = false;
        }

        async private void OnPhoneTapped(object sender, EventArgs e)
        {
            if (_canTapPhone) { return; }
            _canTapPhone = true;
            AppCenterUtils.TrackEvent(nameof(SideMenuPage) + "." + nameof(OnPhoneTapped), null);
            // Dials the coordinator number from the most recently loaded profile.
            await XamarinEssentialsUtils.OpenPhoneDialer(_login.PERSO_CH_TEL1);
            _canTapPhone = false;
        }

        async private void OnMailTapped(object sender, EventArgs e)
        {
            if (_canTapMail) { return; }
            _canTapMail = true;
            AppCenterUtils.TrackEvent(nameof(SideMenuPage) + "." + nameof(OnMailTapped), null);
            // Single-recipient list holding the coordinator's email.
            var _to = new System.Collections.Generic.List<string>();
            _to.Add(_login.PERSO_CH_EMAIL);
            await XamarinEssentialsUtils.ComposeEmail(new EmailMessage() { To = _to });
            _canTapMail = false;
        }

        private async void PageSelected(object sender, EventArgs e)
        {
            if (canSelectPage) { return; }
            canSelectPage = true;

            try
            {
                if (Settings.Source == nameof(AppSource.ZENVIVAN))
                {
                    // In ZENVIVAN mode the tap parameter is a ShellSection. A parameter of any
                    // other type throws InvalidCastException, which the catch below passes to
                    // HandleError.
                    var selectedSection = (ShellSection)((TappedEventArgs)e).Parameter;
                    AppCenterUtils.TrackEvent(nameof(SideMenuPage) + "." + nameof(PageSelected), new System.Collections.Generic.Dictionary<string, string>
                    {
                        {$"selectedSection?.Route", selectedSection?.Route },
                    });
                    if (selectedSection != null)
                    {
                        // The "///" prefix makes this an absolute Shell route, so the selected
                        // section becomes the root.
                        await Shell.Current.GoToAsync("///" + selectedSection.Route);
                    }
                }
                else if (Settings.Source == nameof(AppSource.FENBELIX))
                {
                    // In FENBELIX mode the parameter is a Service block, and BusinessLogic decides
                    // where it navigates.
                    var block = (Service)((TappedEventArgs)e).Parameter;
                    await BusinessLogic.SharedInstance().OnTapFenbelixMenu(Navigation, block);
                }
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            // Cleared after the catch, so a failed navigation does not leave the menu locked.
            canSelectPage = false;
        }
        private async void OnAvatarTapped(object sender, EventArgs e)
        {
            if (_canTapAvatar) { return; }
            _canTapAvatar = true;
            // Opens the profile page without animation; the busy flag blocks a second push during
            // the await.
            AppCenterUtils.TrackEvent(nameof(SideMenuPage) + "." + nameof(OnAvatarTapped), null);
            await Navigation?.PushAsync(new ProfilePage(), false);
            _canTapAvatar = false;
        }

        public async Task LogoutConfirmed()
        {
            try
            {
                // Stored user data is cleared before the app switches back to the intro flow.
                Settings.ClearUserData();

                AppCenterUtils.TrackEvent(nameof(SideMenuPage) + "." + nameof(LogoutConfirmed), new System.Collections.Generic.Dictionary<string, string>
                {
                    {$"Application.Current.MainPage = ", "new NavigationPage(new IntroCarousel())"},
                });
                // Replaces the whole app root with a fresh navigation page starting at
                // IntroCarousel.
                Application.Current.MainPage = new NavigationPage(new IntroCarousel());
                // Closes the confirmation popup and any others stacked with it.
                await PopupNavigationUtils.PopWhenContainsPg(false);
                // Removes the topmost page until only the root is left; a stack of three pages
                // loses two. If Navigation is null, the comparison is false and the loop never
                // runs.
                while(Navigation?.NavigationStack?.Count > 1)
                {
                    Navigation?.RemovePage(Navigation?.NavigationStack[Navigation.NavigationStack.Count - 1]);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
