/*
 * Popup that lets the user enter a room file's comment text, shows a create or edit title, and
 * rejects empty input. On save it writes the text into the given RoomFile, passes that object to
 * the page that opened the popup, and closes itself.
 */
using System;

using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SollaRia.ViewModels;

using SollaRia.Utils;
using SollaRia.Views.ServiceMove;
using SollaRia.i18n;
using SollaRia.Models.Zenvivan.ServiceMove;

namespace SollaRia.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditNamePopup : PopupPage
    {
        /// <summary>
        /// Re-entry guard despite its name: true while a save is running, so extra taps are
        /// ignored.
        /// </summary>
        bool _canTapSave = false;

        /// <summary>
        /// Must be a MoveRoomFilePage, or the cast in OnTapSave throws and is routed to error
        /// handling.
        /// </summary>
        Page PageFrom;
        RoomFile selectedRoomFile;
        public EditNamePopup(Page P, RoomFile _selectedRoomFile, string selectedRoomTitle)
        {
            InitializeComponent();
            PageFrom = P;
            selectedRoomFile = _selectedRoomFile;
            string title = AppResource.EDIT_NAME_POPUP_EDIT;
            // An id of 0 marks a room file not yet saved, so the create title is used instead of
            // edit.
            if (_selectedRoomFile.VIR_N_ID == 0)
            {
                title = AppResource.EDIT_NAME_POPUP_CREATE;
            }
            PopUpLbl.Text = title.Replace("{roomTypeVariable}",selectedRoomTitle);
            EntryLbl.Text = selectedRoomFile.VIR_CH_COMMENT;
        }

        private async void OnTapClose(object sender, EventArgs e)
        {
            await PopupNavigationUtils.PopWhenContainsPg(false);
        }

        /// <summary>
        /// Runs the same required-field check as save, so the error appears as soon as the entry
        /// loses focus.
        /// </summary>
        private void OnEntryUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                //kiểm tra trường mô tả
                if (string.IsNullOrEmpty(EntryLbl.Text))
                {
                    TxtInputLayout.HasError = true;
                    TxtInputLayout.ErrorColor = Color.FromHex("#E94041");
                    TxtInputLayout.ErrorText = AppResource.COMMON_REQUIRED;
                } else
                {
                    TxtInputLayout.HasError = false;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.Print(ex.Message);
            }
        }

        private async void OnTapSave(object sender, EventArgs e)
        {
            if (_canTapSave)
            {
                // A second tap while the first save is still awaiting returns here without doing
                // anything.
                return;
            }

            _canTapSave = true;
            try
            {
                MoveRoomFilePage moveRoomFilePage = (MoveRoomFilePage)PageFrom;
                //kiểm tra trường mô tả
                if (string.IsNullOrEmpty(EntryLbl.Text))
                {
                    TxtInputLayout.HasError = true;
                    TxtInputLayout.ErrorColor = Color.FromHex("#E94041");
                    TxtInputLayout.ErrorText = AppResource.COMMON_REQUIRED;
                }
                else
                {
                    TxtInputLayout.HasError = false;

                    // Changes the caller's own RoomFile object before the page saves it.
                    selectedRoomFile.VIR_CH_COMMENT = EntryLbl.Text;

                    moveRoomFilePage.OnClickSaveRoomFile(selectedRoomFile);
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance?.PopAsync(false);
                }
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            // Cleared after both success and a handled error, so Save can be tapped again.
            _canTapSave = false;
        }
    }
}
