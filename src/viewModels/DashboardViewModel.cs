/*
 * Backs the dashboard screen. It loads the user's files and available services, highlights the
 * current file, and routes taps on services, files, the to-do list and the quality survey to the
 * matching pages or API calls. GetData loads files first and then services. The file step stores
 * the current file id, currency and names in Helpers.Settings, and later steps read them from
 * there. Every tap command turns itself off while its async work runs and back on when it
 * finishes, so repeated taps cannot start the same work twice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan.Common;
using SollaRia.Models.Zenvivan.Common.NAF;
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views;
using SollaRia.Views.NAFViews;
using SollaRia.Views.Popups;
using SollaRia.Views.QualityQuestionnaire;
using SollaRia.Views.ServiceAccommodation.Properties;
using SollaRia.Views.ServiceExpense;
using SollaRia.Views.ServiceExpense.Bank;
using SollaRia.Views.ServiceMove;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SollaRia.ViewModels
{
    /// <summary>
    /// The view model takes its navigation, dialog, popup and API services through the constructor
    /// rather than creating them itself.
    /// </summary>
    public class DashboardViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Filled by GetListNafCDCAsync and passed whole to NAFInfoPage when it has any entries.
        /// </summary>
        private ObservableCollection<NafCDC> nafCDCs = new ObservableCollection<NafCDC>();
        private ObservableCollection<File> _allFiles = new ObservableCollection<File>();
        private ObservableCollection<Views.CustomViews.CustomBlock> customblk = new ObservableCollection<Views.CustomViews.CustomBlock>();
        private File _fileData = new File();
        private ObservableCollection<Service> _allServices = new ObservableCollection<Service>();
        private ObservableCollection<FlyoutPageItem> _allServicesConverted = new ObservableCollection<FlyoutPageItem>();

        private ObservableCollection<FlyoutPageItem> _allToDos = new ObservableCollection<FlyoutPageItem>();
        private bool _isDropdownCountryVisible;
        private string _dropDownIcon = "down";
        private readonly JsonSerializerSettings _serializerSettings;
        private IApiService _apiService;
        private int _allServicesListHeight = 200;

        /// <summary>
        /// Can-execute flags for the commands. Each CanInitiate* method flips one of them and calls
        /// ChangeCanExecute, so bound controls refresh their enabled state.
        /// </summary>
        private bool _canTapServiceCommand = true;
        private bool _canTapFileCommand = true;
        private bool _canTapToDosSeeAllCommand = true;
        private bool _canTapDropDownCommand = true;
        private bool _canTapQualitySurveyCommand = true;

        /// <summary>
        /// Read once when the view model is created. Later changes to the setting reach Name only
        /// through its setter.
        /// </summary>
        private string _name = Helpers.Settings.FamChFirstName;

        bool showQQDropDown;

        #endregion

        #region properties

        public ObservableCollection<NafCDC> NafCDCs
        {
            set => SetProperty(ref nafCDCs, value);
            get => nafCDCs;
        }

        public ObservableCollection<File> AllFiles
        {
            set => SetProperty(ref _allFiles, value);
            get => _allFiles;
        }
        public ObservableCollection<Views.CustomViews.CustomBlock> CustomBlk
        {
            set => SetProperty(ref customblk, value);
            get => customblk;
        }

        public File FileData
        {
            set => SetProperty(ref _fileData, value);
            get => _fileData;
        }

        public ObservableCollection<Service> AllServices
        {
            set => SetProperty(ref _allServices, value);
            get => _allServices;
        }

        public ObservableCollection<FlyoutPageItem> AllServicesConverted
        {
            set => SetProperty(ref _allServicesConverted, value);
            get => _allServicesConverted;
        }

        public ObservableCollection<FlyoutPageItem> AllToDos
        {
            set => SetProperty(ref _allToDos, value);
            get => _allToDos;
        }

        /// <summary>
        /// Pixel height for the to-do list. The constructor sets it to show at most two rows.
        /// </summary>
        double _allToDosHeight = 0;

        public double AllToDosHeight
        {
            set => SetProperty(ref _allToDosHeight, value);
            get => _allToDosHeight;
        }
        public bool IsDropdownCountryVisible
        {
            set => SetProperty(ref _isDropdownCountryVisible, value);
            get => _isDropdownCountryVisible;
        }

        public string DropDownIcon
        {
            set => SetProperty(ref _dropDownIcon, value);
            get => _dropDownIcon;
        }

        /// <summary>
        /// Pixel height of the services grid, recalculated by GetListServices from the number of
        /// services.
        /// </summary>
        public int ServicesListHeight
        {
            set => SetProperty(ref _allServicesListHeight, value);
            get => _allServicesListHeight;
        }
       

        public ICommand OnTapFileCommand { get; }
        /// <summary>
        /// The cast to Command works because Command&lt;T&gt; derives from Xamarin.Forms Command,
        /// which provides ChangeCanExecute.
        /// </summary>
        void CanInitiateOnTapFile(bool value)
        {
            _canTapFileCommand = value;
            ((Command)OnTapFileCommand).ChangeCanExecute();
        }

        public ICommand OnTapServiceCommand { get; }
        void CanInitiateOnTapService(bool value)
        {
            _canTapServiceCommand = value;
            ((Command)OnTapServiceCommand).ChangeCanExecute();
        }

        public ICommand OnTapToDosSeeAllCommand { get; }
        void CanInitiateOnTapToDosSeeAll(bool value)
        {
            _canTapToDosSeeAllCommand = value;
            ((Command)OnTapToDosSeeAllCommand).ChangeCanExecute();
        }

        public ICommand OnTapDropDownCommand { get; }

        public ICommand OnTapQualitySurveyCommand { get; }

        void CanInitiateOnTapQualitySurvey(bool value)
        {
            _canTapQualitySurveyCommand = value;
            ((Command)OnTapQualitySurveyCommand).ChangeCanExecute();
        }

        #endregion

        #region constructor

        /// <summary>
        /// Everything in the constructor runs inside one try block. If any step throws, the error
        /// goes to Utils.HandleError and any members after that step stay unset.
        /// </summary>
        public DashboardViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            try
            {
                // Tags analytics with the stored file id, so later events from this session can be
                // grouped by user.
                Microsoft.AppCenter.AppCenter.SetUserId($"[{Helpers.Settings.FamNId}]");

                AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string>
                {
                    { "Settings.FamNId", $"[{Helpers.Settings.FamNId}]" },
                    { "Settings.FamsNId", $"[{Helpers.Settings.FamsNId}]" },
                    { "Settings.Language", $"[{Helpers.Settings.Language}]" }
                });

                _apiService = apiService;
                Navigation = navigation;
                Dialogs = dialogs;
                PopupNavigation = popupNavigation;

                // Seeds the to-do list with four fixed entries, each pointing at DashboardPage.
                AllToDos = new ObservableCollection<FlyoutPageItem>();

                AllToDos.Add(new FlyoutPageItem() { Title = "Document name", IconSource = "web.png", TargetType = typeof(DashboardPage) });
                AllToDos.Add(new FlyoutPageItem() { Title = "Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. ", IconSource = "right_arrow.png", TargetType = typeof(DashboardPage) });
                AllToDos.Add(new FlyoutPageItem() { Title = "Trave", IconSource = "web.png", TargetType = typeof(DashboardPage) });
                AllToDos.Add(new FlyoutPageItem() { Title = "Schoo", IconSource = "web.png", TargetType = typeof(DashboardPage) });

                // Caps the visible rows at two, each 68 units tall. With the four entries above:
                // min(4, 2) = 2, so 2 * 68 = 136.
                var elementCount = AllToDos.Count > 2 ? 2 : AllToDos.Count;
                AllToDosHeight = elementCount * 68;

                // The generic command receives the tapped Service as its parameter. Its
                // can-execute ignores the parameter and reads only the flag.
                OnTapServiceCommand = new Command<Service>(async (Service selectedService) => await OnTapService(selectedService), (Service selectedService) => _canTapServiceCommand);

                OnTapToDosSeeAllCommand = new Command(async () => await OnTapToDosSeeAll(), () => _canTapToDosSeeAllCommand);

                OnTapDropDownCommand = new Command(() => OnTapDropDown(), () => _canTapDropDownCommand);

                OnTapFileCommand = new Command<Models.Zenvivan.Dashboard.File>(async (File selectedFile) => await OnTapFile(selectedFile), (File selectedFile) => _canTapFileCommand);


                OnTapQualitySurveyCommand = new Command(async () => await OnTapQualitySurvey(),() => _canTapQualitySurveyCommand);

            }
            catch (Exception ex)
            {
                Utils.Utils.HandleError(ex);
            }
        }

        /// <summary>
        /// Keeps the command disabled while GetListQQAsync fetches the survey list and possibly
        /// navigates, then re-enables it. The numeric result of the fetch is not used here.
        /// </summary>
        async Task OnTapQualitySurvey()
        {
            CanInitiateOnTapQualitySurvey(false);

            AppCenterUtils.TrackEvent(
                $"{nameof(DashboardViewModel)}.{nameof(OnTapQualitySurvey)}"
            );

            await GetListQQAsync();

            CanInitiateOnTapQualitySurvey(true);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Runs GetDataAsync through AppPostAndGetApiRequestUtils.GetData with the shared
        /// UserDialogs instance and the localized loading message.
        /// </summary>
        public void GetData()
        {
            AppPostAndGetApiRequestUtils.GetData(UserDialogs.Instance, AppResource.LOADING_MSG, GetDataAsync);
        }

        /// <summary>
        /// Loads files before services, so Settings.FamsNId and DestinationCurrency are already
        /// updated when the service list is requested.
        /// </summary>
        private async Task<double> GetDataAsync()
        {
            var resultGetListFiles = await GetListFiles();
            AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string>
             {
                 { $"await GetListFiles()", resultGetListFiles.ToString() }
             });

            var resultGetListServices = await GetListServices();
            AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string>
             {
                 { $"GetListServices()", resultGetListServices.ToString() }
             });

            // The sum counts failures: GetListFiles gives 1 on a null or error response and 0 on
            // success, and GetListServices always gives 0. So 0 means both loads completed.
            return resultGetListFiles + resultGetListServices;
        }
        #endregion

        #region private helpers

        /// <summary>
        /// Fetches the file list and marks the file whose FAMS_N_ID equals Settings.FamsNId as
        /// current. The return is 0 on success, or 1 after the null-response handler or an error
        /// popup.
        /// </summary>
        public async Task<double> GetListFiles()
        {
            var result = await _apiService.GetListFiles();

            // A null response skips all state changes, so AllFiles and FileData keep their earlier
            // values.
            if (result == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                return 1;
            }

            var error_msg = AppPostAndGetApiRequestUtils.GetErrorMsg(result.ReferenceErrorCode);

            // An empty message from GetErrorMsg is treated as success. Any other text is shown to
            // the user in an AlertPopup.
            if (error_msg == String.Empty)
            {
                AllFiles = new ObservableCollection<File>(result.Result);

                // Find returns the first match, or null when no file carries the stored id. In
                // that case the name and badge steps below are skipped.
                FileData = AllFiles.ToList().Find(t => t.FAMS_N_ID == Helpers.Settings.FamsNId);

                // Gives the current file a red border and every other file a white one. If several
                // files share the stored id, all of them turn red and DestinationCurrency ends up
                // with the last one's currency.
                foreach (var file in AllFiles.ToList())
                {
                    if (file.FAMS_N_ID == Helpers.Settings.FamsNId)
                    {
                        file.BorderColor = "red";

                        Helpers.Settings.DestinationCurrency = file.DestinationCurency;
                    }
                    else
                    {
                        file.BorderColor = "#FFFFFF"; 
                    }
                }

                // Copies the current file's names into Settings, so other screens can read them
                // without this view model.
                if (FileData != null)
                {
                    AppCenterUtils.TrackEvent(
                        $"{nameof(DashboardViewModel)}.{nameof(GetListFiles)}",
                        new Dictionary<string, string>
                        {
                            {"FileData?.FAM_CH_PRENOM", FileData?.FAM_CH_PRENOM.ToString()},
                            {"FileData?.FAM_CH_NOM", FileData?.FAM_CH_NOM.ToString()}
                        }
                    );

                    Helpers.Settings.FamChFirstName = FileData.FAM_CH_PRENOM;
                    Helpers.Settings.FamChLastName = FileData.FAM_CH_NOM;

                    // The badge messages are sent on the main thread because their subscribers may
                    // update UI. A positive NbNewMessages sends "ChangeText" with the count, and
                    // zero or less sends "RemoveBadge".
                    MainThread.BeginInvokeOnMainThread(()=> 
                    {
                        if (FileData.NbNewMessages > 0)
                        {
                            AppCenterUtils.TrackEvent(
                                $"{nameof(DashboardViewModel)}.{nameof(GetListFiles)}",
                                new Dictionary<string, string>
                                {
                            { "MessagingCenter.Send", "ChangeText" }
                                }
                            );
                            MessagingCenter.Send(this, "ChangeText", FileData.NbNewMessages.ToString());
                        }
                        else
                        {
                            AppCenterUtils.TrackEvent(
                                                            $"{nameof(DashboardViewModel)}.{nameof(GetListFiles)}",
                                                            new Dictionary<string, string>
                                                            {
                            { "MessagingCenter.Send", "RemoveBadge" }
                                                            }
                                                        );
                            MessagingCenter.Send(this, "RemoveBadge");
                        }
                    });
                }

                // BorderColor was changed on the items inside the collection. Replacing the whole
                // collection makes bound lists rebind and show the new colors.
                AllFiles = new ObservableCollection<File>(AllFiles);//to fire property-changed

                // Raised again explicitly, so bindings refresh even when FileData ended up with
                // the same reference as before.
                OnPropertyChanged("FileData");

                return 0;
            }
            else
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(error_msg, "CLOSE", this),false);
                return 1;
            }
        }

        /// <summary>
        /// Loads services through BusinessLogic rather than _apiService. It always returns 0, and a
        /// null result leaves the current list and height unchanged.
        /// </summary>
        public async Task<double> GetListServices()
        {
            AppCenterUtils.TrackEvent(
                $"{nameof(DashboardViewModel)}.{nameof(GetListServices)}"
            );
            var result = await BusinessLogic.SharedInstance().GetListServices();

            if (result != null)
            {
                AllServices = new ObservableCollection<Service>(result);
                foreach (var item in AllServices)
                {
                    // Builds an embedded-resource path from each service's SVG name, for the icon
                    // to load from the app assembly.
                    item.ImageIcon = $"resource://SollaRia.Resources.{item.PAB_CH_IMAGE_SVG}";
                }

                // Lays services out two per 155-unit row. Two services give 155. Five give (5 / 2)
                // * 155 + 1 * 155 = 465. Four give (4 / 2) * 155 = 310. An empty list gives 0.
                if (AllServices.Count == 2)
                {
                    ServicesListHeight = 155;
                }
                else if (AllServices.Count % 2 > 0)
                {
                    int nb = (AllServices.Count / 2) * 155;
                    ServicesListHeight = nb + (AllServices.Count % 2 * 155);
                }
                else
                {
                    ServicesListHeight = (AllServices.Count / 2) * 155;
                }


                // Raised again after the loop above has set ImageIcon on items already inside the
                // new collection.
                OnPropertyChanged("AllServices");
                OnPropertyChanged("ServicesListHeight");
            }
            return 0;
        }

        /// <summary>
        /// Disables the command, records the service id and label in Settings, then routes by
        /// PAB_N_ID. Unlisted ids re-enable the command and do nothing else.
        /// </summary>
        public async Task OnTapService(Service selectedService)
        {
            CanInitiateOnTapService(false);
            
            AppCenterUtils.TrackEvent(
                $"{nameof(DashboardViewModel)}.{nameof(OnTapService)}",
            new Dictionary<string, string>
            {
                {"selectedService?.PAB_N_ID", selectedService?.PAB_N_ID.ToString()},
                {"selectedService?.TPAB_CH_LIBELLE", selectedService?.TPAB_CH_LIBELLE.ToString()}
            }
        );

            long id = selectedService.PAB_N_ID;
            // PabNId must be saved before the switch, because GetListNafCDCAsync reads it to pick
            // a page when the NAF list is empty.
            Helpers.Settings.PabNId = id;
            Helpers.Settings.ServiceName = selectedService.TPAB_CH_LIBELLE;

            // Id 2 opens moves, 4 opens travel, and 8 opens departure info. Ids 3, 5, 6, 7 and 9
            // first load NAF entries, and 12 checks the bank details before opening expenses.
            switch (id)
            {
                case 2:
                    await Navigation?.PushAsync(new MovesListPage(false), false);
                    break;
                case 3:
                case 5:
                case 6:
                case 7:
                case 9:
                    await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetListNafCDCAsync);
                    break;
                case 12:
                    // GetRequestTestBank supplies the call, and OnRequestTestBankSuccess receives
                    // its response to choose the next page.
                    await AppPostAndGetApiRequestUtils.GetDataObj<ApiResponseBaseResult<bool>>(PopupNavigation, true, Dialogs, AppResource.LOADING_MSG, GetRequestTestBank, OnRequestTestBankSuccess);
                    break;
                case 4:
                    await Navigation?.PushAsync(new TravelPage(), false);
                    break;
                case 8:
                    await Navigation?.PushAsync(new DepartureInfoPage(), false);
                    break;
                default:
                    CanInitiateOnTapService(true);
                    return;
            }

            CanInitiateOnTapService(true);
        }

        async Task OnTapToDosSeeAll()
        {
            CanInitiateOnTapToDosSeeAll(false);

            await Navigation?.PushAsync(new ToDosPage(), false);

            CanInitiateOnTapToDosSeeAll(true);
        }

        /// <summary>
        /// Returns the bank-check response unchanged, for the request helper to pass to
        /// OnRequestTestBankSuccess.
        /// </summary>
        public async Task<ApiResponseBase<ApiResponseBaseResult<bool>>> GetRequestTestBank()
        {
            return await _apiService.GetTestBank();
        }
        /// <summary>
        /// A false res opens BankInfoPage so bank details can be entered. A true res goes straight
        /// to ExpensesPage. Always returns 0.
        /// </summary>
        public async Task<double> OnRequestTestBankSuccess(ApiResponseBase<ApiResponseBaseResult<bool>> data)
        {
            if (!data.Result.res)
            {
                AppCenterUtils.TrackEvent(
                    $"{nameof(DashboardViewModel)}.GetTestBankAsync",
                    new Dictionary<string, string>
                    {
                        { "Navigation?.PushAsync", "new BankInfoPage()" }
                    }
                );
                await Navigation?.PushAsync(new BankInfoPage(), false);
            }
            else
            {
                AppCenterUtils.TrackEvent(
                    $"{nameof(DashboardViewModel)}.GetTestBankAsync",
                    new Dictionary<string, string>
                    {
                        { "Navigation?.PushAsync", "new ExpensesPage()" }
                    }
                );
                await Navigation?.PushAsync(new ExpensesPage(), false);
            }
            return 0;
        }

        /// <summary>
        /// Switching files updates the selection and Settings, toggles the file dropdown, and then
        /// reloads the services under a loading dialog.
        /// </summary>
        async Task OnTapFile(File selectedFile)
        {
            CanInitiateOnTapFile(false);

            AppCenterUtils.TrackEvent(
                $"{nameof(DashboardViewModel)}.{nameof(OnTapFile)}",
                new Dictionary<string, string>
                {
                    { "selectedFile?.FAMS_N_ID", selectedFile?.FAMS_N_ID.ToString() }
                }
            );

            // Settings are updated before the reload below, so the service request runs with the
            // new file's id and currency already stored.
            changeCurrentFile(selectedFile);

            // The file list is shown inside this dropdown, so toggling it after a selection
            // changes its visibility and arrow icon.
            OnTapDropDown();

            await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetListServices);

            CanInitiateOnTapFile(true);
        }

        /// <summary>
        /// Makes the tapped file current: it stores its id and currency in Settings, sets FileData,
        /// and recolors the borders. The parameter must not be null, since its fields are read
        /// right away.
        /// </summary>
        private void changeCurrentFile(File selectedFile)
        {
            Helpers.Settings.FamsNId = selectedFile.FAMS_N_ID;
            Helpers.Settings.DestinationCurrency = selectedFile.DestinationCurency;


            // The Select calls below have side effects and are lazy. ToList forces them to run,
            // and without it no border color would change.
            FileData = selectedFile;

            //set all bg to none
            AllFiles.Where(s => s.FAMS_N_ID != selectedFile.FAMS_N_ID).Select(s =>
            {
                s.BorderColor = "#FFFFFF";
                return s;
            }).ToList();

            //set current bg to red
            AllFiles.Where(s => s.FAMS_N_ID == selectedFile.FAMS_N_ID).Select(s =>
            {
                s.BorderColor = "red";
                return s;
            }).ToList();
            // Rebuilt for the same reason as in GetListFiles: it makes bound views pick up the
            // recolored items.
            AllFiles = new ObservableCollection<File>(AllFiles);//to fire property-changed

        }

        /// <summary>
        /// Flips visibility and keeps the icon in step: "up" while open, "down" while closed.
        /// </summary>
        void OnTapDropDown()
        {
            if (IsDropdownCountryVisible == false)
            {
                IsDropdownCountryVisible = true;
                DropDownIcon = "up";
            }
            else
            {
                IsDropdownCountryVisible = false;
                DropDownIcon = "down";
            }
        }


        /// <summary>
        /// Loads NAF entries for the chosen service. If there are any, they open in NAFInfoPage. If
        /// not, Settings.PabNId picks the list page. Always returns 0, including after a null
        /// response.
        /// </summary>
        public async Task<double> GetListNafCDCAsync()
        {
            AppCenterUtils.TrackEvent(
                $"{nameof(DashboardViewModel)}.{nameof(GetListNafCDCAsync)}"
            );
            var result = await _apiService.GetListNafCDC();

            if (result == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                return 0;
            }

            var error_msg = AppPostAndGetApiRequestUtils.GetErrorMsg(result.ReferenceErrorCode);

            if (error_msg == String.Empty)
            {

                NafCDCs = new ObservableCollection<NafCDC>(result.Result);

                // Only an empty result falls through to the per-service pages: 3 opens
                // accommodation, 5 opens schools, and any other id opens immigration.
                if (NafCDCs?.Count > 0)
                {
                    await Navigation?.PushAsync(new NAFInfoPage(NafCDCs), true);
                }
                else
                {
                    switch (Helpers.Settings.PabNId)
                    {
                        case 3:
                            await Navigation?.PushAsync(new AccommodationListPage(), true);
                            break;
                        case 5:
                            await Navigation?.PushAsync(new SchoolListPage(), false);
                            break;
                        default:
                            await Navigation?.PushAsync(new ImmigrationListPage(), false);
                            break;
                    }
                }

            }
            else
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(error_msg, "CLOSE"),false);
            }

            return 0;
        }
        #endregion

        #region Quality Survey QQ

        public string Name
        {
            set => SetProperty(ref _name, value);
            get => _name;
        }
        private ObservableCollection<QQCDC> listofQQ = new ObservableCollection<QQCDC>();
        public ObservableCollection<QQCDC> ListofQQ
        {
            set => SetProperty(ref listofQQ, value);
            get => listofQQ;
        }
        private QQCDC selectedQQ = new QQCDC();
        public QQCDC SelectedQQ {
            set => SetProperty(ref selectedQQ, value);
            get => selectedQQ;
        }
        public bool ShowQQDropdown
        {
            set => SetProperty(ref showQQDropDown, value);
            get => showQQDropDown;
        }
        /// <summary>
        /// Fetches the quality questionnaires and preselects the first one. With several, it shows
        /// a dropdown page bound to this view model. With exactly one, it opens that questionnaire
        /// directly. With none, it stays put.
        /// </summary>
        public async Task<double> GetListQQAsync()
        {
            
            var result = await _apiService.GetListQQ();

            if (result == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                return 0;
            }

            var error_msg = AppPostAndGetApiRequestUtils.GetErrorMsg(result.ReferenceErrorCode);

            if (error_msg == String.Empty)
            {
                // Replacing the collection drops any earlier selection. SelectedQQ is reset to the
                // first entry below.
                ListofQQ = new ObservableCollection<QQCDC>(result.Result);
                if(ListofQQ.Count>0)
                {
                    SelectedQQ = ListofQQ[0];

                    OnPropertyChanged("SelectedQQ");

                    // QQInfoPage gets this instance, so the choice made there lands in SelectedQQ,
                    // and GotoQQPage can open it.
                    if (ListofQQ?.Count > 1)
                    {
                        //To show RecordsQQ Drop Down list
                        ShowQQDropdown = true;

                        await Navigation?.PushAsync(new QQInfoPage(this), false);

                    }
                    else
                    {
                        Navigation?.PushAsync(new QualityQuestionnairePage(SelectedQQ.Idcdc), false);
                    }

                }

            }
            else
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(error_msg, "CLOSE"),false);
            }

            return 0;
        }

        /// <summary>
        /// Opens the questionnaire for the current SelectedQQ, and does nothing when no
        /// questionnaire is selected.
        /// </summary>
        public async void GotoQQPage()
        {
            if(SelectedQQ!=null)
            Navigation?.PushAsync(new QualityQuestionnairePage(SelectedQQ.Idcdc), false);
        }

       

        #endregion

    }
}
