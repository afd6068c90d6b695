/*
 * Shows a modal alert whose title, colours, icon and visible buttons are chosen from a button-type
 * string given to the constructor. Close and undo taps each pop the page through
 * PopupNavigationUtils. Undo first calls OnTapUndo on the supplied view model.
 */
using System;
using SollaRia.ViewModels;
using SollaRia.ViewModels.ServiceAccommodation.Properties;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SollaRia.i18n;
using SollaRia.Utils;

namespace SollaRia.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertPopup
    {
        /// <summary>
        /// Set while the matching handler awaits the pop, so a second tap in that window returns at
        /// once.
        /// </summary>
        bool _canTapUndo;
        bool _canTapClose;
        BaseViewModel _vM;

        public AlertPopup(string message, string buttonType = Constants.BUTTON_TYPE_CLOSE, BaseViewModel isAcceptCallback = null, string titleText = "")
        {
            InitializeComponent();
            // A null or empty title falls back to the localized alert text; INFO and ERROR_DOC
            // overwrite it below.
            title.Text = string.IsNullOrEmpty(titleText) ? AppResource.ALERT_POPUP_ALERT : titleText;
            bodyMsg.Text = message;
            _vM = isAcceptCallback;
            imageIcon.IsVisible = false;
            // NO_CONNECTION hides the close row, leaving that popup with no close button.
            stackLayoutClose.IsVisible = !"NO_CONNECTION".Equals(buttonType);
            if ("NO_CONNECTION".Equals(buttonType))
            {
                framePopup.BackgroundColor = Color.FromHex("#E94041");
                title.TextColor = Color.FromHex("#FFFFFF");
                bodyMsg.TextColor = Color.FromHex("#FFFFFF");
            }
            else if ("INFO".Equals(buttonType))
            {
                title.Text = AppResource.ALERT_POPUP_TIP;
                imageIcon.IsVisible = true;
                imageIcon.Source = "resource://SollaRia.Resources.Info.svg";
            }
            else if ("ERROR_DOC".Equals(buttonType))
            {
                title.Text = AppResource.ALERT_POPUP_ERROR_DOC;
                imageIcon.IsVisible = true;
                imageIcon.Source = "resource://SollaRia.Resources.Error_doc.svg";
                imageIconColor.HexColor = "#E94041";
            }

            // The undo row shows only on an exact, case-sensitive UNDO match.
            layoutUndo.IsVisible = "UNDO".Equals(buttonType);
        }

        async void OnTapClose(object sender, EventArgs e)
        {
            if (_canTapClose)
            {
                return;
            }

            _canTapClose = true;

            AppCenterUtils.TrackEvent(nameof(AlertPopup) + "." + nameof(OnTapClose));

            await PopupNavigationUtils.PopWhenContainsPg(false);

            _canTapClose = false;
        }

        async void OnTapUndo(object sender, EventArgs e)
        {
            if (_canTapUndo)
            {
                return;
            }

            // The cast runs before the pop, so undo acts before the popup closes; a null view
            // model skips the call, and one of another type throws.
            _canTapUndo = true;

            ((AccommodationListViewModel)_vM)?.OnTapUndo();

            await PopupNavigationUtils.PopWhenContainsPg(false);

            _canTapUndo = false;
        }
    }
}
