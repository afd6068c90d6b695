/*
 * Drives a message screen with a row of service tabs, headed by an "all" tab, above a list of
 * communications filtered by the selected service id. GetData resets the selection to 0 and runs
 * GetDataAsync under a loading dialog. GetDataAsync builds the all tab, then loads the services,
 * then the communications, in that order: the service list inserts AllServiceTab at index 0, and
 * the communication query reads SelectedDprNId. Tapping a tab sets the id, reloads the
 * communications, recolours the tabs on the main thread and scrolls the page's SfListView to the
 * tab. Each command turns its own CanExecute off while its handler runs.
 */
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views;
using SollaRia.Views.FlyoutMenu;
using SollaRia.Views.Popups;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels
{
    public class MessagesListViewModel : BaseViewModel, MessagesListViewModel.IHasSfListViewModelForMessages
    {
        /// <summary>
        /// Pseudo-service with DPR_N_ID 0 that stands for all services. BuildAllServiceTab replaces
        /// it on each load.
        /// </summary>
        private Service allServiceTab = new Service();
        ObservableCollection<Service> _allServices = new ObservableCollection<Service>();
        ObservableCollection<Models.Zenvivan.Communication.Communication> _allCommunications = new ObservableCollection<Models.Zenvivan.Communication.Communication>();

        private IApiService _apiService;
        /// <summary>
        /// Id of the highlighted tab, also passed to GetListCommunications. The value 0 selects the
        /// all tab.
        /// </summary>
        private long _selectedDprNId = 0;
        private bool _canTapMenuCommand = true;
        private bool _canTapMicCommand = true;
        private bool _canTapNewMsgCommand = true;
        private bool _canTapServiceCommand = true;

        /// <summary>
        /// Lets the page hand over its SfListView so the view model can scroll it.
        /// </summary>
        public interface IHasSfListView
        {
            Syncfusion.ListView.XForms.SfListView SfListview { get; }
        }

        /// <summary>
        /// Implemented by this class, so a page can assign itself to View.
        /// </summary>
        public interface IHasSfListViewModelForMessages
        {
            IHasSfListView View { get; set; }
        }

        public Service AllServiceTab { get => allServiceTab; set => SetProperty(ref allServiceTab, value); }
        public long SelectedDprNId { get => _selectedDprNId; set => SetProperty(ref _selectedDprNId, value); }
        public ObservableCollection<Service> AllServices { get => _allServices; set => SetProperty(ref _allServices, value); }
        public ObservableCollection<Models.Zenvivan.Communication.Communication> AllCommunications { get => _allCommunications; set => SetProperty(ref _allCommunications, value); }
        public ICommand OnTapMenuCommand { get; }
        /// <summary>
        /// Stores the flag read by the command's CanExecute and raises CanExecuteChanged so bound
        /// controls query it again. The three methods below follow the same pattern.
        /// </summary>
        private void CanInitiateOnTapMenu(bool value)
        {
            _canTapMenuCommand = value;
            (OnTapMenuCommand as Command).ChangeCanExecute();
        }
        public ICommand OnTapMicCommand { get; }
        private void CanInitiateOnTapMic(bool value)
        {
            _canTapMicCommand = value;
            (OnTapMicCommand as Command).ChangeCanExecute();
        }
        public ICommand OnTapNewMsgCommand { get; }
        private void CanInitiateOnTapNewMsg(bool value)
        {
            _canTapNewMsgCommand = value;
            (OnTapNewMsgCommand as Command).ChangeCanExecute();
        }
        public ICommand OnTapServiceCommand { get; }
        private void CanInitiateOnTapService(bool value)
        {
            _canTapServiceCommand = value;
            (OnTapServiceCommand as Command).ChangeCanExecute();
        }
        public MessagesListViewModel(INavigation navigation, Acr.UserDialogs.IUserDialogs dialogs, Rg.Plugins.Popup.Contracts.IPopupNavigation popupNavigation, IApiService apiService)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;


            OnTapMenuCommand = new Command(async () => await OnTapMenu(), () => _canTapMenuCommand);
            OnTapNewMsgCommand = new Command(async () => await OnTapNewMsg(), () => _canTapNewMsgCommand);
            OnTapMicCommand = new Command(async () => await OnTapMic(), () => _canTapMicCommand);
            // The handler is async void, so the command does not wait for the tap handling to
            // finish.
            OnTapServiceCommand = new Command<Service>(selectedService => OnTapService(selectedService), selectedService => _canTapServiceCommand);
        }

        /// <summary>
        /// SelectedDprNId is reset to 0 before loading, so the all tab is highlighted and the
        /// communications of every service are requested.
        /// </summary>
        public void GetData()
        {
            AppCenterUtils.TrackTriggerEvent(this);

            SelectedDprNId = 0;
            AppPostAndGetApiRequestUtils.GetData(Acr.UserDialogs.UserDialogs.Instance, AppResource.LOADING_MSG, GetDataAsync);
        }

        /// <summary>
        /// The loaders run one after another. Every loader shown here returns 0, so the sum is 0.
        /// </summary>
        private async Task<double> GetDataAsync()
        {
            await BuildAllServiceTab();

            double resultGetCommonListServices = await GetCommonListServices();
            AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string> { { "await GetCommonListServices()", resultGetCommonListServices.ToString() } });

            double resultGetListCommunications = await GetListCommunicationsAsync();
            AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string> { { "await GetListCommunicationsAsync()", resultGetListCommunications.ToString() } });

            return resultGetCommonListServices + resultGetListCommunications;
        }

        public async Task<double> BuildAllServiceTab()
        {
            try
            {
                AllServiceTab = new Service { WidthSize = 100, DPR_N_ID = 0, TPAB_CH_LIBELLE = AppResource.COMMON_SERVICE_ALL, CachedImageSrc = "message", BackgroundColor = "#1A1A1A", TextColor = "#FFFFFF", Avancement = 100, PAB_CH_PROGRESS_BAR = false };
                // Highlighting is chosen by comparing ids. On a fresh load both ids are 0, giving
                // a dark #1A1A1A background and white text. These two assignments override the
                // colours set in the initializer.
                AllServiceTab.BackgroundColor = (AllServiceTab.DPR_N_ID == SelectedDprNId) ? "#1A1A1A" : "#FFFFFF";
                AllServiceTab.TextColor = (AllServiceTab.DPR_N_ID == SelectedDprNId) ? "#FFFFFF" : "#1A1A1A";
                OnPropertyChanged("AllServiceTab");
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            return 0;
        }

        public async Task<double> GetCommonListServices()
        {
            try
            {
                List<Service> services = await BusinessLogic.SharedInstance().GetCommonListServicesCommunication(true);
                AllServices = new ObservableCollection<Service>(services);

                if (AllServices != null)
                {
                    if (AllServices.Count > 0)
                    {
                        foreach (Service _service in AllServices)
                        {
                            _service.ImageIcon = "resource://SollaRia.Resources." + _service.PAB_CH_IMAGE_SVG;
                            _service.TextColor = (_service.DPR_N_ID == SelectedDprNId) ? "#FFFFFF" : "#1A1A1A";
                            _service.BackgroundColor = (_service.DPR_N_ID == SelectedDprNId) ? "#1A1A1A" : "#FFFFFF";
                        }

                        // The list is rebuilt after the items are edited, so bindings receive a
                        // new collection instance.
                        AllServices = new ObservableCollection<Service>(AllServices);
                    }

                    // The all tab is inserted even when no services came back, so the row always
                    // shows at least that tab.
                    AllServices.Insert(0, AllServiceTab);
                }

                OnPropertyChanged("AllServices");
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            return 0;
        }

        private async Task<double> GetListCommunicationsAsync()
        {
            ApiResponseBase<List<Models.Zenvivan.Communication.Communication>> response = await _apiService.GetListCommunications(SelectedDprNId);
            // Cleared before the response is checked, so a null or failed response leaves the list
            // empty.
            AllCommunications = new ObservableCollection<Models.Zenvivan.Communication.Communication>();

            if (response == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
            }
            else
            {
                // An empty message from GetErrorMsg is treated as success.
                string messageError = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);

                if (messageError == "")
                {
                    AllCommunications = new ObservableCollection<Models.Zenvivan.Communication.Communication>(response.Result);
                    OnPropertyChanged("AllCommunications");

                    // Set only on success, so HasNoMsg keeps its previous value after an error.
                    HasNoMsg = (response?.Result.Count == 0);
                }
                else
                {
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(messageError, "CLOSE"));
                }
            }

            return 0;
        }

        /// <summary>
        /// Turns the service command off and logs the tap. It then sets the id before reloading,
        /// because GetListCommunicationsAsync reads SelectedDprNId. Finally it recolours the tabs
        /// and turns the command back on.
        /// </summary>
        private async void OnTapService(Service selectedService)
        {
            CanInitiateOnTapService(false);
            AppCenterUtils.TrackEvent("MessagesListViewModel.OnTapService", new Dictionary<string, string>
            {
                { "selectedService?.DPR_N_ID", selectedService?.DPR_N_ID.ToString() },
                { "selectedService?.TPAB_CH_LIBELLE", selectedService?.TPAB_CH_LIBELLE.ToString() }
            });
            SelectedDprNId = selectedService.DPR_N_ID;

            await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetListCommunicationsAsync);
            await changeCurrentService(selectedService);
            CanInitiateOnTapService(true);
        }

        private async Task changeCurrentService(Service selectedService)
        {
            // Runs on the main thread because it changes bound item colours and scrolls the view.
            Device.BeginInvokeOnMainThread(() =>
            {
                // ToList forces the lazy Select to run. Without it the colour setters would never
                // be called.
                AllServices.Where(s => s.DPR_N_ID != selectedService.DPR_N_ID).Select(s => { s.TextColor = "#1A1A1A"; s.BackgroundColor = "#FFFFFF"; return s; }).ToList();
                AllServices.Where(s => s.DPR_N_ID == selectedService.DPR_N_ID).Select(s => { s.TextColor = "#FFFFFF"; s.BackgroundColor = "#1A1A1A"; return s; }).ToList();

                // A new instance makes SetProperty notify bindings of the recoloured list.
                AllServices = new ObservableCollection<Service>(AllServices);

                // Scrolls after the colours are updated.
                ScrollToItem(selectedService);
            });
        }

        /// <summary>
        /// Pushes the side menu without animation. The command is turned back on only after the
        /// push completes.
        /// </summary>
        private async Task OnTapMenu()
        {
            CanInitiateOnTapMenu(false);
            AppCenterUtils.TrackEvent("MessagesListViewModel.OnTapMenu");
            await Navigation?.PushAsync(new SideMenuPage(), false);
            CanInitiateOnTapMenu(true);
        }

        private async Task OnTapNewMsg()
        {
            CanInitiateOnTapNewMsg(false);
            AppCenterUtils.TrackEvent("MessagesListViewModel.OnTapNewMsg");
            // The "TEXT" argument opens the new message page in text mode. OnTapMic passes "VOICE"
            // to the same page.
            await Navigation?.PushAsync(new MessageNewPage("TEXT"), false);
            CanInitiateOnTapNewMsg(true);
        }

        private async Task OnTapMic()
        {
            CanInitiateOnTapMic(false);
            // Unlike the other handlers, this one logs no analytics event.
            await Navigation?.PushAsync(new MessageNewPage("VOICE"), false);
            CanInitiateOnTapMic(true);
        }

        /// <summary>
        /// Set by the page. While it is null, or the page has no SfListview, ScrollToItem does
        /// nothing.
        /// </summary>
        public IHasSfListView View { get; set; }

        private void ScrollToItem(Service selService)
        {
            // Makes the tapped service visible in the list without animation.
            if (View != null && View.SfListview != null)
            {
                ((Syncfusion.ListView.XForms.SfListView)(View.SfListview)).ScrollTo(selService, Syncfusion.ListView.XForms.ScrollToPosition.MakeVisible, false);
            }
        }
    }
}
