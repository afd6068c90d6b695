/*
 * Shared helpers that report failures to AppCenterUtils and show an AlertPopup on the Rg popup
 * stack. They also hold platform flags and checks for placeholder dates. Each error handler picks
 * its popup text from Constants.isTesting: diagnostic details when it is set, and the localized
 * common error message otherwise.
 */
using System;
using System.Threading.Tasks;
using SollaRia.i18n;
using Rg.Plugins.Popup.Services;
using SollaRia.Exceptions;
using SollaRia.Views.Popups;
using Xamarin.Forms;

namespace SollaRia.Utils
{
    public class Utils
    {
        public Utils()
        {
        }

        /// <summary>
        /// Set once, when the class is initialized, from the Xamarin.Forms runtime platform string.
        /// </summary>
        public static bool IsIos = Device.RuntimePlatform == "iOS";

        public static bool IsAndroid = Device.RuntimePlatform == "Android";

        public static async Task HandleError(Exception ex)
        {
            AppCenterUtils.TrackErrorException(ex);

            if (Constants.isTesting)
                await PopupNavigation.Instance?.PushAsync(new AlertPopup(ex.StackTrace), false);
            else
                await PopupNavigation.Instance?.PushAsync(new AlertPopup(AppResource.COMMON_ERROR_MSG), false);
        }

        public static async Task HandleAPIError(ApiException aex)
        {
            AppCenterUtils.TrackErrorException(aex);

            // In testing builds the popup lists the status code, Name and Content, with a blank
            // line between each.
            if (Constants.isTesting)
                await PopupNavigation.Instance?.PushAsync(new AlertPopup($"StatusCode:{aex.StatusCode}\n\nMessage:{aex.Name}\n\nUri:{aex.Content}"), false);
            else
                await PopupNavigation.Instance?.PushAsync(new AlertPopup(AppResource.COMMON_ERROR_MSG), false);
        }

        public static async Task HandleAPI_RESPONSE_BASE_NULL()
        {
            if (Constants.isTesting)
                await PopupNavigation.Instance?.PushAsync(new AlertPopup($"apiResponseBase null"), false);
            else
                await PopupNavigation.Instance?.PushAsync(new AlertPopup(AppResource.COMMON_ERROR_MSG), false);
        }

        public static string DisplayBlankDate(DateTime date)
        {
            // This is an exact equality check, so a date whose time part differs from the constant
            // is still formatted.
            if (date == Constants.DEFAULT_DATE_PICKER_DATE)
                return string.Empty;
            else
                return date.ToString("dd/MM/yyyy");
        }

        public static bool IsDateDefault(DateTimeOffset? dateTimeOffset)
        {
            if (dateTimeOffset == null)
            {
                return false;
            }

            DateTimeOffset dto = dateTimeOffset.GetValueOrDefault();
            // Only the calendar parts are compared, so 1 January 1900 at any time of day or offset
            // counts as the default. A null value counts as not default.
            return dto.Year == 1900 && dto.Month == 1 && dto.Day == 1;
        }
    }

    internal static class TaskExtensions
    {
        public static void DoNotWait(this Task task)
        {
        }
    }
}
