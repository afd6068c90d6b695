/*
 * Shows confirmation and alert dialogs as Rg.Plugins.Popup pages, and pops the top popup. Both
 * dialog helpers build an NConfirmationPopup that differs only in its mode string, "confirmation"
 * or "alert", and push it without animation through PushPopupPage. PushPopupPage routes any push
 * exception to Utils.HandleError rather than to the caller, as PopWhenContainsPg also does for
 * pops.
 */
using System;
using System.Threading.Tasks;
using static SollaRia.Views.Popups.NConfirmationPopup;

namespace SollaRia.Utils
{
    public class PopupNavigationUtils
    {
        /// <summary>
        /// The callbacks and options are handed to the popup as given and may be null.
        /// </summary>
        public static async Task ShowConfirmationPopUp(string title, string msg, OnClickedConfirmed onClickedConfirmed = null, OnClickedCancel onClickedCancel = null, Models.Local.ConfirmationPopupOptions options = null)
        {
            await PushPopupPage(new Views.Popups.NConfirmationPopup(title, msg, "confirmation", onClickedConfirmed, onClickedCancel, options), false);
        }
        public static async Task ShowAlertPopUp(Rg.Plugins.Popup.Contracts.IPopupNavigation popupNavigation, string title, string msg, OnClickedConfirmed onClickedConfirmed = null, OnClickedCancel onClickedCancel = null, Models.Local.ConfirmationPopupOptions options = null)
        {
            await PushPopupPage(new Views.Popups.NConfirmationPopup(title, msg, "alert", onClickedConfirmed, onClickedCancel,options), false);
        }
        public static async Task PushPopupPage(Rg.Plugins.Popup.Pages.PopupPage page, bool animate = true)
        {
            try
            {
                // If the popup service instance is null, ?. yields a null Task, and awaiting it
                // throws NullReferenceException, which the catch passes to HandleError.
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance?.PushAsync(page, animate);
            }
            catch (Exception ex)
            { await Utils.HandleError(ex); }
        }

        public static async Task PopWhenContainsPg(bool animate = true)
        {
            // Logs the popup stack size as a string before popping, or null when the service or
            // its stack is unavailable.
            AppCenterUtils.TrackEvent(nameof(PopupNavigationUtils) + "." + nameof(PopWhenContainsPg),
                 new System.Collections.Generic.Dictionary<string, string> {
                    {"PopupNavigation.Instance?.PopupStack?.Count",
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance?.PopupStack?.Count.ToString() }
                });
            try
            {
                // Pops only when at least one popup is showing, so a call with an empty stack does
                // nothing.
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance?.PopupStack?.Count > 0)
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance?.PopAsync(animate);
                }
            }
            catch (Exception ex)
            { await Utils.HandleError(ex); }
        }
    }
}
