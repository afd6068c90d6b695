/*
 * Builds the expenses screen by loading its XAML, giving the top bar a back button and localized
 * title, then creating a view model with this page's navigation and dialog services and binding
 * it.
 */
using Acr.UserDialogs;
using SollaRia.ViewModels.ServiceExpense;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SollaRia.Views.ServiceExpense
{
    public partial class ExpensesPage : ContentPage
    {
        #region Attributes

        private ExpensesViewModel viewModel;

        #endregion

        #region Constructors

        public ExpensesPage()
        {
            InitializeComponent();

            // topNavBar comes from the XAML, so this must follow InitializeComponent.
            topNavBar.Init(this, hasBackButton: true, title: i18n.AppResource.EXPENSES_EXPENSES);

            viewModel = new ExpensesViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance);
            BindingContext = viewModel;
        }

        #endregion

    }
}
