/*
 * Supplies the custom top bar that replaces the platform navigation bar on a page, showing either
 * a menu button or a back button with a title. Init must run first: it stores the host page that
 * the back handler later inspects. Each tap handler uses its own flag so repeated taps are ignored
 * while its navigation is awaited. The back handler rewrites the navigation stack according to the
 * host page's type before popping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Svg.Forms;
using SollaRia.Helpers;
using SollaRia.Models;
using SollaRia.Utils;
using SollaRia.ViewModels.ServiceAccommodation.Properties;
using SollaRia.ViewModels.ServiceMove;
using SollaRia.Views.FlyoutMenu;
using SollaRia.Views.NAFViews;
using SollaRia.Views.ServiceAccommodation.Properties;
using SollaRia.Views.ServiceMove;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.NavBars
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopNavBar : ContentView
    {
        /// <summary>
        /// Set only by Init; OnTapBack passes it to ConfirmLeavePage and tests its type, so it must
        /// be set before the back button is tapped.
        /// </summary>
        private Page currentDisplayedPage;
        /// <summary>
        /// True while the menu push is awaited, so further menu taps return at once.
        /// </summary>
        private bool _canTapMenu = false;
        private bool _isTappingBack = false;
        
        public TopNavBar()
        {
            InitializeComponent();
        }

        public void Init(Page currentPage, bool hasBackButton, String title, bool isWhite = false)
        {
            currentDisplayedPage = currentPage;

            // Hides the platform bar so that this view is the only bar shown.
            NavigationPage.SetHasNavigationBar(currentPage, false);

            var color = (isWhite ? Color.FromHex("#FFFFFF") : Color.FromHex("#F2F2F2"));
            this.grid.BackgroundColor = color;
            this.btnMenu.BackgroundColor = color;
            this.btnBack.BackgroundColor = color;
            // Exactly one of the two buttons is visible: back when hasBackButton is true,
            // otherwise menu.
            btnMenu.IsVisible = !hasBackButton;
            btnBack.IsVisible = hasBackButton;
            lblTitle.Text = title;
        }

        private async void OnTapMenu(object sender, EventArgs e)
        {
            if (_canTapMenu)
            {
                return;
            }
            
            _canTapMenu = true;
            AppCenterUtils.TrackEvent("TopNavBar.OnTapMenu", new Dictionary<string, string>()
            {
                { "Navigation?.PushAsync", "new SideMenuPage()" }
            });
            await this.Navigation?.PushAsync(new SideMenuPage());
            _canTapMenu = false;
        }

        private async void OnTapBack(object sender, EventArgs e)
        {
            if (_isTappingBack)
            {
                return;
            }
            _isTappingBack = true;
            
            AppCenterUtils.TrackEvent("TopNavBar.OnTapBack");

            try
            {
                // The stack is changed only when ConfirmLeavePage returns false.
                if (!await BusinessLogic.SharedInstance().ConfirmLeavePage(currentDisplayedPage, false))
                {
                    if (currentDisplayedPage is ImmigrationListPage || currentDisplayedPage is AccommodationListPage || currentDisplayedPage is SchoolListPage)
                    {
                        // Takes the first NAFInfoPage and the first NAFWebViewPage on the stack,
                        // removes them, then pops. For example, [Home, NAFInfoPage,
                        // NAFWebViewPage, SchoolListPage] becomes [Home, SchoolListPage], and the
                        // pop lands on Home.
                        var firstPage = Navigation
                            ?.NavigationStack
                            ?.Where(pg => typeof(NAFInfoPage).Equals(pg?.GetType()))
                            .FirstOrDefault();

                        var firstPageSelection = Navigation
                            ?.NavigationStack
                            ?.Where(pg => typeof(NAFWebViewPage).Equals(pg?.GetType()))
                            .FirstOrDefault();

                        if (firstPage != null)
                        {
                            Navigation?.RemovePage(firstPage);
                        }

                        if (firstPageSelection != null)
                        {
                            Navigation?.RemovePage(firstPageSelection);
                        }
                        
                        await Navigation?.PopAsync();
                        // This return skips the reset at the end of the method, so the flag is
                        // cleared here.
                        _isTappingBack = false;
                        return;
                    }

                    if (currentDisplayedPage is MoveRoomFilePage)
                    {
                        // Pushed without animation before the stack is filtered.
                        await this.Navigation?.PushAsync(new MoveRoomSelectionPage(), false);

                        // The list holds every page of either type, including the page just
                        // pushed, and each one is removed before the pop.
                        var flowPage = Navigation?.NavigationStack
                            ?.Where(pg => typeof(MoveRoomSelectionPage).Equals(pg?.GetType()) || typeof(MoveRoomFilePage).Equals(pg?.GetType()))
                            .ToList();

                        if (flowPage?.Count > 0)
                        {
                            foreach (var pg in flowPage)
                            {
                                Navigation?.RemovePage(pg);
                            }    
                        }
                    }

                    await this.Navigation?.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // Errors go to the shared handler, and the flag below is still cleared so later
                // taps keep working.
                await Utils.Utils.HandleError(ex);
            }
            
            _isTappingBack = false;
        }
    }
}
