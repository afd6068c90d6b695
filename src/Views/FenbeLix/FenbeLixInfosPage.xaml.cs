/*
 * Sets up a Xamarin.Forms page whose navigation bar title joins the stored survey number with a
 * localized label, then binds a view model given navigation, dialog, popup and API services.
 */
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Services;
using SollaRia.ViewModels.FenbeLix;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.FenbeLix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FenbeLixInfosPage : ContentPage
	{
		private FenbeLixInfosViewModel viewModel;

		public FenbeLixInfosPage()
		{
			InitializeComponent();
			// Runs after InitializeComponent, because topNavBar is only created by the loaded
			// XAML.
			topNavBar.Init(this, true, Settings.SeletedFenbeLixSurveyNo + " - " + AppResource.FENBELIX_INFOS_INFOS, false);
			viewModel = new FenbeLixInfosViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new Services.RequestProvider.RequestProvider()));
			BindingContext = viewModel;
		}
	}
}
