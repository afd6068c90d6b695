/*
 * Hosts a web view on a page with no navigation bar, bound to a view model that loads the given
 * URL. Each web navigation is checked, and a URL containing "movenext=true" pushes a native list
 * page chosen by Settings.PabNId. The leave flow goes through the view model's LeavePg.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SollaRia.Helpers;
using SollaRia.ViewModels.NAF;


namespace SollaRia.Views.NAFViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NAFWebViewPage : ContentPage
    {
        NAFWebViewViewModel viewModel;

        public NAFWebViewPage(string url)
        {
            InitializeComponent();
            nafWB.Navigating += webview_navigating;
            NavigationPage.SetHasNavigationBar(this, false);
            
            viewModel = new NAFWebViewViewModel(Navigation, Acr.UserDialogs.UserDialogs.Instance, PopupNavigation.Instance);
            BindingContext = viewModel;
            // A null or empty url skips loading entirely.
            if (!string.IsNullOrEmpty(url))
            {
                viewModel.LoadDataForPage(url);
            }
            
        }

        /// <summary>
        /// Passes isOnTabReselected through to the view model's LeavePg unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task OnConfirmLeavePg(bool isOnTabReselected)
        {
            await viewModel.LeavePg(isOnTabReselected);
        }

        async void webview_navigating(object sender, WebNavigatingEventArgs e)
        {
            var url = e.Url;
            // Substring test, so "?step=2&movenext=true" matches; the web navigation itself is not
            // cancelled.
            if (!string.IsNullOrEmpty(url) && url.Contains("movenext=true"))
            {
                // A value of 3 opens accommodation, 5 opens schools, and any other value opens
                // immigration; only the last two push without animation.
                switch (Settings.PabNId)
                {
                    case 3:
                        await Navigation?.PushAsync(new SollaRia.Views.ServiceAccommodation.Properties.AccommodationListPage());
                        break;
                    
                    case 5:
                        await Navigation?.PushAsync(new SollaRia.Views.SchoolListPage(),false);
                        break;
                    
                    default:
                        await Navigation?.PushAsync(new SollaRia.Views.ImmigrationListPage(),false);
                        break;
                }
                
            }
        }
    }
}
