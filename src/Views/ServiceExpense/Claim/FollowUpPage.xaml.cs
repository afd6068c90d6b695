/*
 * Shows the follow-up monitoring page for expense reports. The constructor builds the view, hides
 * the navigation bar, sets up the top bar, creates and binds a view model, and hands it the status
 * chip group. Data reloads each time the page appears, and chip selection changes are passed on to
 * the view model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SollaRia.Utils;
using SollaRia.ViewModels.ServiceExpense.Claim;
using SollaRia.ViewModels.ServiceExpense;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.i18n;
using Syncfusion.XForms.Buttons;

namespace SollaRia.Views.ServiceExpense.Claim
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FollowUpPage : ContentPage
    {
        FollowUpViewModel viewModel;

        public FollowUpPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            topNavBar.Init(this, true, AppResource.FOLLOW_UP_MONITORING_EXPENSE_RPT, false);

            viewModel = new FollowUpViewModel(Navigation, Acr.UserDialogs.UserDialogs.Instance, Rg.Plugins.Popup.Services.PopupNavigation.Instance, new SollaRia.Services.ApiService(new SollaRia.Services.RequestProvider.RequestProvider()));

            this.BindingContext = viewModel;

            // Must run after InitializeComponent, which assigns sfChipGrpStatus; before that the
            // view model would receive null.
            SetXNameToVM();
        }

        #region Binding

        protected override async void OnAppearing()
        {
            AppCenterUtils.TrackTriggerEvent(this, properties: null);
            base.OnAppearing();
            // Runs on every appearance, so returning to this page reloads its data.
            await viewModel.LoadData();
        }

        #endregion

        void SetXNameToVM()
        {
            viewModel.SfChipGrpStatus = sfChipGrpStatus;
        }

        void OnStatusSelectionChanged(object sender, Syncfusion.Buttons.XForms.SfChip.SelectionChangedEventArgs e)
        {
            // The event arguments are ignored; the view model reads the selection from the chip
            // group it was given.
            viewModel.OnStatusSelectionChanged();
        }
    }
}
