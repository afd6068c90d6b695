/*
 * Code-behind for the dashboard screen: the constructor builds and binds the view model, and each
 * appearance tracks the visit, loads data, may ask for notification permission on Android, then
 * checks the app version.
 */
#nullable disable

using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.Utils;
using SollaRia.ViewModels;
using SollaRia.Views.NavBars;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        private DashboardViewModel viewModel;
        public DashboardPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            topNavBar.Init(this, false, AppResource.DASHBOARD_DASHBOARD, true);
            // The view model is created here so that it exists before OnAppearing hands its
            // GetData method on.
            viewModel = new DashboardViewModel(Navigation, Acr.UserDialogs.UserDialogs.Instance, PopupNavigation.Instance,new ApiService(new RequestProvider()));
            BindingContext = viewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            AppCenterUtils.TrackTriggerEvent(this);
            // GetData is passed as a callback rather than called directly, so GetDataWhenLogin
            // decides when it runs.
            BusinessLogic.SharedInstance().GetDataWhenLogin(viewModel.GetData);
            
            bool isAndroid = Device.RuntimePlatform == Device.Android;
            
            // The permission request is made only on Android and only while
            // Settings.CanAskForNotifPermission is true.
            if (isAndroid && Settings.CanAskForNotifPermission)
            {
                await DependencyService.Get<IPostNotificationPermissionService>().CheckAndRequestPermissions();
            }
            
            // This is awaited after the permission request, so the version check starts only once
            // that request has finished.
            await BusinessLogic.SharedInstance().GetCurrentVersion(PopupNavigation.Instance, Acr.UserDialogs.UserDialogs.Instance);
        }
    }
}
