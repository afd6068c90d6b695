using SollaRia.Views.Cells;
using SollaRia.Views.Models;
using SollaRia.Views.Models.v1.Pax;
using SollaRia.Views.RestServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DepartureListPage : ContentPage
    {
        public DepartureListPage()
        {
            InitializeComponent();
        }
    }
}
