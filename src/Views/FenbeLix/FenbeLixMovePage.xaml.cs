/*
 * Sets up the move page: builds the XAML controls, titles the top bar with the selected survey
 * number, then binds a view model given navigation, dialog, popup and API services.
 */
using SollaRia.ViewModels.FenbeLix;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.FenbeLix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FenbeLixMovePage : ContentPage
    {
        FenbeLixMoveViewModel viewModel;

        public FenbeLixMovePage()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which assigns the topNavBar field from XAML.
            topNavBar.Init(this, true, Helpers.Settings.SeletedFenbeLixSurveyNo + " - " + i18n.AppResource.FENBELIX_MOVE_MOVE, false);

            viewModel = new FenbeLixMoveViewModel(Navigation, Acr.UserDialogs.UserDialogs.Instance, Rg.Plugins.Popup.Services.PopupNavigation.Instance, new Services.ApiService(new Services.RequestProvider.RequestProvider()));

            BindingContext = viewModel;


        }
    }
}
