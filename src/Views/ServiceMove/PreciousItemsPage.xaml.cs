/*
 * Displays a page that hides the standard navigation bar, initializes its topNavBar control with a
 * localized resource string, and binds to a caller-supplied moves list view model.
 */
using SollaRia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SollaRia.i18n;

namespace SollaRia.Views.ServiceMove
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreciousItemsPage : ContentPage
    {
        MovesListViewModel viewModel;
        public PreciousItemsPage(MovesListViewModel VM)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            topNavBar.Init(this, true, AppResource.MOVE_VALORISATION_METHOD, false);
            viewModel = VM;
            // Binds to the passed instance rather than a new one, so the page reflects that view
            // model's state.
            this.BindingContext = viewModel;
        }
    }
}
