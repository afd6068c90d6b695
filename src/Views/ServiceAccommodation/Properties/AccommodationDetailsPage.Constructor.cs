/*
 * Parameterless constructor of the accommodation details page; it only builds the controls defined
 * in the page's XAML.
 */
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using SollaRia.Enum;

namespace SollaRia.Views.ServiceAccommodation.Properties
{
    public partial class AccommodationDetailsPage : ContentPage
    {
        public AccommodationDetailsPage()
        {
            InitializeComponent();
        }
    }
}
