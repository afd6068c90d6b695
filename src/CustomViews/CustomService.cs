/*
 * A reusable Xamarin.Forms view whose content is declared in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomService : ContentView
    {
        public CustomService()
        {
            // Builds the children declared in the XAML.
            InitializeComponent();
        }
    }
}
