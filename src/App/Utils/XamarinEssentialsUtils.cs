/*
 * Wraps the Xamarin.Essentials browser, dialer, email and permission calls so that callers get an
 * alert instead of an exception. Known failures map to localized Acr.UserDialogs alerts with an
 * ERROR title and an OK button. Any other exception from the dialer or email helpers goes to
 * Utils.HandleError, which tracks it and shows a popup.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SollaRia.i18n;
using Xamarin.Essentials;

namespace SollaRia.Utils
{
    public class XamarinEssentialsUtils
    {
        public static async Task OpenBrowser(string uri, BrowserLaunchMode browserLaunchMode = BrowserLaunchMode.SystemPreferred)
        {
            try
            {
                // A null or empty uri skips the browser and shows the same link error as a failed
                // launch, with nothing useful appended to the message.
                if(!string.IsNullOrEmpty(uri))
                {
                    await Browser.OpenAsync(uri, browserLaunchMode);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppResource.COMMON_ERROR_OPENING_LINK + uri, AppResource.ERROR, AppResource.OK);
                }
            }
            catch (Exception)
            {
                await UserDialogs.Instance.AlertAsync(AppResource.COMMON_ERROR_OPENING_LINK + uri, AppResource.ERROR, AppResource.OK);
            }
        }

        public static async Task OpenPhoneDialer(string number)
        {
            try
            {
                // This call is synchronous; the method is async only so that the catch branches
                // can await their alerts.
                PhoneDialer.Open(number);
            }
            catch (ArgumentNullException)
            {
                // The typed catches must come before the general one, because C# rejects a catch
                // clause placed after a broader one.
                await UserDialogs.Instance.AlertAsync(AppResource.PHONE_DIALER_ERR_EMPTY, AppResource.ERROR, AppResource.OK);
            }
            catch (FeatureNotSupportedException)
            {
                await UserDialogs.Instance.AlertAsync(AppResource.PHONE_DIALER_UNSUPPORTED, AppResource.ERROR, AppResource.OK);
            }
            catch (Exception ex)
            {
                // Other error has occurred.
                await Utils.HandleError(ex);
            }
        }

        public static async Task ComposeEmail(EmailMessage message)
        {
            try
            {
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
                await UserDialogs.Instance.AlertAsync(AppResource.COMPOSE_EMAIL_UNSUPPORTED, AppResource.ERROR, AppResource.OK);
            }
            catch (Exception ex)
            {
                // Other error has occurred.
                await Utils.HandleError(ex);
            }
        }

        public static async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission) where T : Permissions.BasePermission
        {
            // The status is checked first so the system prompt appears only when permission is not
            // already granted. The result of the request is returned, and it can still be a
            // non-granted status.
            var status = await permission.CheckStatusAsync();
            if (status != PermissionStatus.Granted)
            {
                status = await permission.RequestAsync();
            }
            return status;
        }

    }
}
