/*
 * A language-choice popup creates its view model with this page's navigation and the shared dialog
 * and popup services, binds to it, and forwards a selected language to it.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseLanguagePopup : PopupPage
    {
        private ViewModels.ChooseLanguageViewModel viewModel;
        public ChooseLanguagePopup()
        {
            InitializeComponent();
            viewModel = new ViewModels.ChooseLanguageViewModel(this.Navigation, UserDialogs.Instance, PopupNavigation.Instance);
            this.BindingContext = viewModel;
            // Set after BindingContext, giving the view model a reference to this page.
            viewModel.CurrentPage = this;
        }

        async public void OnConfirmChangeLang(string selectedLang)
        {
            // Delegates to the view model's SetLang, passing false as its second argument.
            viewModel.SetLang(selectedLang, false);
        }
    }
}
