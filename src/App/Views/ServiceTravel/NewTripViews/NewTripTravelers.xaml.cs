/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.NewTripViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewTripTravelers : ContentView
    {
        public NewTripTravelers()
        {
            // Builds the XAML-declared controls; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
