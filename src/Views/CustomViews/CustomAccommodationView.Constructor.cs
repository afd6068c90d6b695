/*
 * Content view whose constructor loads its XAML, compiled at build time.
 */
using SollaRia.Utils.i18n;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomAccommodationView : ContentView
	{
		public CustomAccommodationView ()
		{
			// Named XAML elements stay null until this call.
			InitializeComponent ();
		}
	}
}
