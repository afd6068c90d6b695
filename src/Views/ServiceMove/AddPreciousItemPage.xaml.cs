/*
 * Page code-behind for adding or editing a move item, either precious or ordinary. The constructor
 * records the calling page and the chosen item, then sets the top bar title and the precious flag
 * from the caller. Only after that does it build MoveAddItemViewModel and bind the page to it.
 * Focus, selection and text events from the XAML are forwarded to the view model, and the quantity
 * and amount handlers filter input before it reaches the bound values. Popups call the two confirm
 * methods to delete the item or leave the page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Acr.UserDialogs;
using SollaRia.i18n;
using SollaRia.Models.Zenvivan.ServiceMove;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.Utils;
using SollaRia.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace SollaRia.Views.ServiceMove
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddPreciousItemPage
    {
        /// <summary>
        /// Re-entry guard for CancelClicked: it is true while a pop is in progress, so extra taps
        /// are ignored.
        /// </summary>
        public bool canGoBack;
        private Page pageFrom;
        MoveAddItemViewModel viewModel;
        /// <summary>
        /// Set only by SetTopNavBarTitle and then passed to the view model constructor.
        /// </summary>
        private bool isPrecious;

        ItemFile SelectedItemFile = new ItemFile();

        public AddPreciousItemPage(Page currentPage, RoomFile selectedRoomFile, 
            ItemFile selectedItemFile = null, List<RoomFile> roomFileList = null, Room selectedRoom = null,bool isEdit = false)
        {
            InitializeComponent();

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            pageFrom = currentPage;
            SelectedItemFile = selectedItemFile;

            // This call must come after pageFrom and SelectedItemFile are assigned and before the
            // view model is built, because it decides the isPrecious value the view model
            // receives.
            SetTopNavBarTitle();

            viewModel = new MoveAddItemViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new RequestProvider()), isPrecious,false, selectedRoomFile, selectedItemFile);

            BindingContext = viewModel;

            // In create mode the view model is allowed to start loading item lists. In edit mode
            // that flag is not set here.
            if (!isEdit)
            {
                viewModel.EditMode = false;
                viewModel.CanInitiateGetListItemsAsync = true;
            }
            else
            {
                viewModel.EditMode = true;
            }

            // IsCreate is always the inverse of EditMode.
            viewModel.IsCreate = !viewModel.EditMode;

            SetXNameToVM();

            viewModel.PageFrom = currentPage;


            // The room and room list are handed to the view model only when the caller is
            // MoveRoomItemFilePage. From any other caller they are ignored even if passed.
            if (pageFrom is MoveRoomItemFilePage)
            {
                viewModel.SelectedRoom = selectedRoom;
                viewModel.RoomFileList = roomFileList;
            }
        }

        private void SetXNameToVM()
        {
            viewModel.CurrentPage = this;
        }

        public void SetTopNavBarTitle()
        {
            // If an item is given, the title is its TYPT_CH_TITRE upper-cased; otherwise it is a
            // caller-specific new-item label, or empty for other callers. The precious flag is
            // true for AllPreciousItemsList and false for MoveRoomItemFilePage.
            if (pageFrom is AllPreciousItemsList)
            {
                topNavBar.Init(this, true,
                    SelectedItemFile != null ? SelectedItemFile?.TYPT_CH_TITRE.ToUpper() : AppResource.MOVE_NEW_PRECIOUS_ITEM, false);
                isPrecious = true;

                return;
            }

            if (pageFrom is MoveRoomItemFilePage)
            {
                topNavBar.Init(this, true,
                    SelectedItemFile != null ? SelectedItemFile?.TYPT_CH_TITRE.ToUpper() : AppResource.MOVE_NEW_ITEM, false);
                isPrecious = false;

                return;
            }

            topNavBar.Init(this, true,
                SelectedItemFile != null ? SelectedItemFile?.TYPT_CH_TITRE.ToUpper() : "", false);

            // For any other caller the flag comes from the item itself, so no item gives false.
            isPrecious = SelectedItemFile?.VIRI_B_PRECIOUS ?? false;
        }

       
        /// <summary>
        /// Exceptions here are swallowed silently. The selection handlers below report theirs
        /// through HandleError, and the other unfocus handlers let theirs propagate.
        /// </summary>
        private void OnItemCatUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                viewModel.OnItemCatUnfocused(sender, e);
            }
            catch (Exception)
            {
            }
        }

        private void OnItemUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                viewModel.OnItemUnfocused(sender, e);
            }
            catch (Exception)
            {
            }
        }

        private void OnViriNQtyUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnViriNQtyUnfocused(sender, e);
        }

        private void OnAmtUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnAmtUnfocused(sender, e);
        }

        private void OnViriChComplInfoUnfocused(object sender, FocusEventArgs e)
        {
            viewModel.OnViriChComplInfoUnfocused(sender, e);
        }

        private void OnItemCatSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                viewModel.OnItemCatSelectionChanged(sender, e);
            }
            catch (Exception exception)
            {
                Utils.Utils.HandleError(exception);
            }
        }

        private void OnItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                viewModel.OnItemSelectionChanged(sender, e);
            }
            catch (Exception exception)
            {
                Utils.Utils.HandleError(exception);
            }
        }

        /// <summary>
        /// Triggered when Qty is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        static void QtyChanged(object sender, TextChangedEventArgs args)
        {
            // If any character is not a digit, only the last character is dropped; for example
            // "12a" becomes "12". Setting Text raises this event again, so the shortened value is
            // checked once more.
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                var isValid = args.NewTextValue.ToCharArray().All(x => char.IsDigit(x));
                ((Entry)sender).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
        }

        /// <summary>
        /// Triggered when Amount is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AmountChanged(object sender, TextChangedEventArgs e)
        {
            var sth = e.NewTextValue;

            if (!string.IsNullOrEmpty(sth))
            {
                // With en-GB and only AllowDecimalPoint, "12.5" parses, while "12,5", "-3" and "
                // 5" fail. Valid text goes to viewModel.Amount; invalid text restores the previous
                // value. Empty text is skipped, so clearing the field leaves Amount unchanged
                // here.
                var isValidValue = double.TryParse(sth, NumberStyles.AllowDecimalPoint,
                    CultureInfo.CreateSpecificCulture("en-GB"), out var newValue);

                if (isValidValue)
                {
                    viewModel.Amount = sth;
                }
                else
                {
                    viewModel.Amount = e.OldTextValue;
                }
            }
        }

        private async void CancelClicked(object sender, EventArgs e)
        {
            if (canGoBack)
                return;
            // The flag is reset after the pop completes so that the page can be cancelled again
            // later.
            canGoBack = true;
            await Navigation?.PopAsync(false);
            canGoBack = false;
        }

        /// <summary>
        /// This method is triggered when user click on CONFIRM btn in Popup
        /// </summary>
        public async System.Threading.Tasks.Task OnConfirmDeleteMoveItem()
        {
            // The tracking event is recorded before the view model performs the delete.
            AppCenterUtils.TrackTriggerEvent(this, null, null, 202);
            await viewModel.DeleteMoveItem();
        }

        public async System.Threading.Tasks.Task OnConfirmLeavePg(bool isOnTabReselected)
        {
            // The reselect flag is passed through unchanged, so the view model decides how leaving
            // differs when a tab is tapped again.
            await viewModel.LeavePg(isOnTabReselected);
        }
    }
}
