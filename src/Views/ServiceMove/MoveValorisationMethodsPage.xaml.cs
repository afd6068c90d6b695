/*
 * Shows a Xamarin.Forms page bound to a MovesListViewModel supplied by the caller, hiding the
 * platform navigation bar in favour of a custom top bar titled from a localized resource.
 */
using SollaRia.i18n;
using SollaRia.Services;
using SollaRia.ViewModels;
using SollaRia.Views.NavBars;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;


namespace SollaRia.Views.ServiceMove
{
    public partial class MoveValorisationMethodsPage : ContentPage
    {
        private MovesListViewModel viewModel;

        public MoveValorisationMethodsPage(MovesListViewModel VM)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            topNavBar.Init(this, true, AppResource.MOVE_VALORISATION_METHOD, false);

            viewModel = VM;

            // Bindings in the XAML resolve against the caller's view model instance rather than a
            // new one.
            BindingContext = viewModel;

        }

        #region OVERRIDE

        /// <summary>
        /// Adds nothing beyond the base behaviour.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }


        #endregion
    }
}
