using SollaRia.ViewModels.MovesListViewModel;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceMove
{
    public partial class MovesListPage : ContentPage, IHasSfListView
    {
    }
}
