using SollaRia.Utils.i18n;
using SollaRia.ViewModels.ServiceSchool;
using SollaRia.Views.CustomViews;
using Newtonsoft.Json;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SollaRia.Views
{
    public partial class SchoolListPage : ContentPage, SchoolListViewModel.IHasSfListView
    {

    }
}
