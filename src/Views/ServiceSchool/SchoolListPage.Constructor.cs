/*
 * Constructs the school list page, a Xamarin.Forms page whose layout comes from XAML compiled at
 * build time.
 */
using SollaRia.ViewModels;
using SollaRia.ViewModels.ServiceSchool;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchoolListPage : ContentPage, SchoolListViewModel.IHasSfListView
    {
        public SchoolListPage()
        {
            // Must run before any named XAML control is used, because those fields stay null until
            // this call creates them.
            InitializeComponent();
        }
    }
}
