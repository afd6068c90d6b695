/*
 * Runs the travel home screen as three tappable tiles: new trip, previous demands and travellers.
 * The constructor fills AllCustomBlocks with these tiles. The tile command then picks a page by
 * comparing the tapped tile's label with the same localized strings used to build the tiles. The
 * command is disabled while a tracked navigation push runs and enabled again afterwards.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SollaRia.Utils;
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.i18n;
using SollaRia.Views;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;
using SollaRia.Models.Zenvivan.ServiceTravel;

namespace SollaRia.ViewModels.ServiceTravel
{
    public class TravelViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Filled once by the constructor; the view binds its tiles to this collection and passes
        /// the tapped Service back to the command.
        /// </summary>
        private ObservableCollection<Service> _allCustomBlocks = new ObservableCollection<Service>();
        public ObservableCollection<Service> AllCustomBlocks
        {
            get => _allCustomBlocks;
            set => SetProperty(ref _allCustomBlocks, value);
        }

        #endregion

        #region Commands

        public ICommand OnTapCustomBlockCommand { get; }
        bool _canTapCustomBlockCommand = true;
        private void CanInitiateOnTapCustomBlock(bool value)
        {
            _canTapCustomBlockCommand = value;
            ((Command)OnTapCustomBlockCommand).ChangeCanExecute();
        }
        #endregion

        public TravelViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation)
        {
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            
            PopulateCustomBlocks();

            // Each tap passes the tile's Service object, and its label decides where the user
            // goes.
            OnTapCustomBlockCommand = new Command<Service>(async (Service selectedCustomBlock)
                 => await OnTapCustomBlock(selectedCustomBlock),
                (Service selectedCustomBlock) => _canTapCustomBlockCommand);
        }

        #region Helpers


        async Task OnTapCustomBlock(Service selectedCustomBlock)
        {
            // Disabling before the awaited push keeps a double tap from pushing two pages.
            CanInitiateOnTapCustomBlock(false);

            string title = selectedCustomBlock.TPAB_CH_LIBELLE;

            // Dispatch compares the tile label with the resource strings set in
            // PopulateCustomBlocks, so a tile whose label matches no branch only toggles the
            // command off and on again.
            if (AppResource.TRAVEL_NEW_TRIP.Equals(title))
            {
                AppCenterUtils.TrackEvent($"{nameof(TravelViewModel)}.{nameof(OnTapNewTrip)}");

                await OnTapNewTrip();
            }
            else if (AppResource.TRAVEL_PREVIOUS_DEMANDS.Equals(title))
            {
                AppCenterUtils.TrackEvent($"{nameof(TravelViewModel)}.{nameof(OnTapPrevDemands)}");

                await OnTapPrevDemands();
            }
            else if (AppResource.TRAVEL_TRAVELER.Equals(title))
            {
                AppCenterUtils.TrackEvent($"{nameof(TravelViewModel)}.{nameof(OnTapTraveler)}");

                await OnTapTraveler();
            }

            CanInitiateOnTapCustomBlock(true);
        }

        async Task OnTapNewTrip()
        {
            // A fresh, empty Travel opens the trip page for a new entry, unlike the
            // previous-demands screen, which passes an existing trip.
            await Navigation?.PushAsync(new NewTripPage(new Travel(), "PAGE_TRAVEL"), false);
        }
        async Task OnTapPrevDemands()
        {
            await Navigation?.PushAsync(new PreviousDemandsPage(), false);
        }

        async Task OnTapTraveler()
        {
            await Navigation?.PushAsync(new TravellersPage(), false);
        }


        /// <summary>
        /// Tile order here is the display order. CachedImageSrc holds the image name for each tile,
        /// and each label must match one branch in OnTapCustomBlock.
        /// </summary>
        private void PopulateCustomBlocks()
        {
            AllCustomBlocks.Add(new Service
            {
                TPAB_CH_LIBELLE = AppResource.TRAVEL_NEW_TRIP,
                CachedImageSrc="new_trip"
            });
            AllCustomBlocks.Add(new Service
            {
                TPAB_CH_LIBELLE = AppResource.TRAVEL_PREVIOUS_DEMANDS,
                CachedImageSrc="prev_demands"
            });
            AllCustomBlocks.Add(new Service
            {
                TPAB_CH_LIBELLE=AppResource.TRAVEL_TRAVELER,
                CachedImageSrc="traveler"
            });
        }

        #endregion
    }
}
