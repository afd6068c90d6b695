/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SollaRia.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomOperation : ContentView
    {
        public CustomOperation()
        {
            // Loads the paired XAML; its named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
