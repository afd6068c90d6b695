using Rg.Plugins.Popup.Services;
using SollaRia.Models.ServiceAccommodation.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SollaRia.Views.ServiceAccommodation.Properties.PopUps;
using Xamarin.Essentials;
using SollaRia.Enum;

namespace SollaRia.Views.ServiceAccommodation.Properties
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccommodationDetailsPage : ContentPage
    {
        public AccommodationDetailsPage()
        {
            InitializeComponent();
        }
    }
}
