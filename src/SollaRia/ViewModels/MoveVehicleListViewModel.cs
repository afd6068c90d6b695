/*
 * Shows the vehicle item files from IApiService and lets the user edit or delete one through a
 * per-row option menu, or open the page for adding a new one. Unlike the room-file view model, the
 * constructor only wires services and commands, and the owner calls GetData to load the list.
 * OnTapOption remembers the tapped row's SfPopupLayout so the edit and delete handlers can dismiss
 * it before navigating or asking for confirmation. Deletion is two-step: OnTapOptionDelete stores
 * the item in SelectedItemFile, and DeleteVehicleItem later deletes by that item's IdItem and
 * reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;

using Xamarin.Forms;

using Acr.UserDialogs;

using Rg.Plugins.Popup.Contracts;

using SollaRia.Models;
using SollaRia.Models.Zenvivan.ServiceMove;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.i18n;
using SollaRia.Views.ServiceMove;
using SollaRia.Helpers;
using SollaRia.Views.Popups;

using Newtonsoft.Json;
using System.Runtime.InteropServices;
using Syncfusion.XForms.PopupLayout;

namespace SollaRia.ViewModels
{
    public class MoveVehicleListViewModel : BaseViewModel
    {
        #region Fields

        IApiService _apiService;

        /// <summary>
        /// Option menu of the row last tapped. It is replaced on each OnTapOption and dismissed by
        /// the edit and delete handlers; it is null until the first tap, hence the null-conditional
        /// calls.
        /// </summary>
        SfPopupLayout _currentSfPopupLayoutOptionBtn;

        /// <summary>
        /// Gate flags behind each command's CanExecute, cleared while the matching handler runs.
        /// </summary>
        private bool _canTapOptionEditCommand = true;
        private bool _canTapOptionDeleteCommand = true;

        private ObservableCollection<ItemFile> _allVehicles = new ObservableCollection<ItemFile>();

        /// <summary>
        /// Item that DeleteVehicleItemAsync deletes; set only when a delete is tapped.
        /// </summary>
        private ItemFile _selectedItemFile = new ItemFile();

        /// <summary>
        /// Start with the list hidden and the empty-state image shown; GetVehicleListAsync keeps
        /// the two flags opposite.
        /// </summary>
        private bool _vehicleListVisible;

        private bool _noVehicleImgVisible = true;

        #endregion


        #region Properties

        /// <summary>
        /// Host page passed to the confirmation popup and to AddVehicleItemPage; the owning page
        /// assigns it.
        /// </summary>
        public ContentPage CurrentPage;

        #endregion
        #region Commands
        public ICommand OnTapOptionEditCommand { get; }
        /// <summary>
        /// Stores the flag and raises CanExecuteChanged so bound controls re-read it;
        /// CanInitiateOnTapOptionDelete does the same for delete.
        /// </summary>
        private void CanInitiateOnTapOptionEdit(bool value)
        {
            _canTapOptionEditCommand = value;
            ((Command)OnTapOptionEditCommand).ChangeCanExecute();
        }

        public ICommand OnTapOptionDeleteCommand { get; }
        private void CanInitiateOnTapOptionDelete(bool value)
        {
            _canTapOptionDeleteCommand = value;
            ((Command)OnTapOptionDeleteCommand).ChangeCanExecute();
        }

        public ObservableCollection<ItemFile> AllVehicles
        {
            get => _allVehicles;
            set
            {
                _ = SetProperty(ref _allVehicles, value);
            }
        }

        public ItemFile SelectedItemFile
        {
            get => _selectedItemFile;
            set
            {
                _ = SetProperty(ref _selectedItemFile, value);
            }
        }

        public bool VehicleListVisible
        {
            get => _vehicleListVisible;
            set
            {
                _ = SetProperty(ref _vehicleListVisible, value);
            }
        }

        public bool NoVehicleImgVisible
        {
            get => _noVehicleImgVisible;
            set
            {
                _ = SetProperty(ref _noVehicleImgVisible, value);
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor with required arguments
        /// </summary>
        public MoveVehicleListViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            _apiService = apiService;

            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            // Both commands receive the ItemFile of the tapped row as parameter.
            OnTapOptionEditCommand = new Command<ItemFile>(async (selectedItemFile) => { await OnTapOptionEdit(selectedItemFile); }, (selectedItemFile) => { return _canTapOptionEditCommand; });
            OnTapOptionDeleteCommand = new Command<ItemFile>(async (selectedItemFile) => { await OnTapOptionDelete(selectedItemFile); }, (selectedItemFile) => { return _canTapOptionDeleteCommand; });
        }
        #endregion

        #region Public/Internal methods
        public void GetData()
        {
            // Runs GetVehicleListAsync behind the loading message and does not await it.
            AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, new GetRequest(GetDataAsync));
        }

        /// <summary>
        /// For initialization background thread operations.
        /// </summary>
        /// <returns>Always 0.</returns>
        private async Task<double> GetDataAsync() { return await GetVehicleListAsync(); }

        /// <summary>
        /// Handle Tap event for the option button.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Tap event arguments.</param>
        public void OnTapOption(object sender, EventArgs e)
        {
            // The sender must be a StackLayout, or the cast yields null and the Parent access
            // throws. If its parent is not an SfPopupLayout, the field becomes null and no menu
            // opens.
            _currentSfPopupLayoutOptionBtn = ((sender as StackLayout).Parent as SfPopupLayout);
            if (Device.RuntimePlatform == "iOS")
                _currentSfPopupLayoutOptionBtn?.Show(false);
            else
                _currentSfPopupLayoutOptionBtn?.ShowAtTouchPoint();
        }
        private async Task OnTapOptionEdit(ItemFile selectedVehicleItemFile)
        {
            CanInitiateOnTapOptionEdit(false);
            // The menu is dismissed first so it does not stay open over the pushed page.
            _currentSfPopupLayoutOptionBtn?.Dismiss();

            // Opens AddVehicleItemPage for the existing item with the last flag true;
            // OnLoadAddVehicleItem passes a new RoomFile and false instead.
            await Navigation?.PushAsync(new AddVehicleItemPage(this.CurrentPage, null, selectedVehicleItemFile, null, true), false);
            CanInitiateOnTapOptionEdit(true);
        }

        private async Task OnTapOptionDelete(ItemFile selectedVehicleItemFile)
        {
            CanInitiateOnTapOptionDelete(false);
            _currentSfPopupLayoutOptionBtn?.Dismiss();


            // Stored for DeleteVehicleItemAsync, which reads SelectedItemFile rather than a
            // parameter.
            SelectedItemFile = selectedVehicleItemFile;
            await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(this.CurrentPage, AppResource.DO_YOU_WANT_TO_DELETE_VEHICLE_ITEM));
            CanInitiateOnTapOptionDelete(true);
        }

        /// <summary>
        /// Gets the list of vehicle items.
        /// </summary>
        /// <returns>Always 0.</returns>
        public async Task<double> GetVehicleListAsync()
        {
            try
            {
                // Cleared before the call so the old rows disappear while loading and stay gone if
                // the call fails.
                AllVehicles = new ObservableCollection<ItemFile>();
                ApiResponseBase<List<ItemFile>> result = await _apiService.GetListItemFileVehicules();

                // A null result or Result makes this constructor throw ArgumentNullException. The
                // catch reports it, and the visibility flags keep their previous values.
                AllVehicles = new ObservableCollection<ItemFile>(result?.Result);

                // Example: 5 items show the list and hide the image; 0 items do the reverse.
                if (AllVehicles?.Count > 0)
                {
                    VehicleListVisible = true;
                    NoVehicleImgVisible = false;
                }
                else
                {
                    VehicleListVisible = false;
                    NoVehicleImgVisible = true;
                }
                // Raises AllVehicles again after the flags change; the setter above has already
                // raised it once.
                OnPropertyChanged("AllVehicles");
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            return 0;
        }

        /// <summary>
        /// Delete Vehicle ItemFile
        /// </summary>
        public async Task DeleteVehicleItem()
        {
            await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, new GetRequest(DeleteVehicleItemAsync));
        }

        private async Task<double> DeleteVehicleItemAsync()
        {
            // Deletes by IdItem. The returned list is not used; on success the list is fetched
            // again.
            ApiResponseBase<List<ItemFile>> result = await _apiService.DeleteItemFile(this.SelectedItemFile.IdItem);

            if (result == null)
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup("apiResponseBase null", "CLOSE", this));
                return 1;
            }

            string referenceErrorCode = AppPostAndGetApiRequestUtils.GetErrorMsg(result.ReferenceErrorCode);

            // An empty message from GetErrorMsg means success, so the list and flags are reloaded
            // and 0 is returned. A null reply or an error message shows an alert and returns 1.
            if (referenceErrorCode == "")
            {
                await GetVehicleListAsync();
                return 0;
            }

            await PopupNavigationUtils.PushPopupPage(new AlertPopup(referenceErrorCode, "CLOSE", this));

            return 1;
        }

        public async Task OnLoadAddVehicleItem()
        {
            // Passes a fresh RoomFile and no ItemFile, the reverse of the edit path.
            await Navigation?.PushAsync(new AddVehicleItemPage(this.CurrentPage, new RoomFile(), null, null, false), false);
        }
        #endregion
    }
}
