/*
 * Drives the vehicle item form for a move, in create or edit mode, through a MoveAddItemViewModel
 * that receives the page's navigation, dialog and popup services plus an API service. The
 * constructor builds the view model, sets the title, binds it and records the mode and the calling
 * page on it. The event handlers forward focus and selection events to matching view model
 * methods, while amount text is filtered here first. Cancel pops the page directly, and delete and
 * leave are handed to the view model.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SollaRia.Models.Zenvivan.ServiceMove;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.Utils;
using SollaRia.i18n;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceMove {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddVehicleItemPage : ContentPage {
        /// <summary>
        /// Guard flag for CancelClicked: true while a pop is in progress, so repeated taps return
        /// early instead of popping twice.
        /// </summary>
        public bool canGoBack;
        private ViewModels.MoveAddItemViewModel viewModel;

        public string title = "";
        /// <summary>
        /// Overwritten by the constructor argument, which may be null; null means a new item and
        /// keeps the default title.
        /// </summary>
        private ItemFile SelectedItemFile = new ItemFile();
        private RoomFile SelectedRoomFile = new RoomFile();

        public AddVehicleItemPage(Page currentPage, RoomFile selectedRoomFile, ItemFile selectedItemFile = null, Room selectedRoom = null, bool isEdit = false) {
            InitializeComponent();
            
            NavigationPage.SetHasNavigationBar(this, false);
            SelectedItemFile = selectedItemFile;

            // Must come before SetTopNavBarTitle, which calls ExtractRegNoFromString on this view
            // model.
            viewModel = new ViewModels.MoveAddItemViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new RequestProvider()), false, true, selectedRoomFile, selectedItemFile);
            SetTopNavBarTitle();
            
            BindingContext = viewModel;

            if (isEdit) {
                viewModel.EditMode = true;
            } else {
                viewModel.EditMode = false;
            }

            // IsCreate is kept as the inverse of EditMode, so exactly one of the two is true.
            viewModel.IsCreate = !(viewModel.EditMode);

            SetXNameToVM();
            viewModel.PageFrom = currentPage;
        }

        void SetXNameToVM() {
            viewModel.CurrentPage = this;
        }

        public void SetTopNavBarTitle() {
            title = AppResource.MOVE_NEW_VEHICLE_ITEM;
            if(SelectedItemFile != null) {
                // For an existing item, the upper-cased TYPT_CH_TITRE is passed through the view
                // model to derive the title shown in the bar.
                title = viewModel.ExtractRegNoFromString(SelectedItemFile.TYPT_CH_TITRE.ToUpper());
            }
            topNavBar.Init(this, true, title, false);
        }

        #region Focus Events
        void OnMakeVehicleUnfocused(object sender, FocusEventArgs e) {
            viewModel.OnMakeVehicleUnfocused(sender, e);
        }

        void OnModelVehicleUnfocused(object sender, FocusEventArgs e) {
            viewModel.OnModelVehicleUnfocused(sender, e);
        }

        void OnRegVehicleUnfocused(object sender, FocusEventArgs e) {
            viewModel.OnRegVehicleUnfocused(sender, e);
        }

        void OnYearVehicleUnfocused(object sender, FocusEventArgs e) {
            viewModel.OnYearVehicleUnfocused(sender, e);
        }

        void OnTypeVehicleUnfocused(object sender, FocusEventArgs e) {
            // Exceptions from these three focus handlers are swallowed silently, unlike the
            // selection handlers below, which report them through HandleError.
            try {
                viewModel.OnTypeVehicleUnfocused(sender, e);
            } catch (Exception) { }
        }

        void OnEnergyUnfocused(object sender, FocusEventArgs e) {
            try {
                viewModel.OnEnergyUnfocused(sender, e);
            } catch (Exception) { }
        }

        void OnItemUnfocused(object sender, FocusEventArgs e) {
            try {
                viewModel.OnItemUnfocused(sender, e);
            } catch (Exception) { }
        }

        void OnViriNQtyUnfocused(object sender, FocusEventArgs e) {
            viewModel.OnViriNQtyUnfocused(sender, e);
        }

        void OnAmtUnfocused(object sender, FocusEventArgs e) {
            viewModel.OnAmtUnfocused(sender, e);
        }
        #endregion Focus Events

        #region SelectionChanged Events

        void OnTypeVehicleSelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e) {
            try {
                viewModel.OnTypeVehicleSelectionChanged(sender, e);
            } catch (Exception ex) {
                Utils.Utils.HandleError(ex);
            }
        }

        void OnEnergySelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e) {
            try {
                viewModel.OnEnergySelectionChanged(sender, e);
            } catch (Exception ex) {
                Utils.Utils.HandleError(ex);
            }
        }

        void OnItemSelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e) {
            try {
                viewModel.OnItemSelectionChanged(sender, e);
            } catch (Exception ex) {
                Utils.Utils.HandleError(ex);
            }
        }

        void AmountChanged(object sender, TextChangedEventArgs e) {
            var val = e.NewTextValue;
            if (!string.IsNullOrEmpty(val)) {
                // Only a decimal point is allowed under en-GB rules: "12.5" is stored, while
                // "12,5", "-3" or "1,000" fail to parse and the amount reverts to the previous
                // text; empty text leaves Amount as it was.
                if (Double.TryParse(val, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"), out double price)) {
                    viewModel.Amount = val;
                } else {
                    viewModel.Amount = e.OldTextValue;
                }
            }
        }


        #endregion SelectionChanged Events

        private async void CancelClicked(object sender, EventArgs e) {
            if (canGoBack)
                return;

            // Set before the await and cleared after it, so the guard covers the whole pop.
            canGoBack = true;
            await Navigation?.PopAsync(false);
            canGoBack = false;
        }

        public async Task OnConfirmDeleteVehicle() {
            // Records a tracking event for the delete before handing the deletion itself to the
            // view model.
            AppCenterUtils.TrackTriggerEvent(this, lineNumber: 213);
            await viewModel.DeleteMoveItem();
        }

        public async Task OnConfirmLeavePg(bool isOnTabReselected) {
            // Passes through whether leaving was triggered by reselecting a tab; the view model
            // decides how to leave.
            await viewModel.LeavePg(isOnTabReselected);
        }
    }
}
