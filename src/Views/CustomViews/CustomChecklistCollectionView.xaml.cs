/*
 * A Xamarin.Forms content view whose layout is defined in its XAML and compiled ahead of time.
 */
namespace SollaRia.Views.CustomViews
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomChecklistCollectionView : ContentView
    {
        public CustomChecklistCollectionView()
        {
            // Builds the elements declared in the XAML, so it must run before any of them are
            // used.
            InitializeComponent();
        }

        void AllClicked(System.Object sender, System.EventArgs e)
        {
        }
    }
}
