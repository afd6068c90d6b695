/*
 * Boots the application: starts crash and analytics reporting, registers the UI library licence,
 * builds the first screen and starts a version check. Network state is watched for the app's
 * lifetime. An alert popup is shown while there is no internet, and every popup is cleared once it
 * returns. HttpClient keeps one shared client per base server URL, each preset with Basic
 * authorization and a JSON Accept header. DeviceId and the Firebase token are saved through
 * Settings so they survive restarts.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FFImageLoading;
using FFImageLoading.Forms;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Services.RequestProvider;
using SollaRia.Utils;
using SollaRia.Views;
using SollaRia.Views.Popups;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.DeviceInfo;
using Rg.Plugins.Popup.Services;
using Syncfusion.Licensing;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia
{
    public partial class App : Application
    {
        /// <summary>
        /// Holds whichever client HttpClient returned last; the dictionary below is where the
        /// clients are actually kept.
        /// </summary>
        private static HttpClient httpClient;
        /// <summary>
        /// One client per base server URL, shared by all callers so connections to that server are
        /// reused.
        /// </summary>
        private static readonly ConcurrentDictionary<string, HttpClient> httpClients = new ConcurrentDictionary<string, HttpClient>();
        private static string deviceId;
        public static NavigationPage np;
        /// <summary>
        /// True while CheckVersion is running, so a second call made during that time returns at
        /// once.
        /// </summary>
        private bool canCheckVersion = false;

        public App()
        {
            AppCenter.Start("android=YOUR_ANDROID_APP_SECRET;" + "uwp={Your UWP App secret here};" + "ios=YOUR_IOS_APP_SECRET;" + "macos={Your macOS App secret here};", typeof(Analytics), typeof(Crashes));

            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            InitializeComponent();

            // Checked once at start-up because ConnectivityChanged only reports later changes.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                DisplayNoConnectionAlertPopup();
            }

            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            RequestProvider.Init();
            // MainPage is set before CheckVersion runs, so an accepted update can replace this
            // screen.
            MainPage = BusinessLogic.SharedInstance().LaunchToMainScreen();

            CheckVersion();

        }

        /// <summary>
        /// Compares versions by removing the dots and comparing the remaining digits as integers.
        /// For example, a fetched "1.2.3" becomes 123 and a build string of "1.2.2" becomes 122, so
        /// the user is asked to update. A null or non-numeric result throws inside the try block
        /// and ends the check without a prompt.
        /// </summary>
        public async Task CheckVersion()
        {
            if (canCheckVersion) return;
            canCheckVersion = true;

            var result = await BusinessLogic.SharedInstance().GetCurrentVersion(PopupNavigation.Instance, UserDialogs.Instance);

            try
            {
                var playStoreOrApiVersion = int.Parse(result.Replace(".", string.Empty));
                var buildVersion = int.Parse(AppInfo.BuildString.Replace(".", string.Empty));

                if (playStoreOrApiVersion > buildVersion)
                {
                    if (await UserDialogs.Instance.ConfirmAsync(AppResource.NEW_VERSION_MESSAGE, AppResource.NEW_VERSION_TITLE, AppResource.YES, AppResource.NO))
                    {
                        // User data is cleared and the intro carousel shown before the store
                        // opens, so the app starts from the beginning after the update.
                        Settings.ClearUserData();
                        AppCenterUtils.TrackTriggerEvent(this, null, new System.Collections.Generic.Dictionary<string, string>() { { "page", "new NavigationPage(new IntroCarousel())" } });
                        MainPage = new NavigationPage(new IntroCarousel());
                        DependencyService.Get<Helpers.IOpenAppStore>().OpenAppStore();
                    }
                    else
                    {
                        // Declining the update ends the process, so the outdated build does not
                        // keep running.
                        Process.GetCurrentProcess().Kill();
                    }
                }
            }
            catch (Exception)
            {
            }

            canCheckVersion = false;
        }

        async Task DisplayNoConnectionAlertPopup()
        {
            AppCenterUtils.TrackEvent(
                $"App.DisplayNoConnectionAlertPopup",
                new System.Collections.Generic.Dictionary<string, string>() { { "PushAsync(new AlertPopup(AppResource.ALERT_POPUP_NO_CONNECTION, Constants.BUTTON_TYPE_NO_CONNECTION, null), false)", "before" } });
            await PopupNavigation.Instance?.PushAsync(new AlertPopup(AppResource.ALERT_POPUP_NO_CONNECTION, "NO_CONNECTION", null, ""), false); // Utiliza waitForAnimationToFinish falso porque a la interfaz de red no es muy estable y a veces da error
            AppCenterUtils.TrackEvent(
                $"App.DisplayNoConnectionAlertPopup",
                new System.Collections.Generic.Dictionary<string, string>() { { "PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance.PopupStack?.Count.ToString() } });
        }

        /// <summary>
        /// When internet returns, popups are popped until the stack is empty, which also removes
        /// the no-connection alert. Any other access level shows the alert again.
        /// </summary>
        async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.NetworkAccess == NetworkAccess.Internet)
            {
                // Connection to internet is available
                AppCenterUtils.TrackEvent(
                    $"App.Connectivity_ConnectivityChanged", 
                    new System.Collections.Generic.Dictionary<string, string>() { { "e.NetworkAccess", $"{e.NetworkAccess}" } });
                while (PopupNavigation.Instance?.PopupStack.Count > 0)
                {
                    await PopupNavigationUtils.PopWhenContainsPg(false);
                }
            }
            else
            {
                await DisplayNoConnectionAlertPopup();
            }
        }

        ~App()
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }

        /// <summary>
        /// Returns the cached client for the base URL of urlUse and creates it on first use. The
        /// factory runs only when the key is missing, so the headers and timeout are set once per
        /// server.
        /// </summary>
        public static HttpClient HttpClient(string urlUse)
        {
            ServicePointManager.DefaultConnectionLimit = 30;
            var baseServer = TextUtils.GetBaseUrl(urlUse);
            httpClient = httpClients.GetOrAdd(baseServer, key =>
            {
                var pass = "";
                var client = new HttpClient
                {
                    MaxResponseContentBufferSize = 9999999,
                    Timeout = TimeSpan.FromSeconds(60)
                };
                // If no credential is registered for this server, TryGetValue sets pass to null,
                // and the header is built with that value.
                Constants.urlCredentials.TryGetValue(key, out pass);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", pass);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                return client;
            });

            return httpClient;
        }

        /// <summary>
        /// ID unico para los aparatos
        /// </summary>
        /// <value>The device identifier.</value>
        public static string DeviceId
        {
            // Reads the saved ID first and generates and saves a new one only when the saved value
            // is null or empty. If generation throws, the value read from Settings is returned
            // unchanged and the next read tries again.
            get
            {
                deviceId = Helpers.Settings.DeviceId;
                if (string.IsNullOrEmpty(deviceId))
                {
                    try
                    {
                        deviceId = CrossDeviceInfo.Current.GenerateAppId(true);
                        Helpers.Settings.DeviceId = deviceId;
                    }
                    catch (Exception)
                    {
                        // https://github.com/xamarin/XamarinComponents/issues/703
                    }
                }
                return deviceId;
            }
        }

        protected override void OnStart()
        {

            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.Subscribe("general");
            // The refreshed token is always stored. It is sent to the server only when FamNId is
            // non-zero, and the returned task is not awaited here.
            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
                Helpers.Settings.FirebaseToken = p.Token;
                if (Helpers.Settings.FamNId != 0)
                {
                    // Error if the user is logged in to the application, and also the famNId is properly saved
                    BusinessLogic.SharedInstance().RefreshToken(PopupNavigation.Instance, UserDialogs.Instance, p.Token).DoNotWait();
                }
            };
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
