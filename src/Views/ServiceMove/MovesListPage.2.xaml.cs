using SollaRia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceMove
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MovesListPage : ContentPage, MovesListViewModel.IHasSfListView
    {
        public MovesListPage()
        {
            InitializeComponent();
        }
    }
}
