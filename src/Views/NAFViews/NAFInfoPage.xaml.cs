/*
 * Builds a content page that creates its own request provider and API service and hands them, with
 * navigation and dialog services, to a view model that becomes the binding context. When the
 * constructor gets a non-empty collection, it logs an event and passes the collection to the view
 * model. The page then picks its header title and main image from the stored setting id.
 */
using SollaRia.i18n;
using SollaRia.ViewModels.NAF;
using Syncfusion.ListView.XForms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SollaRia.Helpers;
using Xamarin.Essentials;
using Syncfusion.XForms.ComboBox;
using SollaRia.Services;
using Acr.UserDialogs;
using SollaRia.Utils;
using System.Collections.ObjectModel;
using SollaRia.Models.Zenvivan.Common.NAF;
using SollaRia.Utils.i18n;
using SollaRia.Services.RequestProvider;

namespace SollaRia.Views.NAFViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NAFInfoPage : ContentPage
    {
        NAFInfoViewModel viewModel;

        public NAFInfoPage(ObservableCollection<NafCDC> listOfNafCDC = null)
        {
            InitializeComponent();


            var requestProvider = new RequestProvider();
            var apiService = new ApiService(requestProvider);
            viewModel = new NAFInfoViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, apiService);
            BindingContext = viewModel;

            // A null or empty collection skips both the tracking event and the data load, so the
            // view model starts without preloaded items.
            if (listOfNafCDC != null && listOfNafCDC.Count > 0)
            {
                AppCenterUtils.TrackEvent("NAFInfoPage.NAFInfoPage LoadDataOnPage", null);
                viewModel.LoadDataOnPage(listOfNafCDC);
            }

            SetNavbar();

        }

        public void SetNavbar()
        {
            long pabnId = Settings.PabNId;
            // Shifts the stored id so id 2 maps to case 0; for example, id 5 gives index 3 and the
            // "School" header with the school image.
            var index = pabnId - 2;

            // Ids below 2 or above 8 fall outside 0..6 and get the service name with the
            // immigration image.
            if (index < 0 || index > 6)
            {
                topNavBar.Init(this, true, Settings.ServiceName);
                mainImg.Source = "immigration.png";
            }
            else
            {
                // Indexes 4 and 5 have no case of their own and reach default, which gives the
                // same result as the out-of-range branch.
                switch (index)
                {
                    // Indexes 0 to 2 (ids 2 to 4) all use the house image and differ only in their
                    // title.
                    case 0:
                        topNavBar.Init(this, true, "Moves");
                        mainImg.Source = "house.png";
                        break;
                    case 1:
                        topNavBar.Init(this, true, AppResource.ACCOMMODATION_INFO_ACCOMMODATION);
                        mainImg.Source = "house.png";
                        break;
                    case 2:
                        topNavBar.Init(this, true, "Travel");
                        mainImg.Source = "house.png";
                        break;
                    case 3:
                        topNavBar.Init(this, true, "School");
                        mainImg.Source = "school.png";
                        break;
                    case 6:
                        topNavBar.Init(this, true, "Departure");
                        mainImg.Source = "departure.png";
                        break;
                    default:
                        topNavBar.Init(this, true, Settings.ServiceName);
                        mainImg.Source = "immigration.png";
                        break;
                }
            }
        }
    }
}
