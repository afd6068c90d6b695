/*
 * Popup page that hands its own navigation, the shared dialog service and the popup navigation
 * service to a calendar view model, then binds to it.
 */
using SollaRia.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class CalendarPopup : PopupPage
    {
        CalendarViewModel viewModel;

        public CalendarPopup()
        {
            InitializeComponent();

            viewModel = new CalendarViewModel(
                this.Navigation,
                Acr.UserDialogs.UserDialogs.Instance,
                Rg.Plugins.Popup.Services.PopupNavigation.Instance
            );
            // Set after InitializeComponent, so XAML bindings resolve once this view model is
            // assigned.
            BindingContext = viewModel;
        }
    }
}
