/*
 * Groups under one generic type the same inputs that the request helpers in
 * AppPostAndGetApiRequestUtils take as parameters: popup navigation, the connectivity bypass, the
 * dialog service and loading text, the request and success delegates, and the no-data flag.
 */
using System.Net.Http.Headers;
using Acr.UserDialogs;
using SollaRia.Models;
using SollaRia.Views.Popups;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Essentials;

namespace SollaRia.Utils
{
    public class AppPostAndGetApiRequestParams<T>
    {
        IPopupNavigation popupNavigation { get; set; }

        bool NoInternetConnectivityCheck { get; set; }

        IUserDialogs Dialogs { get; set; }
        string loadingMsg { get; set; }

        GetRequestApiResponceBaseList<T> getRequestList { get; set; }
        OnRequestListSuccess<T> onRequestListSuccess { get; set; }

        GetRequestApiResponceBaseObj<T> getRequestObj { get; set; }
        OnRequestObjSuccess<T> onRequestObjSuccess { get; set; }
        PostRequestApiResponceBase<T> postRequestApiResponceBase { get; set; }

        bool displayNoFoundMsg { get; set; }
    }


}
