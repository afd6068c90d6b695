/*
 * Code-behind for a Xamarin.Forms view whose layout and content come from its compiled XAML.
 */
using SollaRia.ViewModels;
using SollaRia.Views.NewTripViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.NewTripViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TripRecap : ContentView
	{
		public TripRecap()
		{
			// Builds the XAML-defined element tree; named elements stay null until this runs.
			InitializeComponent();
		}
	}

}
