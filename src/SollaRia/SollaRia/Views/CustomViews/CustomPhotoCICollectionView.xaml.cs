/*
 * A Xamarin.Forms content view whose layout comes from XAML compiled at build time; the
 * code-behind only loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.ListView.XForms;

namespace SollaRia.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomPhotoCICollectionView : ContentView
    {
        public CustomPhotoCICollectionView()
        {
            // Builds the elements declared in the XAML; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
