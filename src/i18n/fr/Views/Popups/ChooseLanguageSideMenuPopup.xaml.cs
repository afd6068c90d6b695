/*
 * A language-choice popup page that builds its own view model from the page's navigation, the
 * shared dialog instance and the popup navigation instance, binds to it, and hands it a
 * back-reference to this page.
 */
using SollaRia.Utils;
using SollaRia.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseLanguageSideMenuPopup : PopupPage
    {
        ChooseLanguageViewModel viewModel;
        public ChooseLanguageSideMenuPopup()
        {
            InitializeComponent();
            viewModel = new ChooseLanguageViewModel(Navigation, Acr.UserDialogs.UserDialogs.Instance, PopupNavigation.Instance);
            BindingContext = viewModel;

            // Set after binding so the view model can reach this popup.
            viewModel.CurrentPage = this;
        }

        public async void OnConfirmChangeLang(string selectedLang)
        {
            // Forwards the chosen language code unchanged, always passing false.
            viewModel.SetLang(selectedLang, false);
        }
    }
}
