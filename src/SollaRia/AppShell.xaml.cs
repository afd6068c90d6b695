/*
 * Builds the app's shell: the constructor loads the XAML, hides the navigation bar, keeps the tab
 * bar named mainpage in a static field and registers routes for the intro, login and
 * forgot-password pages. On iOS, OnNavigating catches a reselection of the current tab while a
 * page is pushed and holds the navigation until a shared BusinessLogic confirmation finishes.
 * GetShellSections gives static access to the stored tab bar's sections, so an AppShell must be
 * constructed before it is called.
 */
using SollaRia.Helpers;
using SollaRia.Utils;
using SollaRia.ViewModels;
using SollaRia.Views;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SollaRia
{
    public partial class AppShell : Shell
    {
        /// <summary>
        /// Static so that GetShellSections can reach it without an instance; each new AppShell
        /// overwrites it.
        /// </summary>
        private static TabBar _tabBar;
        private bool canClose = false;

        /// <summary>
        /// AppShell Constructor
        /// </summary>
        public AppShell()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            _tabBar = mainpage;

            Routing.RegisterRoute("introPage", typeof(IntroCarousel));
            Routing.RegisterRoute("loginpage", typeof(LoginPage));
            Routing.RegisterRoute("forgetpasswordpage", typeof(ForgetPasswordPage));

            Routing.RegisterRoute("mainpage", typeof(AppShell));
        }

        /// <summary>
        /// on iOS, asks before leaving the open page when the current tab is selected again
        /// </summary>
        protected override async void OnNavigating(ShellNavigatingEventArgs args)
        {
            base.OnNavigating(args);

            try
            {
                if (Utils.Utils.IsIos)
                {
                    // More than one page on the stack means a page is pushed above the tab's root.
                    if (this.Navigation?.NavigationStack?.Count > 1)
                    {
                        // Matches reselecting the same tab: a section change whose current and
                        // target locations are equal and not null.
                        if (ShellNavigationSource.ShellSectionChanged.Equals(args.Source) 
                            && args.Current is not null
                            && args.Target is not null
                            && args.Current.Location is not null
                            && args.Target.Location is not null
                            && args.Current.Location.Equals(args.Target.Location))
                        {
                            Page _page = this.Navigation?.NavigationStack[this.Navigation.NavigationStack.Count - 1];
                            if (_page is not null)
                            {
                                // The deferral holds the navigation while the confirmation is
                                // awaited; the finally block completes it even if the call throws.
                                ShellNavigatingDeferral deferral = args.GetDeferral();
                                try
                                {
                                    bool canLeave = await Helpers.BusinessLogic.SharedInstance().ConfirmLeavePage(_page, true);
                                    // A true result cancels this shell navigation.
                                    if (canLeave) args.Cancel();
                                }
                                finally
                                {
                                    deferral.Complete();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // An async void method cannot pass exceptions to its caller, so any error is
                // handed to HandleError here.
                await Utils.Utils.HandleError(exc);
            }
        }

        /// <summary>
        /// return _tabBar.Items
        /// </summary>
        public static IList<ShellSection> GetShellSections()
        {
            // Throws NullReferenceException if no AppShell has been constructed yet.
            return _tabBar.Items;
        }
    }
}
