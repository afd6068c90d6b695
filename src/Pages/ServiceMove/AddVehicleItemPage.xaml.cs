/*
 * Xamarin.Forms content page whose constructor just builds the layout declared in its XAML.
 */
using SollaRia.ViewModels.ServiceMove;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceMove
{
    public partial class AddVehicleItemPage : ContentPage
    {
        public AddVehicleItemPage()
        {
            // Creates the XAML-declared controls, so named elements are null until this runs.
            InitializeComponent();
        }
    }

}
