/*
 * Runs a five-step trip-request wizard and, when opened from the previous-demands page, a
 * read-only recap of an existing request. Step 1 checks the main traveller's title, name, phone,
 * email, transport mode and reason. Step 2 checks which travellers are ticked and their classes,
 * step 3 the route, dates and times, and step 4 the optional hotel; step 5 shows the recap, where
 * Save posts the Travel. OnTapNext validates the current step before moving on, and
 * UpdateMultiStepsUI then runs that step's entry work, which copies the Selected* properties and
 * travellers into the shared Travel object. In edit mode the constructor starts a background load
 * of titles, reasons, traveller details, the traveller list and countries.
 */
using Acr.UserDialogs;
using SollaRia.Enum;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan;
using SollaRia.Models.Zenvivan.ServiceTravel;
using SollaRia.Models.Zenvivan.ServiceTravel.Traveller;
using SollaRia.Models.Local;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views;
using SollaRia.Views.Popups;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using static SollaRia.Utils.PopupNavigationUtils;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace SollaRia.ViewModels.ServiceTravel.NewTripViews
{
    /// <summary>
    /// Bindable state for the wizard. Each public property goes through SetProperty, so assigning
    /// it notifies the bound page, but changing a member inside an object such as Travel does not.
    /// </summary>
    public class NewTripViewModel : BaseViewModel
    {
        /// <summary>
        /// One-based index of the shown step, handled by UpdateMultiStepsUI's cases 1 to 5.
        /// OnTapPrevious and OnTapNext change it by one without checking bounds; the Previous grid
        /// is hidden at step 1 and the Next grid at _lastStep.
        /// </summary>
        int _currentStep = 1;
        /// <summary>
        /// Save becomes visible, and Next is hidden, only when _currentStep equals this value.
        /// </summary>
        int _lastStep = 5;
        /// <summary>
        /// Compared with "PAGE_TRAVEL" (editable wizard with data loading) and
        /// "PAGE_PREVIOUS_DEMANDS" (recap of the passed Travel). Any other value shows neither the
        /// header, the footer nor the recap, and GetDataAsync loads nothing.
        /// </summary>
        string _previousPage = string.Empty;
        List<ArcaniaAirports> _orderedMitatorAirportsList = new List<ArcaniaAirports>();
        /// <summary>
        /// Rebuilt on each SetTravellersDetailsInTravel call with every ticked traveller of any
        /// type. setRecapPageValue then copies it into Travel.travelTravellers for the recap list.
        /// </summary>
        List<TravelTraveller> _travellersForRecap = new List<TravelTraveller>();
        string _name = string.Empty;
        /// <summary>
        /// These start values match case 1 of UpdateMultiStepsUI. The current step gets "#E94041",
        /// steps not yet reached get "#C4C4C4", and steps already passed get "#1A1A1A" once the
        /// wizard moves on.
        /// </summary>
        string _step1BgColor = "#E94041";
        string _step2BgColor = "#C4C4C4";
        string _step3BgColor = "#C4C4C4";
        string _step4BgColor = "#C4C4C4";
        string _step5BgColor = "#C4C4C4";
        string _step6BgColor = "#C4C4C4";
        bool _isStep1Visible = true;
        bool _isMainCommentVisible = true;
        bool _isGridNextVisible = true;
        TravelTraveller _mainTraveller = new TravelTraveller();
        ObservableCollection<ArcaniaTitles> _allMitatorTitles = new ObservableCollection<ArcaniaTitles>();
        ArcaniaTitles _selectedMitatorTitle = new ArcaniaTitles();
        ObservableCollection<TravelReason> _allTravelReasons = new ObservableCollection<TravelReason>();
        string _emailErrTxt = string.Empty;
        ObservableCollection<KeyValue> _transportModesList = new ObservableCollection<KeyValue>();
        KeyValue _selectedTransportMode = new KeyValue();
        TravelReason _selectedTravelReason = new TravelReason();
        ObservableCollection<TravelTraveller> _allTravellers = new ObservableCollection<TravelTraveller>();
        ObservableCollection<KeyValue> _allClasses = new ObservableCollection<KeyValue>();
        ObservableCollection<PA_LIST_OF_COUNTRIES_TRAD> _allMitatorCountries = new ObservableCollection<PA_LIST_OF_COUNTRIES_TRAD>();
        PA_LIST_OF_COUNTRIES_TRAD _selectedDepartureCountry = new PA_LIST_OF_COUNTRIES_TRAD();
        ObservableCollection<ArcaniaAirports> _allDepartureMitatorAirports = new ObservableCollection<ArcaniaAirports>();
        ArcaniaAirports _selectedDepartureAirport = new ArcaniaAirports();
        PA_LIST_OF_COUNTRIES_TRAD _selectedDestinationCountry = new PA_LIST_OF_COUNTRIES_TRAD();
        ObservableCollection<ArcaniaAirports> _allDestinationMitatorAirports = new ObservableCollection<ArcaniaAirports>();
        ArcaniaAirports _selectedDestinationAirport = new ArcaniaAirports();
        ObservableCollection<KeyValue> _allTimes = new ObservableCollection<KeyValue>();
        KeyValue _selectedDepartureTime = new KeyValue();
        /// <summary>
        /// Lower bound for the return date. SetTRA_DT_RETOUR_MinDT sets it to Travel.TRA_DT_DEPART
        /// when the departure date loses focus or round trip is switched on.
        /// </summary>
        DateTime _tRA_DT_RETOUR_MinDT = DateTime.Now;
        KeyValue _selectedReturnTime = new KeyValue();
        PA_LIST_OF_COUNTRIES_TRAD _selectedHotelCountry = new PA_LIST_OF_COUNTRIES_TRAD();
        bool _isRecapLabelVisible = true;
        string _code = string.Empty;
        bool _isTRA_CH_CODE_visible = true;
        /// <summary>
        /// Main traveller's own details from InfoTraveller. The step 1 name, phone and email checks
        /// read this object, and SetTravellersDetailsInTravel copies its email and phone onto the
        /// ticked "main" entry of AllTravellers.
        /// </summary>
        TravelTraveller _traveller = new TravelTraveller();
        string _airportSrc = string.Empty;
        string _airportDest = string.Empty;
        bool _isCommentsEnabled = true;
        bool _canTapPreviousCommand = true;
        bool _canTapNextCommand = true;
        bool _canTapSaveCommand = true;
        bool _canTapTravelerCommand = true;
        bool _canTapRoundTripCommand = true;
        bool _canTapAccommodationInDestCommand = true;
        IApiService _apiService;
        bool _isHeaderVisible;
        bool _isStepTravelersVisible;
        bool _isStepTravelVisible;
        bool _isStepAccomodationlVisible;
        bool _isRecapVisible;
        bool _isFooterVisible;
        bool _isGridPrevVisible;
        bool _isSaveVisible;
        bool _isTIT_N_IDInvalid;
        bool _isTransportModeInvalid;
        bool _isTravelReasonInvalid;
        bool _isFAM_CH_NOMInvalid;
        bool _isFAM_CH_PRENOMInvalid;
        bool _isFAM_CH_TELInvalid;
        bool _isFAM_CH_EMAILInvalid;
        TravelTraveller _travelTravellerInfo = new TravelTraveller();
        Travel _travel = new Travel();
        /// <summary>
        /// Sum of (Height + 8) over AllTravellers, computed by SetTravellersListHeight. It is bound
        /// as the traveller list height, and expanding a traveller changes it.
        /// </summary>
        double _allTravelersHeight;
        bool _isPA_CH_CODE_DEPARTInvalid;
        bool _isTRA_CH_DEPART_VILLEInvalid;
        bool _isTRA_CH_DEPART_AEROPORTInvalid;
        bool _isPA_CH_CODE_DESTINATIONInvalid;
        bool _isTRA_CH_DESTINATION_VILLEInvalid;
        bool _isTRA_CH_DESTINATION_AEROPORTInvalid;
        bool _isTRA_DT_DEPARTInvalid;
        bool _isTRA_CH_HORAIRE_DEPARTInvalid;
        bool _isTRA_DT_RETOURInvalid;
        bool _isTRA_CH_HORAIRE_RETOURInvalid;
        bool _areAirportsVisible;
        /// <summary>
        /// Set by the view's toggle. When true, step 3 also requires the return date and time.
        /// UIToObj writes it to Travel.TRA_CH_AR as "true" or "false", and when it is false UIToObj
        /// clears the return fields.
        /// </summary>
        bool _isRoundTrip;
        /// <summary>
        /// When true, step 4 requires the hotel country, city and date, and SetAccommodationValues
        /// fills the country and city from the destination.
        /// </summary>
        bool _isTRA_CH_HOTEL;
        bool _isPA_CH_CODE_HOTELInvalid;
        bool _isTRA_CH_HOTEL_VILLEInvalid;
        bool _isTRA_DT_HOTELInvalid;
        int listheight;
        /// <summary>
        /// Passed to ConfirmationPopup by LeavePg.
        /// </summary>
        public Page CurrentPage;
        /// <summary>
        /// UpdateMultiStepsUI calls ScrollToAsync on this after every step change, so it must be
        /// assigned before Next or Previous is first used; otherwise that call throws a
        /// NullReferenceException.
        /// </summary>
        public ScrollView NewTripScrollView;

        public TravelTraveller TravelTravellerInfo
        {
            get { return _travelTravellerInfo; }
            set { SetProperty(ref _travelTravellerInfo, value); }
        }

        /// <summary>
        /// Request being built. Many methods change its members and then call
        /// OnPropertyChanged(nameof(Travel)) themselves, because such changes do not pass through
        /// this setter.
        /// </summary>
        public Travel Travel
        {
            get { return _travel; }
            set { SetProperty(ref _travel, value); }
        }

        public bool IsHeaderVisible
        {
            get { return _isHeaderVisible; }
            set { SetProperty(ref _isHeaderVisible, value); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Step1BgColor
        {
            get { return _step1BgColor; }
            set { SetProperty(ref _step1BgColor, value); }
        }

        public string Step2BgColor
        {
            get { return _step2BgColor; }
            set { SetProperty(ref _step2BgColor, value); }
        }

        public string Step3BgColor
        {
            get { return _step3BgColor; }
            set { SetProperty(ref _step3BgColor, value); }
        }

        public string Step4BgColor
        {
            get { return _step4BgColor; }
            set { SetProperty(ref _step4BgColor, value); }
        }

        public string Step5BgColor
        {
            get { return _step5BgColor; }
            set { SetProperty(ref _step5BgColor, value); }
        }

        public string Step6BgColor
        {
            get { return _step6BgColor; }
            set { SetProperty(ref _step6BgColor, value); }
        }

        public bool IsStep1Visible
        {
            get { return _isStep1Visible; }
            set { SetProperty(ref _isStep1Visible, value); }
        }

        public bool IsStepTravelersVisible
        {
            get { return _isStepTravelersVisible; }
            set { SetProperty(ref _isStepTravelersVisible, value); }
        }

        public bool IsStepTravelVisible
        {
            get { return _isStepTravelVisible; }
            set { SetProperty(ref _isStepTravelVisible, value); }
        }

        public bool IsStepAccomodationlVisible
        {
            get { return _isStepAccomodationlVisible; }
            set { SetProperty(ref _isStepAccomodationlVisible, value); }
        }

        public bool IsRecapVisible
        {
            get { return _isRecapVisible; }
            set { SetProperty(ref _isRecapVisible, value); }
        }

        public bool IsMainCommentVisible
        {
            get { return _isMainCommentVisible; }
            set { SetProperty(ref _isMainCommentVisible, value); }
        }

        public bool IsFooterVisible
        {
            get { return _isFooterVisible; }
            set { SetProperty(ref _isFooterVisible, value); }
        }

        public bool IsGridPrevVisible
        {
            get { return _isGridPrevVisible; }
            set { SetProperty(ref _isGridPrevVisible, value); }
        }

        public bool IsGridNextVisible
        {
            get { return _isGridNextVisible; }
            set { SetProperty(ref _isGridNextVisible, value); }
        }

        public bool IsSaveVisible
        {
            get { return _isSaveVisible; }
            set { SetProperty(ref _isSaveVisible, value); }
        }

        public TravelTraveller MainTraveller
        {
            get { return _mainTraveller; }
            set { SetProperty(ref _mainTraveller, value); }
        }

        public bool IsTIT_N_IDInvalid
        {
            get { return _isTIT_N_IDInvalid; }
            set { SetProperty(ref _isTIT_N_IDInvalid, value); }
        }

        public bool IsTransportModeInvalid
        {
            get { return _isTransportModeInvalid; }
            set { SetProperty(ref _isTransportModeInvalid, value); }
        }

        public bool IsTravelReasonInvalid
        {
            get { return _isTravelReasonInvalid; }
            set { SetProperty(ref _isTravelReasonInvalid, value); }
        }

        public ObservableCollection<ArcaniaTitles> AllMitatorTitles
        {
            get { return _allMitatorTitles; }
            set { SetProperty(ref _allMitatorTitles, value); }
        }

        public ArcaniaTitles SelectedMitatorTitle
        {
            get { return _selectedMitatorTitle; }
            set { SetProperty(ref _selectedMitatorTitle, value); }
        }

        public ObservableCollection<TravelReason> AllTravelReasons
        {
            get { return _allTravelReasons; }
            set { SetProperty(ref _allTravelReasons, value); }
        }

        public bool IsFAM_CH_NOMInvalid
        {
            get { return _isFAM_CH_NOMInvalid; }
            set { SetProperty(ref _isFAM_CH_NOMInvalid, value); }
        }

        public bool IsFAM_CH_PRENOMInvalid
        {
            get { return _isFAM_CH_PRENOMInvalid; }
            set { SetProperty(ref _isFAM_CH_PRENOMInvalid, value); }
        }

        public bool IsFAM_CH_TELInvalid
        {
            get { return _isFAM_CH_TELInvalid; }
            set { SetProperty(ref _isFAM_CH_TELInvalid, value); }
        }

        public bool IsFAM_CH_EMAILInvalid
        {
            get { return _isFAM_CH_EMAILInvalid; }
            set { SetProperty(ref _isFAM_CH_EMAILInvalid, value); }
        }

        public string EmailErrTxt
        {
            get { return _emailErrTxt; }
            set { SetProperty(ref _emailErrTxt, value); }
        }

        public ObservableCollection<KeyValue> AllTransportModes
        {
            get { return _transportModesList; }
            set { SetProperty(ref _transportModesList, value); }
        }

        public KeyValue SelectedTransportMode
        {
            get { return _selectedTransportMode; }
            set { SetProperty(ref _selectedTransportMode, value); }
        }

        public TravelReason SelectedTravelReason
        {
            get { return _selectedTravelReason; }
            set { SetProperty(ref _selectedTravelReason, value); }
        }

        /// <summary>
        /// Bound height of the step 2 traveller list, recomputed whenever a traveller is expanded
        /// or the list is loaded.
        /// </summary>
        public double AllTravelersHeight
        {
            get { return _allTravelersHeight; }
            set { SetProperty(ref _allTravelersHeight, value); }
        }

        public ObservableCollection<TravelTraveller> AllTravellers
        {
            get { return _allTravellers; }
            set { SetProperty(ref _allTravellers, value); }
        }

        public ObservableCollection<KeyValue> AllClasses
        {
            get { return _allClasses; }
            set { SetProperty(ref _allClasses, value); }
        }

        public bool IsPA_CH_CODE_DEPARTInvalid
        {
            get { return _isPA_CH_CODE_DEPARTInvalid; }
            set { SetProperty(ref _isPA_CH_CODE_DEPARTInvalid, value); }
        }

        public bool IsTRA_CH_DEPART_VILLEInvalid
        {
            get { return _isTRA_CH_DEPART_VILLEInvalid; }
            set { SetProperty(ref _isTRA_CH_DEPART_VILLEInvalid, value); }
        }

        public bool IsTRA_CH_DEPART_AEROPORTInvalid
        {
            get { return _isTRA_CH_DEPART_AEROPORTInvalid; }
            set { SetProperty(ref _isTRA_CH_DEPART_AEROPORTInvalid, value); }
        }

        public bool IsPA_CH_CODE_DESTINATIONInvalid
        {
            get { return _isPA_CH_CODE_DESTINATIONInvalid; }
            set { SetProperty(ref _isPA_CH_CODE_DESTINATIONInvalid, value); }
        }

        public bool IsTRA_CH_DESTINATION_VILLEInvalid
        {
            get { return _isTRA_CH_DESTINATION_VILLEInvalid; }
            set { SetProperty(ref _isTRA_CH_DESTINATION_VILLEInvalid, value); }
        }

        public bool IsTRA_CH_DESTINATION_AEROPORTInvalid
        {
            get { return _isTRA_CH_DESTINATION_AEROPORTInvalid; }
            set { SetProperty(ref _isTRA_CH_DESTINATION_AEROPORTInvalid, value); }
        }

        public bool IsTRA_DT_DEPARTInvalid
        {
            get { return _isTRA_DT_DEPARTInvalid; }
            set { SetProperty(ref _isTRA_DT_DEPARTInvalid, value); }
        }

        public bool IsTRA_CH_HORAIRE_DEPARTInvalid
        {
            get { return _isTRA_CH_HORAIRE_DEPARTInvalid; }
            set { SetProperty(ref _isTRA_CH_HORAIRE_DEPARTInvalid, value); }
        }

        public bool IsTRA_DT_RETOURInvalid
        {
            get { return _isTRA_DT_RETOURInvalid; }
            set { SetProperty(ref _isTRA_DT_RETOURInvalid, value); }
        }

        public bool IsTRA_CH_HORAIRE_RETOURInvalid
        {
            get { return _isTRA_CH_HORAIRE_RETOURInvalid; }
            set { SetProperty(ref _isTRA_CH_HORAIRE_RETOURInvalid, value); }
        }

        public ObservableCollection<PA_LIST_OF_COUNTRIES_TRAD> AllMitatorCountries
        {
            get { return _allMitatorCountries; }
            set { SetProperty(ref _allMitatorCountries, value); }
        }

        public bool AreAirportsVisible
        {
            get { return _areAirportsVisible; }
            set { SetProperty(ref _areAirportsVisible, value); }
        }

        public PA_LIST_OF_COUNTRIES_TRAD SelectedDepartureCountry
        {
            get { return _selectedDepartureCountry; }
            set { SetProperty(ref _selectedDepartureCountry, value); }
        }

        public ObservableCollection<ArcaniaAirports> AllDepartureMitatorAirports
        {
            get { return _allDepartureMitatorAirports; }
            set { SetProperty(ref _allDepartureMitatorAirports, value); }
        }

        public ArcaniaAirports SelectedDepartureAirport
        {
            get { return _selectedDepartureAirport; }
            set { SetProperty(ref _selectedDepartureAirport, value); }
        }

        public PA_LIST_OF_COUNTRIES_TRAD SelectedDestinationCountry
        {
            get { return _selectedDestinationCountry; }
            set { SetProperty(ref _selectedDestinationCountry, value); }
        }

        public ObservableCollection<ArcaniaAirports> AllDestinationMitatorAirports
        {
            get { return _allDestinationMitatorAirports; }
            set { SetProperty(ref _allDestinationMitatorAirports, value); }
        }

        public ArcaniaAirports SelectedDestinationAirport
        {
            get { return _selectedDestinationAirport; }
            set { SetProperty(ref _selectedDestinationAirport, value); }
        }

        public ObservableCollection<KeyValue> AllTimes
        {
            get { return _allTimes; }
            set { SetProperty(ref _allTimes, value); }
        }

        public KeyValue SelectedDepartureTime
        {
            get { return _selectedDepartureTime; }
            set { SetProperty(ref _selectedDepartureTime, value); }
        }

        public DateTime TRA_DT_RETOUR_MinDT
        {
            get { return _tRA_DT_RETOUR_MinDT; }
            set { SetProperty(ref _tRA_DT_RETOUR_MinDT, value); }
        }

        public KeyValue SelectedReturnTime
        {
            get { return _selectedReturnTime; }
            set { SetProperty(ref _selectedReturnTime, value); }
        }

        public bool IsRoundTrip
        {
            get { return _isRoundTrip; }
            set { SetProperty(ref _isRoundTrip, value); }
        }

        public PA_LIST_OF_COUNTRIES_TRAD SelectedHotelCountry
        {
            get { return _selectedHotelCountry; }
            set { SetProperty(ref _selectedHotelCountry, value); }
        }

        public bool IsTRA_CH_HOTEL
        {
            get { return _isTRA_CH_HOTEL; }
            set { SetProperty(ref _isTRA_CH_HOTEL, value); }
        }

        public bool IsPA_CH_CODE_HOTELInvalid
        {
            get { return _isPA_CH_CODE_HOTELInvalid; }
            set { SetProperty(ref _isPA_CH_CODE_HOTELInvalid, value); }
        }

        public bool IsTRA_CH_HOTEL_VILLEInvalid
        {
            get { return _isTRA_CH_HOTEL_VILLEInvalid; }
            set { SetProperty(ref _isTRA_CH_HOTEL_VILLEInvalid, value); }
        }

        public bool IsTRA_DT_HOTELInvalid
        {
            get { return _isTRA_DT_HOTELInvalid; }
            set { SetProperty(ref _isTRA_DT_HOTELInvalid, value); }
        }

        public bool IsRecapLabelVisible
        {
            get { return _isRecapLabelVisible; }
            set { SetProperty(ref _isRecapLabelVisible, value); }
        }

        public string Code
        {
            get { return _code; }
            set { SetProperty(ref _code, value); }
        }

        public bool IsTRA_CH_CODE_visible
        {
            get { return _isTRA_CH_CODE_visible; }
            set { SetProperty(ref _isTRA_CH_CODE_visible, value); }
        }

        public TravelTraveller Traveller
        {
            get { return _traveller; }
            set { SetProperty(ref _traveller, value); }
        }

        /// <summary>
        /// Height of the recap traveller list: 35 per traveller, set by
        /// SetHeightForTripRecapTravellers.
        /// </summary>
        public int ListHeightD
        {
            get { return listheight; }
            set { SetProperty(ref listheight, value); }
        }

        public string AirportSrc
        {
            get { return _airportSrc; }
            set { SetProperty(ref _airportSrc, value); }
        }

        public string AirportDest
        {
            get { return _airportDest; }
            set { SetProperty(ref _airportDest, value); }
        }

        public bool IsCommentsEnabled
        {
            get { return _isCommentsEnabled; }
            set { SetProperty(ref _isCommentsEnabled, value); }
        }

        public ICommand OnTapPreviousCommand { get; }
        /// <summary>
        /// Stores the flag that the command's canExecute lambda returns, then calls
        /// ChangeCanExecute so bound controls re-query it. Each tap handler passes false on entry
        /// and true on exit, which blocks a second tap while the first one is still awaiting. The
        /// other CanInitiate methods follow the same pattern.
        /// </summary>
        private void CanInitiateOnTapPrevious(bool value)
        {
            _canTapPreviousCommand = value;
            ((Command)OnTapPreviousCommand).ChangeCanExecute();
        }

        public ICommand OnTapNextCommand { get; }
        private void CanInitiateOnTapNext(bool value)
        {
            _canTapNextCommand = value;
            ((Command)OnTapNextCommand).ChangeCanExecute();
        }

        public ICommand OnTapSaveCommand { get; }
        private void CanInitiateOnTapSave(bool value)
        {
            _canTapSaveCommand = value;
            ((Command)OnTapSaveCommand).ChangeCanExecute();
        }

        public ICommand OnTapTravelerCommand { get; }
        private void CanInitiateOnTapTraveler(bool value)
        {
            _canTapTravelerCommand = value;
            ((Command)OnTapTravelerCommand).ChangeCanExecute();
        }

        public ICommand OnTapRoundTripCommand { get; }
        private void CanInitiateOnTapRoundTrip(bool value)
        {
            _canTapRoundTripCommand = value;
            ((Command)OnTapRoundTripCommand).ChangeCanExecute();
        }

        public ICommand OnTapAccommodationInDestCommand { get; }
        private void CanInitiateOnTapAccommodationInDest(bool value)
        {
            _canTapAccommodationInDestCommand = value;
            ((Command)OnTapAccommodationInDestCommand).ChangeCanExecute();
        }

        /// <summary>
        /// Selects the mode from previousPage. A travel argument is used only for
        /// "PAGE_PREVIOUS_DEMANDS"; otherwise Travel stays the fresh instance from its field
        /// initializer.
        /// </summary>
        public NewTripViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService, string previousPage, Travel travel)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            _previousPage = previousPage;

            // In recap mode the passed Travel is adopted first, because SetSelectedClassIn and
            // SetFieldsVisibility both read from it.
            if ("PAGE_PREVIOUS_DEMANDS".Equals(previousPage))
            {
                Travel = travel;
                SetSelectedClassIn();
                SetFieldsVisibility();
            }
            else
            {
                Traveller = new TravelTraveller();
            }

            // Runs after _previousPage is stored, since every flag set here compares against it.
            SetIsVisible();
            // Comments are editable, and the recap label is shown, only in the editable wizard.
            IsCommentsEnabled = "PAGE_TRAVEL".Equals(_previousPage);
            IsRecapLabelVisible = "PAGE_TRAVEL".Equals(_previousPage);

            OnTapPreviousCommand = new Command(async () => await OnTapPrevious(), () => _canTapPreviousCommand);
            OnTapNextCommand = new Command(() => OnTapNext(), () => _canTapNextCommand);
            OnTapSaveCommand = new Command(async () => await OnTapSave(), () => _canTapSaveCommand);
            // Generic command, so the tapped list item arrives as the parameter. Its canExecute
            // ignores that item and returns only the shared flag.
            OnTapTravelerCommand = new Command<TravelTraveller>((TravelTraveller selectedTraveller) => OnTapTraveler(selectedTraveller), (TravelTraveller selectedTraveller) => _canTapTravelerCommand);
            OnTapRoundTripCommand = new Command(async () => await OnTapRoundTrip(), () => _canTapRoundTripCommand);
            OnTapAccommodationInDestCommand = new Command(async () => await OnTapAccommodationInDest(), () => _canTapAccommodationInDestCommand);

            // Fills the fixed pick lists synchronously, then starts the API load without awaiting
            // it. The constructor therefore returns before titles, reasons, travellers or
            // countries arrive.
            GetData();
        }

        /// <summary>
        /// Toggles whether a traveller is taking part. Only items whose showTraveller is true are
        /// validated in step 2 and copied into Travel. The traveller must be an item of
        /// AllTravellers, because its index is used to write it back.
        /// </summary>
        private void OnTapTraveler(TravelTraveller selectedTraveller)
        {
            CanInitiateOnTapTraveler(false);
            AppCenterUtils.TrackEvent("NewTripViewModel.OnTapTraveler", new Dictionary<string, string>
            {
                { "selectedTraveller?.FAMC_N_ID", selectedTraveller?.FAMC_N_ID.ToString() },
                { "selectedTraveller?.FAME_N_ID", selectedTraveller?.FAME_N_ID.ToString() }
            });

            // Disabled travellers cannot be toggled; the command is simply re-enabled.
            if (selectedTraveller.isEnabled)
            {
                selectedTraveller.showTraveller = !selectedTraveller.showTraveller;

                // The height is recomputed on the main-thread queue, so it reflects the new
                // showTraveller value and the item's Height at the time the queued call runs.
                Device.BeginInvokeOnMainThread(() =>
                {
                    SetTravellersListHeight();
                });

                // Writing the same object back at its own index makes the ObservableCollection
                // raise a Replace change, which makes the list redraw the item in its new expanded
                // or collapsed state.
                var currentTravellerIndex = AllTravellers.IndexOf(selectedTraveller);
                AllTravellers[currentTravellerIndex] = selectedTraveller;
                OnPropertyChanged(nameof(AllTravellers));
            }

            CanInitiateOnTapTraveler(true);
        }

        /// <summary>
        /// Expects SetAllStepsNotDone to have hidden every panel first; each case shows only its
        /// own panel. For example, entering step 3 colours steps 1 and 2 "#1A1A1A", step 3
        /// "#E94041" and steps 4 and 5 "#C4C4C4", then copies the ticked travellers into Travel.
        /// </summary>
        private async Task UpdateMultiStepsUI()
        {
            switch (_currentStep)
            {
                case 1:
                    Step1BgColor = "#E94041";
                    Step2BgColor = "#C4C4C4";
                    Step3BgColor = "#C4C4C4";
                    Step4BgColor = "#C4C4C4";
                    Step5BgColor = "#C4C4C4";

                    IsStep1Visible = true;
                    IsMainCommentVisible = true;
                    break;
                case 2:
                    Step1BgColor = "#1A1A1A";
                    Step2BgColor = "#E94041";
                    Step3BgColor = "#C4C4C4";
                    Step4BgColor = "#C4C4C4";
                    Step5BgColor = "#C4C4C4";

                    IsStepTravelersVisible = true;
                    IsMainCommentVisible = true;

                    SetTravellersListHeight();
                    break;
                case 3:
                    Step1BgColor = "#1A1A1A";
                    Step2BgColor = "#1A1A1A";
                    Step3BgColor = "#E94041";
                    Step4BgColor = "#C4C4C4";
                    Step5BgColor = "#C4C4C4";

                    IsStepTravelVisible = true;
                    IsMainCommentVisible = true;

                    // Runs after step 2 has passed validation, so the ticked travellers and their
                    // class selections are final when they are copied into Travel.
                    await SetTravellersDetailsInTravel();

                    break;
                case 4:
                    Step1BgColor = "#1A1A1A";
                    Step2BgColor = "#1A1A1A";
                    Step3BgColor = "#1A1A1A";
                    Step4BgColor = "#E94041";
                    Step5BgColor = "#C4C4C4";

                    IsStepAccomodationlVisible = true;
                    IsMainCommentVisible = true;

                    // Prefills or clears the hotel fields according to IsTRA_CH_HOTEL each time
                    // step 4 is entered, including when coming back from step 5.
                    await SetAccommodationValues();
                    break;
                case 5:
                    Step1BgColor = "#1A1A1A";
                    Step2BgColor = "#1A1A1A";
                    Step3BgColor = "#1A1A1A";
                    Step4BgColor = "#1A1A1A";
                    Step5BgColor = "#E94041";

                    IsRecapVisible = true;
                    IsMainCommentVisible = false;

                    // UIToObj must run before setRecapPageValue, because SetTravelMotif looks up
                    // Travel.TRA_N_MOTIF, which UIToObj has just copied from SelectedTravelReason.
                    await UIToObj();
                    setRecapPageValue();
                    break;
                default:
                    break;
            }

            // With _lastStep = 5: at step 1 only Next shows; at steps 2 to 4 Previous and Next
            // show; at step 5 Previous and Save show.
            IsGridPrevVisible = _currentStep != 1;
            IsGridNextVisible = _currentStep != _lastStep;
            IsSaveVisible = _currentStep == _lastStep;
            await NewTripScrollView.ScrollToAsync(0, 0, false);
        }

        /// <summary>
        /// Adds 8 to each traveller's Height. For example, two travellers of heights 60 and 120
        /// give 68 + 128 = 196. An empty list gives 0.
        /// </summary>
        private void SetTravellersListHeight()
        {
            double newHeight = 0;
            var travellers = AllTravellers;
            foreach (TravelTraveller traveller in travellers)
            {
                newHeight += (traveller.Height + 8);
            }

            AllTravelersHeight = newHeight;
        }

        /// <summary>
        /// Opens the loading dialog but never closes it; OnTapNext calls HideLoading after this
        /// returns, on both outcomes. Each step has its own rule set, and steps other than 1 to 4
        /// always pass.
        /// </summary>
        private async Task<bool> ValidateRequiredFields()
        {
            Dialogs?.ShowLoading(AppResource.LOADING_MSG);
            if (_currentStep == 1)
            {
                // The short-circuit test stops at the first failure. The block then re-runs every
                // validator so that all invalid fields get their flag at once.
                // ValidateFAM_CH_EMAIL also sets EmailErrTxt as a side effect.
                if (!ValidateFAM_CH_PRENOM() || !ValidateFAM_CH_TEL() || !ValidateFAM_CH_EMAIL() ||
                    !ValidateTransportMode() || !ValidateTravelReason() || !ValidateFAM_CH_NOM() || !ValidateTIT_N_ID())
                {
                    IsTIT_N_IDInvalid = !ValidateTIT_N_ID();
                    IsFAM_CH_NOMInvalid = !ValidateFAM_CH_NOM();
                    IsFAM_CH_PRENOMInvalid = !ValidateFAM_CH_PRENOM();
                    IsFAM_CH_TELInvalid = !ValidateFAM_CH_TEL();
                    IsFAM_CH_EMAILInvalid = !ValidateFAM_CH_EMAIL();
                    IsTransportModeInvalid = !ValidateTransportMode();
                    IsTravelReasonInvalid = !ValidateTravelReason();

                    return false;
                }
                return true;
            }
            else if (_currentStep == 2)
            {
                // Step 2 needs at least one ticked traveller, then both classes for every ticked
                // one; unticked travellers pass both class checks. The first failure shows a
                // single popup and returns false.
                if (!ValidateAtleastOneTravellerSelected())
                {
                    AppCenterUtils.TrackEvent("NewTripViewModel.ValidateRequiredFields", new Dictionary<string, string>
                    {
                        { "PushAsync(new AlertPopup(AppResource.NEW_TRIP_TRAVELERS_ONE_TRAVELLER_REQUIRED, Constants.BUTTON_TYPE_CLOSE, null), false))", "before" }
                    });

                    await PushPopupPage(new AlertPopup(AppResource.NEW_TRIP_TRAVELERS_ONE_TRAVELLER_REQUIRED, Constants.BUTTON_TYPE_CLOSE), false);

                    AppCenterUtils.TrackEvent("NewTripViewModel.ValidateRequiredFields", new Dictionary<string, string>
                    {
                        { "PopupNavigation?.PopupStack?.Count", PopupNavigation.PopupStack?.Count.ToString() }
                    });

                    return false;
                }

                foreach (TravelTraveller traveller in AllTravellers)
                {
                    if (!ValidateSelectedClassIn(traveller) || !ValidateSelectedClassOut(traveller))
                    {
                        AppCenterUtils.TrackEvent("NewTripViewModel.ValidateRequiredFields", new Dictionary<string, string>
                        {
                            { "PushAsync(new AlertPopup(AppResource.COMMON_INPUT_REQUIRED_FIELDS, Constants.BUTTON_TYPE_CLOSE, null), false))", "before" }
                        });

                        await PushPopupPage(new AlertPopup(AppResource.COMMON_INPUT_REQUIRED_FIELDS, Constants.BUTTON_TYPE_CLOSE), false);

                        AppCenterUtils.TrackEvent("NewTripViewModel.ValidateRequiredFields", new Dictionary<string, string>
                        {
                            { "PopupNavigation?.PopupStack?.Count", PopupNavigation.PopupStack?.Count.ToString() }
                        });

                        return false;
                    }
                }

                return true;
            }
            else if (_currentStep == 3)
            {
                // The return date and time are required only when IsRoundTrip is true; a one-way
                // trip skips those two checks.
                if (!ValidatePA_CH_CODE_DEPART() || !ValidateTRA_CH_DEPART_VILLE() || !ValidateTRA_CH_DEPART_AEROPORT() ||
                    !ValidatePA_CH_CODE_DESTINATION() || !ValidateTRA_CH_DESTINATION_VILLE() || !ValidateTRA_CH_DESTINATION_AEROPORT() ||
                    !ValidateTRA_DT_DEPART() || !ValidateTRA_CH_HORAIRE_DEPART() || (IsRoundTrip && !ValidateTRA_DT_RETOUR()) || (IsRoundTrip && !ValidateTRA_CH_HORAIRE_RETOUR()))
                {
                    IsPA_CH_CODE_DEPARTInvalid = !ValidatePA_CH_CODE_DEPART();
                    IsTRA_CH_DEPART_VILLEInvalid = !ValidateTRA_CH_DEPART_VILLE();
                    IsTRA_CH_DEPART_AEROPORTInvalid = !ValidateTRA_CH_DEPART_AEROPORT();
                    IsPA_CH_CODE_DESTINATIONInvalid = !ValidatePA_CH_CODE_DESTINATION();
                    IsTRA_CH_DESTINATION_VILLEInvalid = !ValidateTRA_CH_DESTINATION_VILLE();
                    IsTRA_CH_DESTINATION_AEROPORTInvalid = !ValidateTRA_CH_DESTINATION_AEROPORT();
                    IsTRA_DT_DEPARTInvalid = !ValidateTRA_DT_DEPART();
                    IsTRA_CH_HORAIRE_DEPARTInvalid = !ValidateTRA_CH_HORAIRE_DEPART();
                    IsTRA_DT_RETOURInvalid = !ValidateTRA_DT_RETOUR();
                    IsTRA_CH_HORAIRE_RETOURInvalid = !ValidateTRA_CH_HORAIRE_RETOUR();

                    return false;
                }

                return true;
            }
            else if (_currentStep == 4)
            {
                // If no hotel is requested, step 4 passes regardless of the hotel fields.
                if ((IsTRA_CH_HOTEL && !ValidatePA_CH_CODE_HOTEL()) ||
                    (IsTRA_CH_HOTEL && !ValidateTRA_CH_HOTEL_VILLE()) ||
                    (IsTRA_CH_HOTEL && !ValidateTRA_DT_HOTEL()))
                {
                    // Refreshes all three hotel flags together, so fields that are now valid lose
                    // their error state.
                    IsPA_CH_CODE_HOTELInvalid = !ValidatePA_CH_CODE_HOTEL();
                    IsTRA_CH_HOTEL_VILLEInvalid = !ValidateTRA_CH_HOTEL_VILLE();
                    IsTRA_DT_HOTELInvalid = !ValidateTRA_DT_HOTEL();

                    return false;
                }

                return true;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Goes back one step without validation. Entry work runs again for the step reached; for
        /// example, returning to step 3 rebuilds the traveller lists in Travel from the current
        /// ticks.
        /// </summary>
        private async Task OnTapPrevious()
        {
            CanInitiateOnTapPrevious(false);
            AppCenterUtils.TrackEvent("NewTripViewModel.OnTapPrevious", null);

            _currentStep--;
            // Hides all panels and resets colours, because UpdateMultiStepsUI only turns on the
            // new step's panel. Without this call, the panel being left would stay visible.
            SetAllStepsNotDone();
            await UpdateMultiStepsUI();
            CanInitiateOnTapPrevious(true);
        }

        /// <summary>
        /// Advances only when the current step validates; on failure the step stays and the
        /// invalid-field flags are set.
        /// </summary>
        private async Task OnTapNext()
        {
            CanInitiateOnTapNext(false);
            var isValidated = await ValidateRequiredFields();
            if (isValidated)
            {
                AppCenterUtils.TrackEvent("NewTripViewModel.OnTapNext after ValidateRequiredFields", null);

                _currentStep++;
                SetAllStepsNotDone();
                await UpdateMultiStepsUI();
            }
            // Closes the loading dialog opened inside ValidateRequiredFields, whether or not the
            // step advanced.
            Dialogs?.HideLoading();
            CanInitiateOnTapNext(true);
        }

        /// <summary>
        /// Rebuilds the traveller lists from the current ticks before posting, so Travel matches
        /// the list even if something changed after step 3.
        /// </summary>
        private async Task OnTapSave()
        {
            CanInitiateOnTapSave(false);
            try
            {
                AppCenterUtils.TrackEvent("NewTripViewModel.OnTapSave", null);
                await SetTravellersDetailsInTravel();
                // Clears the reason text that SetTravelMotif filled in for the recap before Travel
                // is sent. Errors from the save call go through HandleError, and the button is
                // re-enabled either way.
                Travel.TMT_CH_MOTIF = null;
                await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, UpdateTravelAsync);
            }
            catch (Exception e)
            {
                await Utils.Utils.HandleError(e);
            }
            CanInitiateOnTapSave(true);
        }

        /// <summary>
        /// Resets the wizard to "nothing shown". Step 6 colour and the main comment flag are not
        /// touched here; each step case sets IsMainCommentVisible itself.
        /// </summary>
        private void SetAllStepsNotDone()
        {
            IsStep1Visible = false;
            IsStepTravelersVisible = false;
            IsStepTravelVisible = false;
            IsStepAccomodationlVisible = false;
            IsRecapVisible = false;

            Step1BgColor = "#C4C4C4";
            Step2BgColor = "#C4C4C4";
            Step3BgColor = "#C4C4C4";
            Step4BgColor = "#C4C4C4";
            Step5BgColor = "#C4C4C4";
        }

        /// <summary>
        /// Fills the recap-only members of Travel. It runs after UIToObj, on entry to step 5.
        /// </summary>
        private void setRecapPageValue()
        {
            List<TravelTraveller> travelTravellerList = new List<TravelTraveller>(_travellersForRecap);
            // Replaces the main-only list set by SetTravellersDetailsInTravel with every ticked
            // traveller (main, spouse and child), so the recap lists all of them.
            Travel.travelTravellers = travelTravellerList;
            Travel.ModeTransportTranslation = SelectedTransportMode.Value;
            Travel.CountryDeparture = SelectedDepartureCountry?.TCOU_CH_NAME;
            Travel.CountryArrival = SelectedDestinationCountry.TCOU_CH_NAME;
            Travel.CountryHotel = SelectedHotelCountry?.TCOU_CH_NAME;
            // Only one of the return date and the N/A label is shown; which one depends on
            // IsRoundTrip.
            Travel.Is_TRA_DT_RETOUR_Visible = IsRoundTrip;
            Travel.Is_NA_Visible = !IsRoundTrip;

            SetHeightForTripRecapTravellers();
            SetRedTextVisibility();
            SetTravelMotif();

            OnPropertyChanged(nameof(Travel));
        }

        /// <summary>
        /// Every loop pass assigns the same value, count × 35. For example, three travellers give
        /// 105. An empty list leaves the value at 0.
        /// </summary>
        private void SetHeightForTripRecapTravellers()
        {
            ListHeightD = 0; 
            foreach (TravelTraveller traveller in Travel.travelTravellers)
            {
                ListHeightD = Travel.travelTravellers.Count * 35;
            }
        }
        /// <summary>
        /// Sets the flag only when both the hotel country name and the hotel city are non-empty. It
        /// never sets it back to false.
        /// </summary>
        private void SetRedTextVisibility()
        {
            if (!string.IsNullOrEmpty(Travel.CountryHotel) && !string.IsNullOrEmpty(Travel.TRA_CH_HOTEL_VILLE))
                Travel.RedTextVisible = true;
        }

        /// <summary>
        /// Returns the number of failures among the title and traveller-info loads, each
        /// contributing 0 or 1; the other loaders are not counted. Titles are loaded before the
        /// traveller info because GetInfosTravellerAsync picks SelectedMitatorTitle out of
        /// AllMitatorTitles.
        /// </summary>
        private async Task<double> GetDataAsync()
        {
            if ("PAGE_TRAVEL".Equals(_previousPage))
            {
                double resultGetTitles = await GetTitlesAsync();
                await GetTravelReasonsAsync();
                AppCenterUtils.TrackEvent("NewTripViewModel.GetDataAsync GetInfosTravellerAsync", null);
                double resultGetInfosTraveller = await GetInfosTravellerAsync();
                AppCenterUtils.TrackEvent("NewTripViewModel.GetDataAsync GetListTravellersAsync", null);
                await GetListTravellersAsync();
                await GetCountriesAsync();

                return resultGetTitles + resultGetInfosTraveller;
            }
            else if ("PAGE_PREVIOUS_DEMANDS".Equals(_previousPage))
            {
                // In recap mode nothing else is fetched, because the Travel passed to the
                // constructor already holds the data. Only the travel reasons are loaded.
                SetHeightForTripRecapTravellers();
                SetRedTextVisibility();
                await GetTravelReasonsAsync();
                OnPropertyChanged(nameof(Travel));
            }
            return 0;
        }

        /// <summary>
        /// Builds the fixed pick lists. Each Key is the enum member name ("avion", "train", "eco",
        /// "business", "premium", "m", "am", "s", "n") and is what later goes into Travel; Value is
        /// the localized label shown to the user.
        /// </summary>
        private void GetData()
        {
            AllTransportModes = new ObservableCollection<KeyValue>();
            AllTransportModes.Add(new KeyValue() { Key = TransportMode.avion.ToString(), Value = AppResource.TRANSPORT_MODE_AIRPLANE });
            AllTransportModes.Add(new KeyValue() { Key = TransportMode.train.ToString(), Value = AppResource.TRANSPORT_MODE_TRAIN });

            AllClasses = new ObservableCollection<KeyValue>();
            AllClasses.Add(new KeyValue() { Key = TravelClass.eco.ToString(), Value = AppResource.NEW_TRIP_TRAVELERS_CLASS_ECONOMIC });
            AllClasses.Add(new KeyValue() { Key = TravelClass.business.ToString(), Value = AppResource.NEW_TRIP_TRAVELERS_CLASS_BUSINESS });
            AllClasses.Add(new KeyValue() { Key = TravelClass.premium.ToString(), Value = AppResource.NEW_TRIP_TRAVELERS_CLASS_PREMIUM });

            AllTimes = new ObservableCollection<KeyValue>();
            AllTimes.Add(new KeyValue() { Key = TravelTime.m.ToString(), Value = AppResource.NEW_TRIP_TRAVEL_MORNING });
            AllTimes.Add(new KeyValue() { Key = TravelTime.am.ToString(), Value = AppResource.NEW_TRIP_TRAVEL_AFTERNOON });
            AllTimes.Add(new KeyValue() { Key = TravelTime.s.ToString(), Value = AppResource.NEW_TRIP_TRAVEL_EVENING });
            AllTimes.Add(new KeyValue() { Key = TravelTime.n.ToString(), Value = AppResource.NEW_TRIP_TRAVEL_NIGHT });

            // The returned task is discarded, so exceptions from the load surface only through the
            // helper.
            _ = AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetDataAsync);
        }

        /// <summary>
        /// Copies the label of the reason whose TMO_N_ID equals Travel.TRA_N_MOTIF. If none
        /// matches, travelMotif is null, the dereference throws, and the catch passes the exception
        /// on to the caller.
        /// </summary>
        private void SetTravelMotif()
        {
            try
            {
                var travelMotif = AllTravelReasons?.Where(e => e.TMO_N_ID == Travel.TRA_N_MOTIF).FirstOrDefault();
                Travel.TMT_CH_MOTIF = travelMotif.TMT_CH_MOTIF;
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Header, footer and step 1 appear only in the editable wizard; the recap and the
        /// TRA_CH_CODE field appear only when reviewing a previous demand.
        /// </summary>
        private void SetIsVisible()
        {
            IsHeaderVisible = "PAGE_TRAVEL".Equals(_previousPage);
            IsFooterVisible = "PAGE_TRAVEL".Equals(_previousPage);
            IsStep1Visible = "PAGE_TRAVEL".Equals(_previousPage);
            IsRecapVisible = "PAGE_PREVIOUS_DEMANDS".Equals(_previousPage);
            IsTRA_CH_CODE_visible = "PAGE_PREVIOUS_DEMANDS".Equals(_previousPage);
        }

        /// <summary>
        /// Rebuilds each traveller's outbound class selection from stored codes. The main
        /// traveller's code comes from Travel.TRA_CH_CLASS_ALLER, a spouse's from
        /// TRAC_CH_CLASS_ALLER and a child's from TRAE_CH_CLASS_ALLER. Travellers of other types
        /// are left as they are.
        /// </summary>
        private void SetSelectedClassIn()
        {
            if (Travel.travelTravellers?.Count > 0)
            {
                foreach (TravelTraveller traveller in Travel.travelTravellers)
                {
                    if ("main".Equals(traveller.type))
                    {
                        traveller.selectedClassIn = SetClassKeyValuePair(Travel.TRA_CH_CLASS_ALLER);
                    }
                    else if ("spouse".Equals(traveller.type))
                    {
                        traveller.selectedClassIn = SetClassKeyValuePair(traveller.TRAC_CH_CLASS_ALLER);
                    }
                    else if ("child".Equals(traveller.type))
                    {
                        traveller.selectedClassIn = SetClassKeyValuePair(traveller.TRAE_CH_CLASS_ALLER);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a stored class code to the matching pick-list pair. For example, "business" gives
        /// {Key "business", Value the localized business label}. Null or any unknown code gives a
        /// pair with an empty Key and an empty Value.
        /// </summary>
        private KeyValue SetClassKeyValuePair(string classAller)
        {
            KeyValue keyValue = new KeyValue()
            {
                Key = "",
                Value = ""
            };

            if (TravelClass.eco.ToString().Equals(classAller))
            {
                return new KeyValue()
                {
                    Key = TravelClass.eco.ToString(),
                    Value = AppResource.NEW_TRIP_TRAVELERS_CLASS_ECONOMIC
                };
            }
            else if (TravelClass.business.ToString().Equals(classAller))
            {
                return new KeyValue()
                {
                    Key = TravelClass.business.ToString(),
                    Value = AppResource.NEW_TRIP_TRAVELERS_CLASS_BUSINESS
                };
            }
            else if (TravelClass.premium.ToString().Equals(classAller))
            {
                return new KeyValue()
                {
                    Key = TravelClass.premium.ToString(),
                    Value = AppResource.NEW_TRIP_TRAVELERS_CLASS_PREMIUM
                };
            }

            return keyValue;
        }

        private void SetFieldsVisibility()
        {
            IsMainCommentVisible = false;
            // The return date is shown when the stored trip is marked "true" for round trip, or
            // when its return date differs from the picker default.
            Travel.Is_TRA_DT_RETOUR_Visible = "true".Equals(Travel.TRA_CH_AR) || !Constants.DEFAULT_DATE_PICKER_DATE.Equals(Travel.TRA_DT_RETOUR);
            // The ternary applies to the whole || expression, so this is the exact negation of the
            // line above. For example, TRA_CH_AR "false" with the default return date gives date
            // hidden and N/A shown.
            Travel.Is_NA_Visible = "true".Equals(Travel.TRA_CH_AR) || !Constants.DEFAULT_DATE_PICKER_DATE.Equals(Travel.TRA_DT_RETOUR) ? false : true;
            AreAirportsVisible = Travel.AreAirportsVisible;
        }

        /// <summary>
        /// Airports are shown only for the "avion" key; "train", null or any other key hides them.
        /// </summary>
        private void SetAreAirportsVisible(string transportModeKey)
        {
            AreAirportsVisible = SollaRia.Enum.TransportMode.avion.ToString().Equals(transportModeKey);
        }

        /// <summary>
        /// Returns 0 on success and 1 on a null response. On success the height is recomputed at
        /// once, because the list binding depends on it.
        /// </summary>
        private async Task<double> GetListTravellersAsync()
        {
            var apiResponseBase = await _apiService.GetListTravellers();
            if (apiResponseBase != null)
            {
                AllTravellers = new ObservableCollection<TravelTraveller>(apiResponseBase.Result);
                SetTravellersListHeight();

                return 0;
            }
            else
            {
                await PushPopupPage(new AlertPopup("apiResponseBase null", Constants.BUTTON_TYPE_CLOSE, this), false);
                return 1;
            }
        }

        /// <summary>
        /// Splits the ticked travellers into the three shapes Travel carries. The "main" entry
        /// becomes travelTravellers and also sets the trip's classes; spouses and children become
        /// demand records holding their id and class keys. Every ticked traveller, whatever its
        /// type, also goes into _travellersForRecap.
        /// </summary>
        private async Task SetTravellersDetailsInTravel()
        {
            try
            {
                _travellersForRecap = new List<TravelTraveller>();
                var travelTravellerslist = new List<TravelTraveller>();
                var travelsDemandesConjointsList = new List<Travel.TravelDemandSpouse>();
                var travelsDemandesEnfantsList = new List<Travel.TravelDemandChild>();

                foreach (TravelTraveller traveller in AllTravellers)
                {
                    if (traveller.showTraveller)
                    {
                        // Passport, passport expiry and birth date are nulled on the ticked
                        // objects themselves, so these values are also gone from the items in
                        // AllTravellers.
                        traveller.FAM_CH_PASSPORT = null;
                        traveller.FAM_DT_EXPIRATION_PASSPORT = null;
                        traveller.FAM_DT_NAISSANCE = null;

                        _travellersForRecap.Add(traveller);

                        if ("main".Equals(traveller.type))
                        {
                            // The main traveller takes the title chosen and the email and phone
                            // entered in step 1, not the values loaded with the list.
                            traveller.TIT_N_ID = SelectedMitatorTitle.TIT_N_ID;
                            traveller.FAM_CH_EMAIL = Traveller.FAM_CH_EMAIL;
                            traveller.FAM_CH_TEL = Traveller.FAM_CH_TEL;
                            travelTravellerslist.Add(traveller);
                            // When called from step 3, step 2 validation has already required a
                            // non-null selectedClassIn and selectedClassOut for every ticked
                            // traveller.
                            Travel.TRA_CH_CLASS_ALLER = traveller.selectedClassIn.Key;
                            Travel.TRA_CH_CLASS_RETOUR = traveller.selectedClassOut.Key;
                            // bool.ToString() gives "True", so ToLower stores "true".
                            Travel.TRA_CH_EST_VOYAGEUR = traveller.showTraveller.ToString().ToLower();
                        }
                        else if ("spouse".Equals(traveller.type))
                        {
                            Travel.TravelDemandSpouse travelDemandSpouse = new Travel.TravelDemandSpouse();
                            travelDemandSpouse.FAMC_N_ID = traveller.FAMC_N_ID;
                            travelDemandSpouse.TRAC_CH_CLASS_ALLER = traveller.selectedClassIn.Key;
                            travelDemandSpouse.TRAC_CH_CLASS_RETOUR = traveller.selectedClassOut.Key;
                            travelsDemandesConjointsList.Add(travelDemandSpouse);
                        }
                        else if ("child".Equals(traveller.type))
                        {
                            Travel.TravelDemandChild travelDemandChild = new Travel.TravelDemandChild();
                            travelDemandChild.FAME_N_ID = traveller.FAME_N_ID;
                            travelDemandChild.TRAE_CH_CLASS_ALLER = traveller.selectedClassIn.Key;
                            travelDemandChild.TRAE_CH_CLASS_RETOUR = traveller.selectedClassOut.Key;
                            travelsDemandesEnfantsList.Add(travelDemandChild);
                        }
                    }
                }

                Travel.travelTravellers = travelTravellerslist;
                Travel.travelsDemandesConjoints = travelsDemandesConjointsList;
                Travel.travelsDemandesEnfants = travelsDemandesEnfantsList;

                // travelTravellerslist receives only "main" entries, so a count of 0 means the
                // main traveller is not ticked, and the request records that the applicant is not
                // travelling.
                if (Travel.travelTravellers.Count == 0)
                {
                    Travel.TRA_CH_EST_VOYAGEUR = false.ToString().ToLower();
                }
                OnPropertyChanged(nameof(Travel));
            }
            catch (Exception e)
            {
                await Utils.Utils.HandleError(e);
            }
        }

        /// <summary>
        /// Returns 0 on success and 1 on any exception. On failure the exception is swallowed and
        /// AllMitatorTitles keeps its previous contents, which is empty on first load.
        /// </summary>
        private async Task<double> GetTitlesAsync()
        {
            try
            {
                var titlesListResult = await BusinessLogic.SharedInstance().GetArcaniaTitles();
                AllMitatorTitles = new ObservableCollection<ArcaniaTitles>(titlesListResult);

                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        private async Task GetTravelReasonsAsync()
        {
            try
            {
                var apiResponseBase = await _apiService.GetTravelReasons();
                AllTravelReasons = new ObservableCollection<TravelReason>(apiResponseBase.Result);
            }
            catch (Exception e)
            {
                await Utils.Utils.HandleError(e);
            }
        }

        /// <summary>
        /// An empty message from GetErrorMsg means the reference code carries no error. Returns 0
        /// on success and 1 on an error code or a null response.
        /// </summary>
        private async Task<double> GetInfosTravellerAsync()
        {
            var apiResponseBase = await _apiService.InfoTraveller();
            if (apiResponseBase != null)
            {
                string errMsg = AppPostAndGetApiRequestUtils.GetErrorMsg(apiResponseBase.ReferenceErrorCode);
                if (errMsg == "")
                {
                    Traveller = apiResponseBase.Result;

                    // Null if the titles are not loaded or none matches Traveller.TIT_N_ID; step 1
                    // validation then reports the title as missing.
                    SelectedMitatorTitle = AllMitatorTitles.Where(s => s.TIT_N_ID == Traveller.TIT_N_ID).FirstOrDefault();
                    return 0;
                }
                else
                {
                    await PushPopupPage(new AlertPopup(errMsg, Constants.BUTTON_TYPE_CLOSE), false);
                    return 1;
                }
            }
            else
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                return 1;
            }
        }

        private bool ValidateTIT_N_ID()
        {
            // A TIT_N_ID of 0 counts as "no title chosen".
            return SelectedMitatorTitle != null && SelectedMitatorTitle.TIT_N_ID != 0;
        }

        private bool ValidateTransportMode()
        {
            // Checks the label (Value) rather than the key, so a pair with an empty label counts
            // as not chosen.
            return SelectedTransportMode != null && !string.IsNullOrEmpty(SelectedTransportMode.Value);
        }

        private bool ValidateTravelReason()
        {
            return SelectedTravelReason != null && !string.IsNullOrEmpty(SelectedTravelReason.TMT_CH_MOTIF);
        }

        private bool ValidateFAM_CH_NOM()
        {
            return !string.IsNullOrEmpty(Traveller.FAM_CH_NOM);
        }

        private bool ValidateFAM_CH_PRENOM()
        {
            return !string.IsNullOrEmpty(Traveller.FAM_CH_PRENOM);
        }

        private bool ValidateFAM_CH_TEL()
        {
            return !string.IsNullOrEmpty(Traveller.FAM_CH_TEL);
        }

        /// <summary>
        /// Also sets EmailErrTxt, the message bound next to the field. An empty or null email gives
        /// COMMON_REQUIRED; a value that TextUtils.IsEmailCorrectFormat rejects gives
        /// COMMON_INCORRECT_EMAIL_FORMAT; the text is left unchanged when the email is accepted.
        /// </summary>
        private bool ValidateFAM_CH_EMAIL()
        {
            if (string.IsNullOrEmpty(Traveller.FAM_CH_EMAIL))
            {
                EmailErrTxt = AppResource.COMMON_REQUIRED;
                return false;
            }
            
            if (!Utils.TextUtils.IsEmailCorrectFormat(Traveller.FAM_CH_EMAIL))
            {
                EmailErrTxt = AppResource.COMMON_INCORRECT_EMAIL_FORMAT;
                return false;
            }

            return true;
        }

        private bool ValidateAtleastOneTravellerSelected()
        {
            // A null list and a list with nothing ticked both return false.
            return AllTravellers?.Where(el => el.showTraveller).FirstOrDefault() != null;
        }

        private bool ValidateSelectedClassIn(TravelTraveller selectedTraveller)
        {
            // Unticked travellers always pass. A ticked traveller passes only with a non-null
            // class selection; the same rule applies to the return class below.
            return !selectedTraveller.showTraveller || (selectedTraveller.showTraveller && selectedTraveller.selectedClassIn != null);
        }

        private bool ValidateSelectedClassOut(TravelTraveller selectedTraveller)
        {
            return !selectedTraveller.showTraveller || (selectedTraveller.showTraveller && selectedTraveller.selectedClassOut != null);
        }

        /// <summary>
        /// The Unfocused and SelectionChanged handlers re-run a single validator so that the field
        /// shows or clears its error right away, rather than waiting for Next.
        /// </summary>
        public void OnTitleUnfocused(object sender, FocusEventArgs e)
        {
            IsTIT_N_IDInvalid = !ValidateTIT_N_ID();
        }

        public void OnTransportModeUnfocused(object sender, FocusEventArgs e)
        {
            IsTransportModeInvalid = !ValidateTransportMode();
        }

        public void OnTravelReasonUnfocused(object sender, FocusEventArgs e)
        {
            IsTravelReasonInvalid = !ValidateTravelReason();
        }

        public void OnFAM_CH_NOMUnfocused(object sender, FocusEventArgs e)
        {
            IsFAM_CH_NOMInvalid = !ValidateFAM_CH_NOM();
        }

        public void OnFAM_CH_PRENOMUnfocused(object sender, FocusEventArgs e)
        {
            IsFAM_CH_PRENOMInvalid = !ValidateFAM_CH_PRENOM();
        }

        public void OnFAM_CH_TELUnfocused(object sender, FocusEventArgs e)
        {
            IsFAM_CH_TELInvalid = !ValidateFAM_CH_TEL();
        }

        public void OnFAM_CH_EMAILUnfocused(object sender, FocusEventArgs e)
        {
            IsFAM_CH_EMAILInvalid = !ValidateFAM_CH_EMAIL();
        }

        public void OnTitleSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IsTIT_N_IDInvalid = !ValidateTIT_N_ID();
        }

        /// <summary>
        /// Changing the mode to train clears the airport selections and codes; changing it to plane
        /// reloads airports for both chosen countries. The validation flag is refreshed even when
        /// nothing is selected.
        /// </summary>
        public void OnTransportModeChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (SelectedTransportMode != null)
                {
                    // AreAirportsVisible is logged before SetAreAirportsVisible updates it, so the
                    // entry records the previous state.
                    AppCenterUtils.TrackEvent("NewTripViewModel.OnTransportModeChanged", new Dictionary<string, string>
                    {
                        { "SelectedTransportMode?.Key", SelectedTransportMode?.Key.ToString() },
                        { "AreAirportsVisible", AreAirportsVisible.ToString() }
                    });

                    SetAreAirportsVisible(SelectedTransportMode.Key);
                    if (!AreAirportsVisible)
                    {
                        ResetAirports();
                    }
                    else
                    {
                        _ = AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetAirports);
                    }
                }
                IsTransportModeInvalid = !ValidateTransportMode();
            }
            catch (Exception ex)
            {
                _ = Utils.Utils.HandleError(ex);
            }
        }

        public void OnTravelReasonChanged(object sender, SelectionChangedEventArgs e)
        {
            IsTravelReasonInvalid = !ValidateTravelReason();
        }

        /// <summary>
        /// Clears the selections and the codes already written into Travel, so a train trip does
        /// not carry airport codes.
        /// </summary>
        private void ResetAirports()
        {
            SelectedDepartureAirport = null;
            Travel.TRA_CH_DEPART_AEROPORT = string.Empty;
            SelectedDestinationAirport = null;
            Travel.TRA_CH_DESTINATION_AEROPORT = string.Empty;
        }

        /// <summary>
        /// Departure airports are loaded before destination airports, one after the other. Each
        /// helper returns 0 on every path, so the sum is 0.
        /// </summary>
        private async Task<double> GetAirports()
        {
            double resultGetDepartureAirports = await GetDepartureAirports();
            double resultGetDestinationAirports = await GetDestinationAirports();

            return resultGetDepartureAirports + resultGetDestinationAirports;
        }

        /// <summary>
        /// Sorts countries by their translated name before they are bound. A null result goes to
        /// the shared null handler and leaves the list unchanged; both cases return 0.
        /// </summary>
        private async Task<double> GetCountriesAsync()
        {
            var mitatorCountriesList = await _apiService.ArcaniaGetCountries();
            if (mitatorCountriesList == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
            }
            else
            {
                var orderedMitatorCoutriesList = mitatorCountriesList.OrderBy(c => c.TCOU_CH_NAME).ToList();
                AllMitatorCountries = new ObservableCollection<PA_LIST_OF_COUNTRIES_TRAD>(orderedMitatorCoutriesList);
            }

            return 0;
        }

        /// <summary>
        /// Fetches only when a country with a non-zero COU_N_ID is chosen. An empty result clears
        /// the bound collection in place; a non-empty one replaces it. The selected airport is
        /// reset in both cases, so an airport from the previous country is not kept.
        /// </summary>
        private async Task<double> GetDepartureAirports()
        {
            try
            {
                if (SelectedDepartureCountry != null && SelectedDepartureCountry.COU_N_ID != 0)
                {
                    var departureAirportsList = await BusinessLogic.SharedInstance().GetListAirportsByCOU_CH_ISO2Async(SelectedDepartureCountry.COU_CH_ISO2);
                    if (departureAirportsList.Count != 0)
                    {
                        AllDepartureMitatorAirports = new ObservableCollection<ArcaniaAirports>(departureAirportsList);
                    }
                    else
                    {
                        AllDepartureMitatorAirports.Clear();
                    }
                }
                SelectedDepartureAirport = null;
            }
            catch (Exception e)
            {
                await Utils.Utils.HandleError(e);
            }

            return 0;
        }

        /// <summary>
        /// Mirrors GetDepartureAirports for the destination country and its airport list.
        /// </summary>
        private async Task<double> GetDestinationAirports()
        {
            try
            {
                if (SelectedDestinationCountry != null && SelectedDestinationCountry.COU_N_ID != 0)
                {
                    var destinationAirportsList = await BusinessLogic.SharedInstance().GetListAirportsByCOU_CH_ISO2Async(SelectedDestinationCountry.COU_CH_ISO2);
                    if (destinationAirportsList.Count != 0)
                    {
                        AllDestinationMitatorAirports = new ObservableCollection<ArcaniaAirports>(destinationAirportsList);
                    }
                    else
                    {
                        AllDestinationMitatorAirports.Clear();
                    }
                }
                SelectedDestinationAirport = null;
            }
            catch (Exception e)
            {
                await Utils.Utils.HandleError(e);
            }

            return 0;
        }

        /// <summary>
        /// On success, pushes PreviousDemandsPage and then removes the wizard page from the
        /// navigation stack, so going back does not return to the wizard. An error code shows its
        /// message and returns 0; a null response returns 1.
        /// </summary>
        private async Task<double> UpdateTravelAsync()
        {
            var apiResponseBase = await _apiService.UpdateTravel(Travel);
            if (apiResponseBase != null)
            {
                string errMsg = AppPostAndGetApiRequestUtils.GetErrorMsg(apiResponseBase.ReferenceErrorCode);
                if (errMsg == "")
                {
                    // Reload Previous demands page
                    AppCenterUtils.TrackEvent("NewTripViewModel.UpdateTravelAsync", new Dictionary<string, string>
                    {
                        { "Navigation?.PushAsync", "new PreviousDemandsPage()" }
                    });
                    await Navigation?.PushAsync(new PreviousDemandsPage(), false);

                    // Remove new trip page
                    var newTripPage = Navigation?.NavigationStack.Where(pg => (typeof(NewTripPage)).Equals(pg?.GetType())).FirstOrDefault();
                    if (newTripPage != null)
                    {
                        Navigation?.RemovePage(newTripPage);
                    }
                    return 0;
                }
                else
                {
                    await PushPopupPage(new AlertPopup(errMsg, Constants.BUTTON_TYPE_CLOSE, this), false);
                    return 0;
                }
            }
            else
            {
                await PushPopupPage(new AlertPopup("apiResponseBase null", Constants.BUTTON_TYPE_CLOSE, this), false);
                return 1;
            }
        }

        public void OnPA_CH_CODE_DEPARTUnfocused(object sender, FocusEventArgs e)
        {
            AppCenterUtils.TrackTriggerEvent(this);
            IsPA_CH_CODE_DEPARTInvalid = !ValidatePA_CH_CODE_DEPART();
        }

        public void OnTRA_CH_DEPART_VILLEUnfocused(object sender, FocusEventArgs e)
        {
            AppCenterUtils.TrackTriggerEvent(this);
            IsTRA_CH_DEPART_VILLEInvalid = !ValidateTRA_CH_DEPART_VILLE();
        }

        public void OnTRA_CH_DEPART_AEROPORTUnfocused(object sender, FocusEventArgs e)
        {
            AppCenterUtils.TrackTriggerEvent(this);
            IsTRA_CH_DEPART_AEROPORTInvalid = !ValidateTRA_CH_DEPART_AEROPORT();
        }

        public void OnPA_CH_CODE_DESTINATIONUnfocused(object sender, FocusEventArgs e)
        {
            AppCenterUtils.TrackTriggerEvent(this);
            IsPA_CH_CODE_DESTINATIONInvalid = !ValidatePA_CH_CODE_DESTINATION();
        }

        public void OnTRA_CH_DESTINATION_VILLEUnfocused(object sender, FocusEventArgs e)
        {
            AppCenterUtils.TrackTriggerEvent(this);
            IsTRA_CH_DESTINATION_VILLEInvalid = !ValidateTRA_CH_DESTINATION_VILLE();
        }

        /// <summary>
        /// Besides validating, copies the chosen airport's TER_CH_CODE into Travel when the field
        /// loses focus; UIToObj does the same on entry to step 5.
        /// </summary>
        public void OnTRA_CH_DESTINATION_AEROPORTUnfocused(object sender, FocusEventArgs e)
        {
            AppCenterUtils.TrackTriggerEvent(this);
            if (SelectedDestinationAirport != null)
                Travel.TRA_CH_DESTINATION_AEROPORT = SelectedDestinationAirport.TER_CH_CODE;

            IsTRA_CH_DESTINATION_AEROPORTInvalid = !ValidateTRA_CH_DESTINATION_AEROPORT();
        }

        public void OnTRA_DT_DEPARTUnfocused(object sender, FocusEventArgs e)
        {
            AppCenterUtils.TrackTriggerEvent(this);
            // Keeps the return date's lower bound equal to the departure date whenever the
            // departure date field loses focus.
            SetTRA_DT_RETOUR_MinDT();

            IsTRA_DT_DEPARTInvalid = !ValidateTRA_DT_DEPART();
        }

        public void OnTRA_CH_HORAIRE_DEPARTUnfocused(object sender, FocusEventArgs e)
        {
            AppCenterUtils.TrackTriggerEvent(this);
            IsTRA_CH_HORAIRE_DEPARTInvalid = !ValidateTRA_CH_HORAIRE_DEPART();
        }

        public void OnTRA_DT_RETOURUnfocused(object sender, FocusEventArgs e)
        {
            IsTRA_DT_RETOURInvalid = !ValidateTRA_DT_RETOUR();
        }

        public void OnTRA_CH_HORAIRE_RETOURUnfocused(object sender, FocusEventArgs e)
        {
            IsTRA_CH_HORAIRE_RETOURInvalid = !ValidateTRA_CH_HORAIRE_RETOUR();
        }

        /// <summary>
        /// The flag update is queued on the main thread and runs after this handler returns.
        /// Airports for the new country are fetched only in plane mode, and GetDepartureAirports
        /// also clears the previous airport choice.
        /// </summary>
        public void OnDepartureCountrySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string>
                {
                    { "SelectedDepartureCountry?.COU_N_ID", SelectedDepartureCountry?.COU_N_ID.ToString() },
                    { "SelectedDepartureCountry?.TCOU_CH_NAME", SelectedDepartureCountry?.TCOU_CH_NAME.ToString() }
                });

                Device.BeginInvokeOnMainThread(() =>
                {
                    IsPA_CH_CODE_DEPARTInvalid = !ValidatePA_CH_CODE_DEPART();
                });

                if (AreAirportsVisible)
                {
                    _ = AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetDepartureAirports);
                }
            }
            catch (Exception ex)
            {
                _ = Utils.Utils.HandleError(ex);
            }
        }

        public void OnDepartureAirportSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string>
                {
                    { "SelectedDepartureAirport?.TER_N_ID", SelectedDepartureAirport?.TER_N_ID.ToString() },
                    { "SelectedDepartureCountry?.TER_CH_NAME", SelectedDepartureAirport?.TER_CH_NAME.ToString() }
                });
                // UIToObj copies only the destination airport, so this handler is the point where
                // the departure airport code reaches Travel.
                if (SelectedDepartureAirport != null)
                {
                    Travel.TRA_CH_DEPART_AEROPORT = SelectedDepartureAirport.TER_CH_CODE;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsTRA_CH_DEPART_AEROPORTInvalid = !ValidateTRA_CH_DEPART_AEROPORT();
                });
            }
            catch (Exception ex)
            {
                _ = Utils.Utils.HandleError(ex); 
            }
        }

        public void OnDestinationCountrySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string>
                {
                    { "SelectedDestinationCountry?.COU_N_ID", SelectedDestinationCountry?.COU_N_ID.ToString() },
                    { "SelectedDestinationCountry?.TCOU_CH_NAME", SelectedDestinationCountry?.TCOU_CH_NAME.ToString() }
                });

                Device.BeginInvokeOnMainThread(() =>
                {
                    IsPA_CH_CODE_DESTINATIONInvalid = !ValidatePA_CH_CODE_DESTINATION();
                });

                if (AreAirportsVisible)
                {
                    _ = AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetDestinationAirports);
                }
            }
            catch (Exception ex)
            {
                _ = Utils.Utils.HandleError(ex);
            }
        }

        /// <summary>
        /// Only refreshes the validation flag; the destination code is written to Travel on blur
        /// and again in UIToObj.
        /// </summary>
        public void OnDestinationAirportSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string>
                {
                    { "SelectedDestinationAirport?.TER_N_ID", SelectedDestinationAirport?.TER_N_ID.ToString() },
                    { "SelectedDestinationAirport?.TER_CH_NAME", SelectedDestinationAirport?.TER_CH_NAME.ToString() }
                });
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsTRA_CH_DESTINATION_AEROPORTInvalid = !ValidateTRA_CH_DESTINATION_AEROPORT();
                });
            }
            catch (Exception ex)
            {
                _ = Utils.Utils.HandleError(ex);
            }
        }

        public void OnDepartureTimeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string>
                {
                    { "SelectedDepartureTime?.Value", SelectedDepartureTime?.Value.ToString() }
                });
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsTRA_CH_HORAIRE_DEPARTInvalid = !ValidateTRA_CH_HORAIRE_DEPART();
                });
            }
            catch (Exception ex)
            {
                _ = Utils.Utils.HandleError(ex);
            }
        }

        public void OnSelectedReturnTimeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsTRA_CH_HORAIRE_RETOURInvalid = !ValidateTRA_CH_HORAIRE_RETOUR();
                });
            }
            catch (Exception ex)
            {
                _ = Utils.Utils.HandleError(ex);
            }
        }

        private bool ValidatePA_CH_CODE_DEPART()
        {
            return SelectedDepartureCountry != null && SelectedDepartureCountry.COU_N_ID != 0;
        }

        private bool ValidateTRA_CH_DEPART_VILLE()
        {
            return !string.IsNullOrEmpty(Travel.TRA_CH_DEPART_VILLE);
        }

        private bool ValidateTRA_CH_DEPART_AEROPORT()
        {
            // Passes whenever airports are hidden (train). Otherwise it needs a selected airport
            // whose COU_N_ID is non-zero.
            return !AreAirportsVisible || (SelectedDepartureAirport != null && SelectedDepartureAirport.COU_N_ID != 0);
        }

        private bool ValidatePA_CH_CODE_DESTINATION()
        {
            return SelectedDestinationCountry != null && SelectedDestinationCountry.COU_N_ID != 0;
        }

        private bool ValidateTRA_CH_DESTINATION_VILLE()
        {
            return !string.IsNullOrEmpty(Travel.TRA_CH_DESTINATION_VILLE);
        }

        private bool ValidateTRA_CH_DESTINATION_AEROPORT()
        {
            return !AreAirportsVisible || (SelectedDestinationAirport != null && SelectedDestinationAirport.COU_N_ID != 0);
        }

        private bool ValidateTRA_DT_DEPART()
        {
            // A date still equal to the picker's default counts as not chosen.
            return Travel.TRA_DT_DEPART != Constants.DEFAULT_DATE_PICKER_DATE;
        }

        private bool ValidateTRA_CH_HORAIRE_DEPART()
        {
            return SelectedDepartureTime != null && !string.IsNullOrEmpty(SelectedDepartureTime.Key);
        }

        private bool ValidateTRA_DT_RETOUR()
        {
            // Fails when the return date is null (as after UIToObj on a one-way trip) or still
            // equal to the picker default.
            return Travel.TRA_DT_RETOUR.HasValue && Travel.TRA_DT_RETOUR != Constants.DEFAULT_DATE_PICKER_DATE;
        }

        private bool ValidateTRA_CH_HORAIRE_RETOUR()
        {
            return SelectedReturnTime != null && !string.IsNullOrEmpty(SelectedReturnTime.Key);
        }

        /// <summary>
        /// Reads IsRoundTrip as it stands when the command runs. Each toggle resets the return date
        /// to the departure date.
        /// </summary>
        private async Task OnTapRoundTrip()
        {
            CanInitiateOnTapRoundTrip(false);
            try
            {
                AppCenterUtils.TrackEvent("NewTripViewModel.OnTapRoundTrip", new Dictionary<string, string>
                {
                    { "IsRoundTrip", IsRoundTrip.ToString() },
                    { "Travel?.TRA_DT_DEPART", Travel?.TRA_DT_DEPART.ToString() }
                });

                Travel.TRA_DT_RETOUR = Travel.TRA_DT_DEPART;
                // Switching round trip on moves the return date's lower bound to the departure
                // date; switching it off clears the chosen return time.
                if (IsRoundTrip)
                {
                    SetTRA_DT_RETOUR_MinDT();
                }
                else
                {
                    SelectedReturnTime = null;
                }

                OnPropertyChanged(nameof(Travel));
            }
            catch (Exception e)
            {
                await Utils.Utils.HandleError(e);
            }
            CanInitiateOnTapRoundTrip(true);
        }

        private void SetTRA_DT_RETOUR_MinDT()
        {
            TRA_DT_RETOUR_MinDT = Travel.TRA_DT_DEPART;
        }

        public void OnPA_CH_CODE_HOTELUnfocused(object sender, FocusEventArgs e)
        {
            IsPA_CH_CODE_HOTELInvalid = !ValidatePA_CH_CODE_HOTEL();
        }

        public void OnTRA_CH_HOTEL_VILLEUnfocused(object sender, FocusEventArgs e)
        {
            IsTRA_CH_HOTEL_VILLEInvalid = !ValidateTRA_CH_HOTEL_VILLE();
        }

        public void OnTRA_DT_HOTELUnfocused(object sender, FocusEventArgs e)
        {
            IsTRA_DT_HOTELInvalid = !ValidateTRA_DT_HOTEL();
        }

        public void OnPA_CH_CODE_HOTELSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IsPA_CH_CODE_HOTELInvalid = !ValidatePA_CH_CODE_HOTEL();
        }

        private bool ValidatePA_CH_CODE_HOTEL()
        {
            return SelectedHotelCountry != null && SelectedHotelCountry.COU_N_ID != 0;
        }

        private bool ValidateTRA_CH_HOTEL_VILLE()
        {
            return !string.IsNullOrEmpty(Travel.TRA_CH_HOTEL_VILLE);
        }

        private bool ValidateTRA_DT_HOTEL()
        {
            return Travel.TRA_DT_HOTEL.HasValue && Travel.TRA_DT_HOTEL != Constants.DEFAULT_DATE_PICKER_DATE;
        }

        /// <summary>
        /// Requesting a hotel copies the destination country and city into the hotel fields.
        /// Without a hotel, country and city are cleared and the hotel date is set to the departure
        /// date.
        /// </summary>
        private async Task SetAccommodationValues()
        {
            try
            {
                if (IsTRA_CH_HOTEL)
                {
                    // The country assignment is queued on the main thread, so it takes effect
                    // after this method returns; the city is set at once.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SelectedHotelCountry = SelectedDestinationCountry;
                    });
                    Travel.TRA_CH_HOTEL_VILLE = Travel.TRA_CH_DESTINATION_VILLE;
                }
                else
                {
                    SelectedHotelCountry = new PA_LIST_OF_COUNTRIES_TRAD();
                    Travel.TRA_CH_HOTEL_VILLE = string.Empty;
                    Travel.TRA_DT_HOTEL = Travel.TRA_DT_DEPART;
                }
                OnPropertyChanged(nameof(Travel));
            }
            catch (Exception e)
            {
                await Utils.Utils.HandleError(e);
            }
        }

        /// <summary>
        /// Re-applies the hotel defaults on each toggle of the "accommodation in destination"
        /// option.
        /// </summary>
        private async Task OnTapAccommodationInDest()
        {
            CanInitiateOnTapAccommodationInDest(false);
            AppCenterUtils.TrackEvent("NewTripViewModel.OnTapAccommodationInDest", null);

            await SetAccommodationValues();
            CanInitiateOnTapAccommodationInDest(true);
        }

        /// <summary>
        /// Copies the Selected* pick-list values into Travel's stored codes. A null selection
        /// leaves the previous Travel value in place.
        /// </summary>
        private async Task UIToObj()
        {
            try
            {
                // The request code is cleared before the recap is built.
                Travel.TRA_CH_CODE = string.Empty;

                if (SelectedTransportMode != null)
                    Travel.TRA_CH_MODE_TRANSPORT = SelectedTransportMode.Key;

                if (SelectedTravelReason != null)
                    Travel.TRA_N_MOTIF = SelectedTravelReason.TMO_N_ID;

                if (SelectedDepartureCountry != null)
                    Travel.PA_CH_CODE_DEPART = SelectedDepartureCountry.COU_CH_ISO2;

                if (SelectedDestinationCountry != null)
                    Travel.PA_CH_CODE_DESTINATION = SelectedDestinationCountry.COU_CH_ISO2;

                if (SelectedDestinationAirport != null)
                    Travel.TRA_CH_DESTINATION_AEROPORT = SelectedDestinationAirport.TER_CH_CODE;

                if (SelectedDepartureTime != null)
                    Travel.TRA_CH_HORAIRE_DEPART = SelectedDepartureTime.Key;

                // For example, true becomes "true"; TRA_CH_HOTEL below uses the same conversion.
                Travel.TRA_CH_AR = IsRoundTrip.ToString().ToLower();
                if (IsRoundTrip)
                {
                    if (SelectedReturnTime != null)
                        Travel.TRA_CH_HORAIRE_RETOUR = SelectedReturnTime.Key;
                }
                else
                {
                    // A one-way trip clears both the return date and the return time, so the
                    // return validators and the recap see no return leg.
                    Travel.TRA_DT_RETOUR = null;
                    Travel.TRA_CH_HORAIRE_RETOUR = string.Empty;
                }

                Travel.TRA_CH_HOTEL = IsTRA_CH_HOTEL.ToString().ToLower();
                if (IsTRA_CH_HOTEL)
                {
                    if (SelectedHotelCountry != null)
                        Travel.PA_CH_CODE_HOTEL = SelectedHotelCountry.COU_CH_ISO2;
                }
                else
                {
                    // Without a hotel, the hotel date is cleared, overriding the departure date
                    // set by SetAccommodationValues.
                    Travel.TRA_DT_HOTEL = null;
                }
            }
            catch (Exception e)
            {
                await Utils.Utils.HandleError(e);
            }
        }

        /// <summary>
        /// In the editable wizard, asks for confirmation through a popup and returns without
        /// navigating itself. In any other mode it pops the page straight away.
        /// </summary>
        public async Task LeavePg(bool isOnTabReselected)
        {
            try
            {
                if ("PAGE_TRAVEL".Equals(_previousPage))
                {
                    var options = new ConfirmationPopupOptions
                    {
                        IsOnTabReselected = isOnTabReselected,
                    };
                    AppCenterUtils.TrackEvent("NewTripViewModel.LeavePg ConfirmationPopup", new Dictionary<string, string>
                    {
                        { "PushAsync(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, options), false))", "before" }
                    });
                    
                    await PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, options), false);
                    
                    AppCenterUtils.TrackEvent("NewTripViewModel.LeavePg ConfirmationPopup", new Dictionary<string, string>
                    {
                        { "PopupNavigation?.PopupStack?.Count", PopupNavigation.PopupStack?.Count.ToString() }
                    });
                    return;
                }
                await NavigationUtils.Pop(Navigation, isOnTabReselected);
            }
            catch (Exception e)
            {
                await Utils.Utils.HandleError(e);
            }
        }
    }
}
