/*
 * Sets up a Xamarin.Forms page with no navigation bar, binds it to a LoginViewModel and passes the
 * email field's unfocus event on to that view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using SollaRia.ViewModels;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;

namespace SollaRia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForgetPasswordPage : ContentPage
	{
		public ForgetPasswordPage()
		{
			InitializeComponent();

			NavigationPage.SetHasNavigationBar(this, false);
			// Each page instance builds its own view model and ApiService.
			BindingContext = new LoginViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new RequestProvider()));
		}

		/// <summary>
		/// The cast throws InvalidCastException if BindingContext is later replaced with anything
		/// other than a LoginViewModel.
		/// </summary>
		void OnEmailUnfocused(object sender, FocusEventArgs e)
		{
			((LoginViewModel)BindingContext).OnEmailUnfocused(sender, e);
		}
	}
}
