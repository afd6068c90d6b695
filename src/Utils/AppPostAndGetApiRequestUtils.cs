/*
 * Wraps API calls in a common flow: show a loading dialog, check for internet unless told to skip,
 * await a caller-supplied request delegate, then branch on the response. On success the helper
 * runs the caller's callback and returns the data or true. A reference error code that GetErrorMsg
 * maps shows an AlertPopup, and a null response, ApiException or other exception goes to the
 * matching Utils handler. No connection shows an alert. Each failure path hides the loading dialog
 * before showing anything and ends with an empty list, default(T) or false. The delegates at the
 * top define the shapes of the request and callback functions these helpers accept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SollaRia.Exceptions;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Views.Popups;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Essentials;

namespace SollaRia.Utils
{
    /// <summary>
    /// This delegate returns a no-data flag, not data. GetData treats 0 as success and any other
    /// value as empty, which fits the 0/1 values that DisplayNoDataFoundMsg returns.
    /// </summary>
    public delegate Task<double> GetRequest();

    public delegate Task<double> DisplayLocalRequest();

    public delegate Task<T> GetRequest<T>();
    /// <summary>
    /// Success callbacks return a double count. The list helpers treat 0 as no data when
    /// displayNoFoundMsg is set, while the object and post helpers ignore the count.
    /// </summary>
    public delegate Task<double> GetRequestSuccess<T>(T data);

    public delegate Task<ApiResponseBase<List<T>>> GetRequestApiResponceBaseList<T>();
    public delegate Task<double> OnRequestListSuccess<T>(ApiResponseBase<List<T>> resultBase);



/// <summary>
/// Object counterpart of the list delegates: the request yields one ApiResponseBase&lt;T&gt;, and
/// the callback receives that same wrapper.
/// </summary>
public delegate Task<ApiResponseBase<T>> GetRequestApiResponceBaseObj<T>();
    public delegate Task<double> OnRequestObjSuccess<T>(ApiResponseBase<T> resultBase);


    /// <summary>
    /// Variant for ApiResponseBaseArcania responses, which report failures as an Errors list
    /// instead of a reference error code.
    /// </summary>
    public delegate Task<ApiResponseBaseArcania<T>> PostRequestApiResponceBaseMitator<T>();
    public delegate Task<double> OnRequestObjSuccessMitator<T>(ApiResponseBaseArcania<T> resultBase);



    public delegate Task<ApiResponseBase<T>> PostRequestApiResponceBase<T>();



    public class AppPostAndGetApiRequestUtils
    {
        /// <summary>
        /// Runs getRequest under a loading dialog and returns true only when it reports 0; this
        /// method has no connectivity check. Example: if getRequest returns 1, the no-data alert
        /// appears and the method returns false; if it returns 0, displayLocalRequest is called and
        /// the method returns true.
        /// </summary>
        public static async Task<bool> GetData(  IUserDialogs Dialogs,
            string loadingMsg,
            GetRequest getRequest,
            DisplayLocalRequest displayLocalRequest = null
           )
        {
            try
            {
                Dialogs?.ShowLoading(loadingMsg);
                try
                {
                    double count = await  getRequest();
                    if (count != 0)
                    {
                        Dialogs?.HideLoading();
                        await Dialogs?.AlertAsync(AppResource.COMMON_NO_DATA_FOUND, AppResource.ALERT_POPUP_ALERT, AppResource.OK);
                    }
                    else
                    { 
                        Dialogs?.HideLoading();
                        // The local display delegate is started but not awaited, so true is
                        // returned before it finishes.
                        displayLocalRequest?.Invoke();
                        return true;//get list sucess
                    }
                }
                catch (ApiException ex)
                {
                    Dialogs?.HideLoading();
                    await Utils.HandleAPIError(ex);
                }
                catch (Exception ex)
                {
                    Dialogs?.HideLoading();
                    await Utils.HandleError(ex);
                }
            }
            catch (Exception)
            {
                // Reached when a handler or alert inside the inner catches itself throws; the
                // loading dialog is hidden and false is returned.
                Dialogs?.HideLoading();
            }
            return false;
        }

        /// <summary>
        /// Overload for requests that return the list directly. It returns the fetched list on
        /// success. Every other path, including the no-data alert, returns the empty list created
        /// below, never null.
        /// </summary>
        public static async Task<List<T>> GetDataList<T>(IPopupNavigation popupNavigation,
         bool NoInternetConnectivityCheck,
         IUserDialogs Dialogs, string loadingMsg,
         GetRequest<List<T>> getRequest,
         GetRequestSuccess<List<T>> onRequestSuccess,
           bool displayNoFoundMsg
        )
        {
            
            List<T> dataList = new List<T>();
            try
            {
                Dialogs?.ShowLoading(loadingMsg);

                // When NoInternetConnectivityCheck is true the check is skipped. Otherwise only
                // NetworkAccess.Internet lets the request run, so constrained or local-only access
                // counts as offline.
                if (NoInternetConnectivityCheck || Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {
                        List<T> result = await getRequest();
                        if (result != null)
                        {
                            // The callback is awaited before the count test. Example: a result
                            // whose callback returns 0, with displayNoFoundMsg true, shows the
                            // no-data alert and returns an empty list; with displayNoFoundMsg
                            // false the result is returned.
                            double count = await onRequestSuccess?.Invoke(result);
                            if (count == 0 && displayNoFoundMsg)
                            {
                                Dialogs?.HideLoading();

                                await Dialogs?.AlertAsync(AppResource.COMMON_NO_DATA_FOUND, AppResource.ALERT_POPUP_ALERT, AppResource.OK);
                            }
                            else
                            {
                                dataList = result;
                                Dialogs?.HideLoading();

                                return dataList;//get list sucess
                            } 
                        }
                        else
                        {
                            Dialogs?.HideLoading();
                            // A null list goes to the shared null-response handler and is not
                            // treated as no data.
                            await Utils.HandleAPI_RESPONSE_BASE_NULL();
                        }
                    }
                    catch (ApiException ex)
                    {
                        Dialogs?.HideLoading();
                        await Utils.HandleAPIError(ex);
                    }
                    catch (Exception ex)
                    {
                        Dialogs?.HideLoading();
                        await Utils.HandleError(ex);
                    }
                    finally
                    {
                        // Runs on every exit from the inner try, including the success return, so
                        // it repeats the hide each branch has already done.
                        Dialogs?.HideLoading();
                    }
                }
                else
                {
                    Dialogs?.HideLoading();

                    await Dialogs?.AlertAsync(AppResource.NO_INTERNET_CONNECTION, AppResource.ERROR, AppResource.OK);
                }
                
            }
            catch (Exception)
            {
                Dialogs?.HideLoading();
            }
            return dataList;
        }



        /// <summary>
        /// Overload for responses wrapped in ApiResponseBase. The wrapper's ReferenceErrorCode is
        /// checked before the success callback runs, and on success the wrapper's Result is
        /// returned, which can itself be null.
        /// </summary>
        public static async Task<List<T>> GetDataList<T>(IPopupNavigation popupNavigation,
         bool NoInternetConnectivityCheck,
         IUserDialogs Dialogs, string loadingMsg,
         GetRequestApiResponceBaseList<T> getRequest,
         OnRequestListSuccess<T> onRequestSuccess,
           bool displayNoFoundMsg = false
        )
        {

            List<T> dataList = new List<T>();
            try
            {
                Dialogs?.ShowLoading(loadingMsg);

                if (NoInternetConnectivityCheck || Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {
                        // The request runs only after the loading dialog is shown and the
                        // connectivity check passes, so any exception it throws lands in the
                        // ApiException or general handlers below.
                        ApiResponseBase<List<T>> apiResponseBaseResult = await getRequest();
                        if (apiResponseBaseResult != null)
                        {
                            string errorMsg = GetErrorMsg(apiResponseBaseResult.ReferenceErrorCode);
                            // An empty message means GetErrorMsg maps no error to this code, so
                            // any code other than 901 or 903 is treated as success.
                            if (errorMsg == "")
                            {
                                double count = await onRequestSuccess?.Invoke(apiResponseBaseResult);
                                
                                if (count == 0 && displayNoFoundMsg)
                                {
                                    Dialogs?.HideLoading();

                                    await Dialogs?.AlertAsync(AppResource.COMMON_NO_DATA_FOUND, AppResource.ALERT_POPUP_ALERT, AppResource.OK);
                                }
                                else
                                {
                                    dataList = apiResponseBaseResult.Result;
                                    Dialogs?.HideLoading();
                                    return dataList;//get list sucess
                                }
                            }
                            else
                            {
                                Dialogs?.HideLoading();

                                // The mapped message is shown in an AlertPopup pushed through
                                // PopupNavigationUtils.
                                await PopupNavigationUtils.PushPopupPage(new AlertPopup(errorMsg), false);
                            }
                        }
                        else
                        {
                            Dialogs?.HideLoading();
                            await Utils.HandleAPI_RESPONSE_BASE_NULL();
                        }
                    }
                    catch (ApiException ex)
                    {
                        Dialogs?.HideLoading();
                        await Utils.HandleAPIError(ex);
                    }
                    catch (Exception ex)
                    {
                        Dialogs?.HideLoading();
                        await Utils.HandleError(ex);
                    }
                    finally
                    {
                        Dialogs?.HideLoading();
                    }
                }
                else
                {
                    Dialogs?.HideLoading();

                    await Dialogs?.AlertAsync(AppResource.NO_INTERNET_CONNECTION, AppResource.ERROR, AppResource.OK);
                }

            }
            catch (Exception)
            {
                Dialogs?.HideLoading();
            }
            return dataList;
        }


        /// <summary>
        /// Single-object version of the ApiResponseBase flow, with no no-data check. When the error
        /// code maps to no message, the callback runs and Result is returned. Any failure returns
        /// default(T), which is null for reference types.
        /// </summary>
        public static async Task<T> GetDataObj<T>(IPopupNavigation popupNavigation,
           bool NoInternetConnectivityCheck,
            IUserDialogs Dialogs, string loadingMsg,
          GetRequestApiResponceBaseObj<T> getRequest,
            OnRequestObjSuccess<T> onRequestSuccess
           )
        {

            T data = default(T);
            try
            {
                Dialogs?.ShowLoading(loadingMsg);

                if (NoInternetConnectivityCheck || Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {
                        ApiResponseBase<T> apiResponseBaseResult = await getRequest();
                        if (apiResponseBaseResult != null)
                        {
                            string errorMsg = GetErrorMsg(apiResponseBaseResult.ReferenceErrorCode);
                            if (errorMsg == "")
                            {
                                  // The callback's returned count is discarded; the call is
                                  // awaited so that it completes before Result is read and
                                  // returned.
                                  await onRequestSuccess?.Invoke(apiResponseBaseResult);
                                  data = apiResponseBaseResult.Result;
                                  Dialogs?.HideLoading();
                                  return data;//get data sucess
                            }
                            else
                            {
                                Dialogs?.HideLoading();

                                await PopupNavigationUtils.PushPopupPage(new AlertPopup(errorMsg), false);
                            }
                        }
                        else
                        {
                            Dialogs?.HideLoading();
                            await Utils.HandleAPI_RESPONSE_BASE_NULL();
                        }
                    }
                    catch (ApiException ex)
                    {
                        Dialogs?.HideLoading();
                        await Utils.HandleAPIError(ex);
                    }
                    catch (Exception ex)
                    {
                        Dialogs?.HideLoading();
                        await Utils.HandleError(ex);
                    }
                }
                else
                {
                    Dialogs?.HideLoading();

                    await Dialogs?.AlertAsync(AppResource.NO_INTERNET_CONNECTION, AppResource.ERROR, AppResource.OK);
                }

            }
            catch (Exception)
            {
                Dialogs?.HideLoading();
            }
            return data;
        }


        /// <summary>
        /// Posts through postRequest and returns true only when the response has no mapped error
        /// code and the callback has completed. With isBackground true, no loading dialog or popup
        /// appears: error codes and null responses just return false, and exceptions go to
        /// AppCenterUtils.TrackErrorException instead of the UI handlers.
        /// </summary>
        public static async Task<bool> PostDataObj<T>(IPopupNavigation popupNavigation,
           bool NoInternetConnectivityCheck,
            IUserDialogs Dialogs, string loadingMsg,
          PostRequestApiResponceBase<T> postRequest,
            OnRequestObjSuccess<T> onRequestSuccess,bool isBackground = false
           )
        {

            try
            {
                if (!isBackground)
                {
                    Dialogs?.ShowLoading(loadingMsg);
                }

                if (NoInternetConnectivityCheck || Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {
                        ApiResponseBase<T> apiResponseBaseResult = await postRequest();
                        if (apiResponseBaseResult != null)
                        {
                            string errorMsg = GetErrorMsg(apiResponseBaseResult.ReferenceErrorCode);
                            if (errorMsg == "")
                            {
                                await onRequestSuccess?.Invoke(apiResponseBaseResult);
                                if (!isBackground)
                                {
                                    Dialogs?.HideLoading();
                                }
                                return true;//get data sucess
                            }
                            else
                            {
                                // In background mode a mapped error code is dropped without any
                                // message, and the method falls through to return false.
                                if (!isBackground)
                                {
                                    Dialogs?.HideLoading();
                                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(errorMsg), false);
                                }
                            }
                        }
                        else
                        {
                            if (!isBackground)
                            {
                                Dialogs?.HideLoading();
                                await Utils.HandleAPI_RESPONSE_BASE_NULL();
                            }
                        }
                    }
                    catch (ApiException ex)
                    {
                        if (!isBackground)
                        {
                            Dialogs?.HideLoading();
                            await Utils.HandleAPIError(ex);
                        }
                        else
                        { 
                            // Background failures are recorded instead of shown, so the user sees
                            // nothing and the caller only gets false.
                            AppCenterUtils.TrackErrorException(ex);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (!isBackground)
                        {
                            Dialogs?.HideLoading();
                            await Utils.HandleError(ex);
                        }
                        else
                        {
                            AppCenterUtils.TrackErrorException(ex);
                        }
                    }
                }
                else
                {
                    if (!isBackground)
                    {
                        Dialogs?.HideLoading();

                        await Dialogs?.AlertAsync(AppResource.NO_INTERNET_CONNECTION, AppResource.ERROR, AppResource.OK);
                    }
                }

            }
            catch (Exception)
            {
                if (!isBackground)
                {
                    Dialogs?.HideLoading();
                }
            }
            return false;
        }

        /// <summary>
        /// Post flow for ApiResponseBaseArcania responses. Success means an empty Errors list, not
        /// an unmapped reference code, and on failure the first error string is shown.
        /// </summary>
        public static async Task<bool> PostDataObjArcania<T>(IPopupNavigation popupNavigation,
         bool NoInternetConnectivityCheck,
          IUserDialogs Dialogs, string loadingMsg,
        PostRequestApiResponceBaseMitator<T> postRequest,
          OnRequestObjSuccessMitator<T> onRequestSuccess
         )
        {

            try
            {
                Dialogs?.ShowLoading(loadingMsg);

                if (NoInternetConnectivityCheck || Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    try
                    {
                        ApiResponseBaseArcania<T> apiResponseBaseResult = await postRequest();
                        if (apiResponseBaseResult != null)
                        {
                            List<string> result = apiResponseBaseResult.Errors;
                            // If Errors is null, this line throws, and the general exception catch
                            // below reports it through Utils.HandleError.
                            if (result.Count == 0)
                            {
                                await onRequestSuccess?.Invoke(apiResponseBaseResult);
                                Dialogs?.HideLoading();
                                return true;//get data sucess
                            }
                            else
                            {
                                // Only the first message is shown; the rest of the list is not
                                // displayed.
                                string errorMsg = result.FirstOrDefault();

                                Dialogs?.HideLoading();
                                await PopupNavigationUtils.PushPopupPage(new AlertPopup(errorMsg), false);

                            }
                        }
                        else
                        {
                            Dialogs?.HideLoading();
                            await Utils.HandleAPI_RESPONSE_BASE_NULL();
                        }
                    }
                    catch (ApiException ex)
                    {
                        Dialogs?.HideLoading();
                        await Utils.HandleAPIError(ex);
                    }
                    catch (Exception ex)
                    {
                        Dialogs?.HideLoading();
                        await Utils.HandleError(ex);
                    }
                }
                else
                {
                    Dialogs?.HideLoading();

                    await Dialogs?.AlertAsync(AppResource.NO_INTERNET_CONNECTION, AppResource.ERROR, AppResource.OK);
                }

            }
            catch (Exception)
            {
                Dialogs?.HideLoading();
            }
            return false;
        }


        /// <summary>
        /// Turns a count into the flag that GetRequest delegates return: a positive count gives 0
        /// (data found), and zero or a negative count gives 1. Example: 3 gives 0 and 0 gives 1.
        /// </summary>
        public static double DisplayNoDataFoundMsg(int count)
        {
            if (count > 0)//not null
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Translates a reference error code into a localized AppResource message. Only 901 and 903
        /// are mapped; every other code, including 0, returns the empty string that the request
        /// helpers read as success.
        /// </summary>
        public static string GetErrorMsg(int refErrCode)
        {  

            string errorMsg = "";

            switch (refErrCode)
            {
                case 901:
                    errorMsg = AppResource.REF_ERR_CODE_901;
                    break;
                case 903:
                    errorMsg= AppResource.REF_ERR_CODE_903;
                    break;
                default:
                    break;

            }
            return errorMsg;
        }

    }
}
