/*
 * Shows a popup with a title and message, and either an accept/reject pair or a single alert
 * button depending on the type string. Each button handler tracks the tap, runs the caller's
 * callback, then awaits closing the popup. A per-button flag ignores repeat taps while that close
 * is awaited.
 */
using SollaRia.Models.Local;
using SollaRia.Utils;
using SollaRia.Utils.i18n;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SollaRia.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NConfirmationPopup : PopupPage
    {
        #region -- Private attribute --

        int? functionRequest = null;

        ConfirmationPopupOptions confirmationPopupOptions = null;

        bool canClickOnCancel = false;//để xử lý hình chjẻ click 2 lần

        bool canClickOnConfirm = false;//để xử lý hình chjẻ click 2 lần

        public delegate void OnClickedConfirmed();
        public OnClickedConfirmed OnConfirmed;

        public delegate void OnClickedCancel();
        public OnClickedCancel OnCanceled;

        #endregion

        public NConfirmationPopup(string title, string message, string type, OnClickedConfirmed onClickedConfirmed = null, OnClickedCancel onClickedCancel = null, ConfirmationPopupOptions options = null)
        {
            InitializeComponent();
            TitleLbl.Text = title;
            MsgLbl.Text = message;
            OnConfirmed = onClickedConfirmed;
            OnCanceled = onClickedCancel;

            confirmationPopupOptions = options == null ? new ConfirmationPopupOptions() : options;

            // Only "confirmation" and "alert" change button visibility; any other type string
            // leaves the buttons as the XAML sets them.
            switch (type)
            {
                case "confirmation":
                    RejectBtn.IsVisible = true;
                    AcceptBtn.IsVisible = true;
                    AlerMsgBtn.IsVisible = false;
                    break;

                case "alert":
                    RejectBtn.IsVisible = false;
                    AcceptBtn.IsVisible = false;
                    AlerMsgBtn.IsVisible = true;
                    break;
            }
        }

        private async void CancelClicked(object sender, EventArgs e)
        {
            AppCenterUtils.TrackTriggerEvent(this);

            if (canClickOnCancel)
                return;

            canClickOnCancel = true;

            // The callback runs before the popup is closed, so it still sees this page on the
            // popup stack.
            OnCanceled?.Invoke();
            await PopupNavigationUtils.PopWhenContainsPg(false);

            // Clearing the flag after the await re-enables the button only once closing has
            // finished.
            canClickOnCancel = false;

        }

        private async void ConfirmClicked(object sender, EventArgs e)
        {
            AppCenterUtils.TrackTriggerEvent(this);

            if (canClickOnConfirm)
                return;

            canClickOnConfirm = true;

            // Errors from the callback or the close go to the shared error handler, so the flag
            // below is still reset and the button works again.
            try
            {
                OnConfirmed?.Invoke();
                await PopupNavigationUtils.PopWhenContainsPg(true);
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }

            canClickOnConfirm = false;
        }

    }
}
