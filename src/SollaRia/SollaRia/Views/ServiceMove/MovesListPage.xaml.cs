/*
 * Builds a moves list page that hands itself to its MovesListViewModel, which can then fetch the
 * page's list control through getSFListView. When the page appears with no device chosen, it
 * selects the first entry in the device combobox.
 */
using SollaRia.Helpers;
using SollaRia.Models;
using SollaRia.Utils.i18n;
using SollaRia.ViewModels;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceMove
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MovesListPage : ContentPage, MovesListViewModel.IHasSfListView
    {

        ZxDevice selectedDevice = null;


        public MovesListPage()
        {
            InitializeComponent();

            // The view model receives this page as its IHasSfListView.
            BindingContext = this.BindingContext = new MovesListViewModel(this);

            ZenvivanHelper.Instance.FrameworkElement = this;
        }

       

        
        protected override void OnDisappearing()
        {
             
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (DevicesCombobox.SelectedItem == null)
            {
                DevicesCombobox.SelectedIndex = 0;
                // Stays null if the combobox is empty or its first item is not a ZxDevice.
                selectedDevice = DevicesCombobox.SelectedItem == null ? null : DevicesCombobox.SelectedItem as ZxDevice;
            }

        }

       
        public SfListView getSFListView()
        {
            return CardSfListView;
        }
    }
}
