/*
 * Backs the move summary screen, which shows rooms with their items and ends with submitting the
 * valorised inventory. The list is loaded with GetData, or pushed in through onReturnSummaryList,
 * because the class is registered as the listener when the summary is refreshed after a delete.
 * Edit fetches the item's full details and opens either the vehicle page or the precious-item
 * page, depending on VIRI_B_VEHICULE. Delete asks for confirmation and stores the row in
 * SelectedRoomItem for DeleteSummaryItem to use. Submit asks for confirmation, posts the current
 * move id from Settings.VinNid, and on an "OK" reply returns to the moves list.
 */
namespace SollaRia.ViewModels.ServiceMove
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using SollaRia.Helpers;
    using SollaRia.Models;
    using SollaRia.Services;
    using SollaRia.Utils;
    using SollaRia.Views.ServiceMove;
    using Syncfusion.XForms.PopupLayout;
    using Xamarin.Forms;
    using System.Collections.ObjectModel;
    using SollaRia.Models.Zenvivan.ServiceMove;
    using SollaRia.Views.Popups;
    using SollaRia.i18n;

    /// <summary>
    /// Implements FileRoomItems.GetSummaryListListener, so it can be handed to code that delivers
    /// summary lists through onReturnSummaryList.
    /// </summary>
    public class MoveRoomSummaryViewModel : BaseViewModel, FileRoomItems.GetSummaryListListener
    {
        IApiService _apiService;
        private ObservableCollection<FileRoomItems> _allRoomSummary = new ObservableCollection<FileRoomItems>();
        private RoomItem _selectedRoomItem = new RoomItem();
        /// <summary>
        /// Popup of the row whose options were opened last; OnTapRoomOption sets it and the edit
        /// and delete handlers dismiss it.
        /// </summary>
        private SfPopupLayout _currentSfPopupLayoutOptionBtn;
        double _allFileRoomItemHeight;

        public Page CurrentPage;
        public ObservableCollection<FileRoomItems> AllRoomSummary { get => _allRoomSummary; set => SetProperty(ref _allRoomSummary, value); }
        public double AllFileRoomItemHeight { get => _allFileRoomItemHeight; set => SetProperty(ref _allFileRoomItemHeight, value); }
        public RoomItem SelectedRoomItem { get => _selectedRoomItem; set => SetProperty(ref _selectedRoomItem, value); }



        bool _canTapBackCommand = true;
        public ICommand OnTapBackCommand { get; }
        void CanInitiateOnTapBack(bool value)
        {
            _canTapBackCommand = value;
            ((Command)OnTapBackCommand).ChangeCanExecute();
        }

        bool _canTapAddRoomCommand = true;
        public ICommand OnTapAddRoomCommand { get; }
        void CanInitiateOnTapAddRoom(bool value)
        {
            _canTapAddRoomCommand = value;
            ((Command)OnTapAddRoomCommand).ChangeCanExecute();
        }

        /// <summary>
        /// Each flag feeds the CanExecute predicate of the matching command, and each CanInitiate
        /// method changes the flag and calls ChangeCanExecute so the bound control refreshes.
        /// </summary>
        bool _canTapOptionEditCommand = true;
        public ICommand OnTapOptionEditCommand { get; }
        void CanInitiateOnTapOptionEdit(bool value)
        {
            _canTapOptionEditCommand = value;
            ((Command)OnTapOptionEditCommand).ChangeCanExecute();
        }

        bool _canTapOptionDeleteCommand = true;
        public ICommand OnTapOptionDeleteCommand { get; }
        void CanInitiateOnTapOptionDelete(bool value)
        {
            _canTapOptionDeleteCommand = value;
            ((Command)OnTapOptionDeleteCommand).ChangeCanExecute();
        }

        bool _canTapSubmitInventoryCommand = true;
        public ICommand OnTapSubmitInventoryCommand { get; }
        void CanInitiateOnTapSubmitInventory(bool value)
        {
            _canTapSubmitInventoryCommand = value;
            ((Command)OnTapSubmitInventoryCommand).ChangeCanExecute();
        }


        /// <summary>
        /// The constructor creates the edit, delete and submit commands but loads no data;
        /// AllRoomSummary stays empty until GetData or onReturnSummaryList fills it.
        /// </summary>
        public MoveRoomSummaryViewModel(INavigation navigation, Acr.UserDialogs.IUserDialogs dialogs,
                                            Rg.Plugins.Popup.Contracts.IPopupNavigation popupNavigation,
                                        IApiService apiService)  {
        _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            

            OnTapOptionEditCommand = new Command<RoomItem>(async (selectedRoomItem) =>
                                                {
                                                    await OnTapOptionEdit(selectedRoomItem);
                                                }, (selectedRoomItem) => _canTapOptionEditCommand);

            OnTapOptionDeleteCommand = new Command<RoomItem>(async (selectedRoomItem) =>
                                                {
                                                    await OnTapOptionDelete(selectedRoomItem);
                                                }, (selectedRoomItem) => _canTapOptionDeleteCommand);

            OnTapSubmitInventoryCommand = new Command(async () =>
                                                {
                                                    await OnTapSubmitInventory();
                                                }, () => _canTapSubmitInventoryCommand);
        }

        async Task OnTapOptionEdit(RoomItem selectedRoomItem)
        {
            CanInitiateOnTapOptionEdit(false);
            // The try block ensures the command is enabled again even when a fetch or navigation
            // throws. A null result from ItemFileDetails also ends in the catch block.
            try
            {
                _currentSfPopupLayoutOptionBtn?.Dismiss();
                SelectedRoomItem = selectedRoomItem;
                ItemFile selectedItemFile = await ItemFileDetails();
                // The precious-item page receives a RoomFile that has only VIR_N_ID filled in,
                // taken from the fetched item details.
                RoomFile selectedRoomFile = new RoomFile();
                selectedRoomFile.VIR_N_ID = selectedItemFile.VIR_N_ID;

                AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string> {
                    { "selectedItemFile.IdItem", selectedItemFile.IdItem.ToString() }
                });
                // Vehicle items open AddVehicleItemPage and every other item opens
                // AddPreciousItemPage; both get true as the last argument.
                if (selectedItemFile.VIRI_B_VEHICULE)
                {
                    await Navigation?.PushAsync(new AddVehicleItemPage(CurrentPage, null,
                                                                       selectedItemFile, null, true), false);
                }
                else
                {
                    await Navigation?.PushAsync(new AddPreciousItemPage(CurrentPage,
                                                                       selectedRoomFile,
                                                                       selectedItemFile, null, null, true), false);
                }
            }
            catch (Exception ex) { await Utils.HandleError(ex); }

            CanInitiateOnTapOptionEdit(true);
        }

        async Task OnTapOptionDelete(RoomItem selectedRoomItem)
        {
            CanInitiateOnTapOptionDelete(false);
            _currentSfPopupLayoutOptionBtn?.Dismiss();

            // DeleteSummaryItemAsync reads this property after the user confirms, so it must be
            // set before the popup is shown.
            SelectedRoomItem = selectedRoomItem;

            AppCenterUtils.TrackEvent("MoveRoomSummaryViewModel.OnTapOptionEdit", new Dictionary<string, string>
            {
                { "selectedItemFile.IdItem", SelectedRoomItem.IdItem.ToString() }
            });
            await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.DO_YOU_WANT_TO_DELETE_ROOM_SUMMARY_ITEM, string.Empty,
                                                                           "confirmation"), false);
            CanInitiateOnTapOptionDelete(true);
        }

        public async Task DeleteSummaryItem()
        {
            // The helper call is not awaited, so the returned Task completes before the delete
            // request has finished.
            AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, DeleteSummaryItemAsync);
        }

        public void OnTapRoomOption(object sender, EventArgs e)
        {
            // A sender whose parent is not an SfPopupLayout leaves the field null and shows
            // nothing. iOS uses Show(false), while other platforms open the popup at the touch
            // point.
            _currentSfPopupLayoutOptionBtn = ((sender as StackLayout)?.Parent as SfPopupLayout);

            if (Device.RuntimePlatform == "iOS")
                _currentSfPopupLayoutOptionBtn?.Show(false);
            else
                _currentSfPopupLayoutOptionBtn?.ShowAtTouchPoint();
        }

       
        async Task OnTapSubmitInventory()
        {
            CanInitiateOnTapSubmitInventory(false);

            AppCenterUtils.TrackTriggerEvent(this);
            // SubmitInventory runs only when the user confirms; the command is enabled again once
            // this call returns.
            await PopupNavigationUtils.ShowConfirmationPopUp(AppResource.MOVE_CONFIRMATION_SUMMIT_INV_TITLE, AppResource.MOVE_CONFIRMATION_SUMMIT_INV_MSG, onClickedConfirmed: SubmitInventory);
            
            CanInitiateOnTapSubmitInventory(true);

        }

        public async void SubmitInventory()
        {
            // PostRequestSubmitValorisedInventory builds the request, and its response goes to
            // OnRequestSubmitValorisedInventorySuccess.
            await AppPostAndGetApiRequestUtils.PostDataObj(PopupNavigation, true, Dialogs, AppResource.LOADING_MSG, PostRequestSubmitValorisedInventory, OnRequestSubmitValorisedInventorySuccess, false);
        }

        public async Task<ApiResponseBase<ApiResponseBaseResult<string>>> PostRequestSubmitValorisedInventory()
        {
            // The body sent is the current move id read from the stored Settings.VinNid, wrapped
            // in MoveNidObj.
            var MoveNid = new MoveNidObj<long>(SollaRia.Helpers.Settings.VinNid);
            return await _apiService.SubmitValorisedInventory(MoveNid);
        }

        public async Task<double> OnRequestSubmitValorisedInventorySuccess(ApiResponseBase<ApiResponseBaseResult<string>> data)
        {
            // Only a result of exactly "OK" clears the navigation stack down to a new
            // MovesListPage; any other value leaves the screen as it is, and 0 is returned either
            // way.
            if (data.Result.res == "OK")
            {
                AppCenterUtils.TrackTriggerEvent(this);

                NavigationUtils.RedirectToLastPageAndRmvAllPagesFrmMain(Navigation, new MovesListPage(true));

            }

            

            return 0;
        }

        public async void GetData()
        {
            // The call is not awaited, so GetData returns before the summary is loaded.
            AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, GetDataAsync);
        }
        async Task<double> GetDataAsync()
        {
            return await GetSummaryListAsync();

        }
        public async Task<double> GetSummaryListAsync()
        {
            try
            {
                // The list is cleared first; if the response or its Result is null, the collection
                // constructor throws and the catch leaves the list empty.
                AllRoomSummary = new ObservableCollection<FileRoomItems>();
                ApiResponseBase<List<FileRoomItems>> apiResponseBase = await _apiService.GetListSummary();
                AllRoomSummary = new ObservableCollection<FileRoomItems>(apiResponseBase?.Result);
                OnPropertyChanged("AllRoomSummary");
            }
            catch (Exception ex) { await Utils.HandleError(ex); }

            return 0;
        }

        /// <summary>
        /// This listener callback replaces the whole collection with the delivered list.
        /// </summary>
        public void onReturnSummaryList(List<FileRoomItems> dataList)
        {
            AllRoomSummary = new ObservableCollection<FileRoomItems>(dataList);
        }

        /// <summary>
        /// Follows the same null and error-code checks as the item-file delete, returning 1 on
        /// failure and 0 on success. On success it reloads the summary through BusinessLogic and
        /// passes this view model as the listener.
        /// </summary>
        async Task<double> DeleteSummaryItemAsync()
        {
            ApiResponseBase<List<ItemFile>> apiResponseBase = await _apiService.DeleteItemFile(SelectedRoomItem.IdItem);

            // handle API Error
            if (apiResponseBase == null)
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup("apiResponseBase null", "CLOSE", this, ""), false);
                return 1;
            }

            string ErrorMsg = AppPostAndGetApiRequestUtils.GetErrorMsg(apiResponseBase.ReferenceErrorCode);

            if (ErrorMsg == "")
            {
                AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string> {
                    { "selectedItemFile.IdItem", SelectedRoomItem.IdItem.ToString() }
                });
                await BusinessLogic.SharedInstance().GetServiceMoveSummaryList(PopupNavigation, Dialogs, this);
            }
            else
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup(ErrorMsg, "CLOSE", this, ""), false);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Returns the item details only when GetErrorMsg yields an empty message. A null response
        /// or an error message is reported to the user, and null is returned.
        /// </summary>
        public async Task<ItemFile> ItemFileDetails()
        {

            ApiResponseBase<ItemFile> apiResponseBase = await _apiService.GetItemFileDetails(SelectedRoomItem.IdItem);

            // handle API Error
            if (apiResponseBase == null)
            {
                await Utils.HandleAPI_RESPONSE_BASE_NULL();
            }
            else
            {

                string ErrorMsg = AppPostAndGetApiRequestUtils.GetErrorMsg(apiResponseBase.ReferenceErrorCode);
                if (ErrorMsg == "")
                {
                    return apiResponseBase.Result;
                }
                else
                {
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(ErrorMsg, "CLOSE", this, ""), false);
                }
            }
            return null;


        }
    }

}
