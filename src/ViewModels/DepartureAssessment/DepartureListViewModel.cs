/*
 * Supplies a departure list screen with two fixed collections built in GetData: six departure
 * entries and three service entries. It also provides a filter toggle and a service selection. The
 * filter command flips IsFilterIconVisible and IsCloseIconVisible together, so only one of the two
 * icons shows at a time. The service command runs the same toggle and then records the tapped item
 * as SelectedService, so choosing a service also flips the icons back. Both commands use a boolean
 * flag, read by their CanExecute predicate, to block re-entry while they run.
 */
using Acr.UserDialogs;
using SollaRia.Models;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels
{
    public class DepartureListViewModel : BaseViewModel
    {
		#region Properties
        /// <summary>
        /// Starts as an empty collection and is replaced by a filled one in GetData, so bindings
        /// never see null.
        /// </summary>
        private ObservableCollection<FlyoutPageItem> _allDepartures = new ObservableCollection<FlyoutPageItem>();
        /// <summary>
        /// Starts opposite to _isCloseIconVisible, and OnTapFilter negates both on each call, so
        /// true/false becomes false/true after one tap and true/false again after the next.
        /// </summary>
        private bool _isFilterIconVisible = true;
        private bool _isCloseIconVisible = false;
        private ObservableCollection<FlyoutPageItem> _allServices = new ObservableCollection<FlyoutPageItem>();
        private bool _canTapFilterCommand = true;
        private bool _canTapServiceCommand = true;
        /// <summary>
        /// Holds a new empty item rather than null, so bindings to SelectedService have an object
        /// before any service is tapped.
        /// </summary>
        private FlyoutPageItem _selectedService = new FlyoutPageItem();

        /// <summary>
        /// Gets/Sets AllDepartures
        /// </summary>
        public ObservableCollection<FlyoutPageItem> AllDepartures
        {
            get { return _allDepartures; }
            set { SetProperty(ref _allDepartures, value); }
        }

        public bool IsFilterIconVisible
        {
            get { return _isFilterIconVisible; }
            set { SetProperty(ref _isFilterIconVisible, value); }
        }

        public bool IsCloseIconVisible
        {
            get { return _isCloseIconVisible; }
            set { SetProperty(ref _isCloseIconVisible, value); }
        }

        public ObservableCollection<FlyoutPageItem> AllServices
        {
            get { return _allServices; }
            set { SetProperty(ref _allServices, value); }
        }

        public ICommand OnTapFilterCommand { get; }
        private void CanInitiateOnTapFilter(bool value)
        {
            _canTapFilterCommand = value;
            ((Command)OnTapFilterCommand).ChangeCanExecute();
        }

        public ICommand OnTapServiceCommand { get; }
        private void CanInitiateOnTapService(bool value)
        {
            _canTapServiceCommand = value;
            ((Command)OnTapServiceCommand).ChangeCanExecute();
        }

        public FlyoutPageItem SelectedService
        {
            get { return _selectedService; }
            set { SetProperty(ref _selectedService, value); }
        }
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public DepartureListViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation)
        {
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            OnTapFilterCommand = new Command(() => OnTapFilter(),
          () => _canTapFilterCommand);
            // Command<FlyoutPageItem> passes the bound command parameter through as the tapped
            // service. The predicate ignores that parameter and checks only the flag.
            OnTapServiceCommand = new Command<FlyoutPageItem>(async (selectedService) => await OnTapService(selectedService), 
                (selectedService) => _canTapServiceCommand);
            GetData();
        }

        void OnTapFilter()
        {
            CanInitiateOnTapFilter(false);
            // Each flag is negated on its own rather than set from the other, so they stay
            // opposite only because their initial values differ.
            IsFilterIconVisible = !IsFilterIconVisible;
            IsCloseIconVisible = !IsCloseIconVisible;
            CanInitiateOnTapFilter(true);
        }

        void GetData()
        {
            // Assigns new collections through the setters instead of filling the initial ones, so
            // the replacement goes through SetProperty.
            AllDepartures = new ObservableCollection<FlyoutPageItem>();
            // Each entry carries its own display values. Entries with the completed icon use the
            // dark background, white text and a colored Status. Pending ones use a white
            // background, dark text, a gray border and a transparent Status.
            AllDepartures.Add(new FlyoutPageItem { IsOn = true, IsOff = true, Dt = new DateTime(2022, 08, 28, 13, 05, 00), Amount = 0.54, FirstName = "Accommodation", Title = "Entretien d'identification des besoins avec le collaborateur et validation des critères de recherche", IconSource = "completed.png", Status = "#E94041", BorderColor = "Transparent", BgColor="#1A1A1A", TextColor="#FFFFFF" });
            AllDepartures.Add(new FlyoutPageItem { IsOn = true, IsOff = true, Dt = new DateTime(2022, 08, 30, 13, 05, 00), Amount = 0.54, FirstName = "Bank Account", Title = "Entretien d'identification des besoins avec le collaborateur et validation des critères de recherche", IconSource = "pending.png", Status = "Transparent", BorderColor="#5B5E62", BgColor = "#FFFFFF", TextColor = "#1A1A1A" });
            AllDepartures.Add(new FlyoutPageItem { IsOn = true, IsOff = true, Dt = new DateTime(2022, 09, 03, 13, 05, 00), Amount = 0.54, FirstName = "School", Title = "Entretien d'identification des besoins avec le collaborateur et validation des critères de recherche", IconSource = "pending.png", Status = "Transparent", BorderColor = "#5B5E62", BgColor = "#FFFFFF", TextColor = "#1A1A1A" });
            AllDepartures.Add(new FlyoutPageItem { IsOn = true, IsOff = true, Dt = new DateTime(2022, 08, 28, 13, 05, 00), Amount = 0.54, FirstName = "Accommodation", Title = "Entretien d'identification des besoins avec le collaborateur et validation des critères de recherche", IconSource = "completed.png", Status = "#E94041", BorderColor = "Transparent", BgColor = "#1A1A1A", TextColor = "#FFFFFF" });
            AllDepartures.Add(new FlyoutPageItem { IsOn = true, IsOff = true, Dt = new DateTime(2022, 08, 30, 13, 05, 00), Amount = 0.54, FirstName = "Accommodation", Title = "Entretien d'identification des besoins avec le collaborateur et validation des critères de recherche", IconSource = "pending.png", Status = "Transparent", BorderColor = "#5B5E62", BgColor = "#FFFFFF", TextColor = "#1A1A1A" });
            AllDepartures.Add(new FlyoutPageItem { IsOn = true, IsOff = true, Dt = new DateTime(2022, 09, 03, 13, 05, 00), Amount = 0.54, FirstName = "Accommodation", Title = "Entretien d'identification des besoins avec le collaborateur et validation des critères de recherche", IconSource = "pending.png", Status = "Transparent", BorderColor = "#5B5E62", BgColor = "#FFFFFF", TextColor = "#1A1A1A" });

            AllServices = new ObservableCollection<FlyoutPageItem>();
            // All service entries start with IsOn false and alternate between white and dark
            // backgrounds, each with the opposite text color.
            AllServices.Add(new FlyoutPageItem { IsOn = false, Title = "Accommodation", BgColor = "#FFFFFF", TextColor="#1A1A1A" });
            AllServices.Add(new FlyoutPageItem { IsOn = false, Title = "Bank", BgColor = "#1A1A1A", TextColor = "#FFFFFF" });
            AllServices.Add(new FlyoutPageItem { IsOn = false, Title = "Travel", BgColor = "#FFFFFF", TextColor = "#1A1A1A" });
        }

        async System.Threading.Tasks.Task OnTapService(FlyoutPageItem selectedService)
        {
            // Nothing is awaited here, so the method finishes synchronously, and the
            // disable/enable pair brackets only these statements.
            CanInitiateOnTapService(false);
            // Runs the full filter toggle, which also briefly disables and re-enables
            // OnTapFilterCommand. Picking a service therefore flips the icons back: close visible
            // becomes filter visible again.
            OnTapFilter();
            SelectedService = selectedService;
            CanInitiateOnTapService(true);
        }
    }
}
