/*
 * Holds the app's shared workflow logic behind one eagerly created instance: API fetches that turn
 * a response into data, an alert or a null-response handler call; checklist document upload and
 * viewing; display styling for service and operation lists; and choice of the root page from
 * stored settings. Most fetch methods share one shape: call the API service, treat an empty
 * message from AppPostAndGetApiRequestUtils.GetErrorMsg as success and return the result,
 * otherwise show an alert and return null. Several methods read login state from Settings on every
 * call, so their requests carry whatever Settings holds at that moment. Control also runs back
 * into pages, for example to refresh a checklist after an upload or to let a page handle leaving.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using SollaRia.Views;
using System.Linq;
using Xamarin.Essentials;
using System.IO;
using SollaRia.Utils;
using SollaRia.ViewModels;
using SollaRia.Models.Local;
using SollaRia.Models.Common;
using SollaRia.i18n;
using SollaRia.Services;
using SollaRia.Models;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Contracts;
using SollaRia.Views.Popups;
using Acr.UserDialogs;
using SollaRia.Models.Zenvivan;
using SollaRia.Services.RequestProvider;
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Models.ServiceExpense.Bank;
using SollaRia.Views.ServiceExpense.Claim;
using SollaRia.Views.ServiceExpense.Bank;
using SollaRia.Models.Zenvivan.ServiceMove;
using SollaRia.Views.QualityQuestionnaire;
using SollaRia.Views.FenbeLix;
using SollaRia.Views.NAFViews;
using SollaRia.Views.ServiceMove;
using SollaRia.Views.ServiceAccommodation.Properties;
using SollaRia.Models.Zenvivan.Common;
using SollaRia.Views.ServiceTravel;
using SollaRia.Models.FenbeLix;

namespace SollaRia.Helpers
{
    /// <summary>
    /// Only one instance exists, reached through SharedInstance(), because the constructor is
    /// private; the ApiService and any other instance state are therefore shared by every caller.
    /// </summary>
    public class BusinessLogic
    {
        /// <summary>
        /// Created eagerly during type initialization, so it exists before the first
        /// SharedInstance() call returns.
        /// </summary>
        private static readonly BusinessLogic _singleton = new BusinessLogic();
        /// <summary>
        /// One ApiService with its own RequestProvider, built once with the singleton and reused by
        /// every API call in this class.
        /// </summary>
        private ApiService _apiService = new ApiService(new RequestProvider());

        /// <summary>
        /// Parameterless callback that GetDataWhenLogin runs only when a login token is stored.
        /// </summary>
        public delegate void GetDataOnAppearingWhenLogin();

        private bool isCallPermissionGranted;
        private DocsViewModel DocsVM;

        public static BusinessLogic SharedInstance() => _singleton;

        private BusinessLogic() { }

        /// <summary>
        /// Builds a fresh Login from the values in Settings at call time, so a request built before
        /// login, or after ClearUserData, carries whatever Settings then holds. The checklist
        /// requests pass this object along with their ids.
        /// </summary>
        public Login ConstructDataPostEncryted()
        {
            return new Login()
            {
                FAM_N_ID = Settings.FamNId,
                CLI_N_ID = Settings.ClinNId,
                idlog = Settings.IdLog,
                Ip = Settings.Ip,
                FAM_CH_LANGUE = Settings.FamChLangue,
                CLI_CH_STYLE = Settings.CliChStyle,
                Base = Settings.Base
            };
        }

        /// <summary>
        /// Dispatches to the OnConfirmLeavePg handler of the shown page when its type is one of the
        /// twelve listed, awaits it and returns true. Any other page, including null, returns false
        /// after the tracking event, so a caller can fall back to its own handling. A new page type
        /// that needs a leave check must get its own branch here.
        /// </summary>
        public async Task<bool> ConfirmLeavePage(Page presentedPage, bool isOnTabReselected)
        {
            // presentedPage?.ToString() gives null for a null page; the event is still recorded,
            // and every type check that follows is then false.
            AppCenterUtils.TrackEvent("BusinessLogic.ConfirmLeavePage", new Dictionary<string, string>
            {
                { "presentedPage", presentedPage?.ToString() },
                { "isOnTabReselected", isOnTabReselected.ToString() }
            });

            if (presentedPage is ExpenseClaimPage)
            {
                await ((ExpenseClaimPage)presentedPage).OnConfirmLeavePg(isOnTabReselected);
            }
            else if (presentedPage is ExpenseDetailsPage)
            {
                await ((ExpenseDetailsPage)presentedPage).OnConfirmLeavePg(isOnTabReselected);
            }
            else if (presentedPage is ProfilePage)
            {
                await ((ProfilePage)presentedPage).OnConfirmLeavePg(isOnTabReselected);
            }
            else if (presentedPage is MessageNewPage)
            {
                await ((MessageNewPage)presentedPage).OnConfirmLeavePg(isOnTabReselected);
            }
            else if (presentedPage is TravellerDetailsPage)
            {
                await ((TravellerDetailsPage)presentedPage).OnConfirmLeavePg(isOnTabReselected);
            }
            else if (presentedPage is NewTripPage)
            {
                await ((NewTripPage)presentedPage).OnConfirmLeavePg(isOnTabReselected);
            }
            else if (presentedPage is BankAccountDetailsPage)
            {
                await ((BankAccountDetailsPage)presentedPage).OnConfirmLeavePg(isOnTabReselected);
            }
            else if (presentedPage is NeedAssessmentFormPage)
            {
                await ((NeedAssessmentFormPage)presentedPage).OnConfirmLeavePg(isOnTabReselected);
            }
            else if (presentedPage is NAFWebViewPage)
            {
                await ((NAFWebViewPage)presentedPage).OnConfirmLeavePg(isOnTabReselected);
            }
            else if (presentedPage is QualityQuestionnairePage)
            {
                await ((QualityQuestionnairePage)presentedPage).OnConfirmLeavePg(isOnTabReselected);
            }
            else if (presentedPage is AddPreciousItemPage)
            {
                await ((AddPreciousItemPage)presentedPage).OnConfirmLeavePg(isOnTabReselected);
            }
            else if (presentedPage is AddVehicleItemPage)
            {
                await ((AddVehicleItemPage)presentedPage).OnConfirmLeavePg(isOnTabReselected);
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Three outcomes: a null response runs the shared null-response handler and returns null;
        /// an empty error message for ReferenceErrorCode counts as success and returns Result; any
        /// other message is shown in a CLOSE alert and null is returned. Callers therefore get null
        /// both for a missing response and for a server error, after the handler or alert has run.
        /// </summary>
        public async Task<Login> GetProfile()
        {
            var response = await _apiService.GetProfile();
            if (response == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
            }
            else
            {
                var errormsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);
                if (errormsg == string.Empty)
                    return response.Result;
                else
                    await PopupNavigation.Instance?.PushAsync(new AlertPopup(errormsg,
                        "CLOSE"), false);
            }
            return null;
        }

        /// <summary>
        /// Same three-way handling as GetProfile, applied to the services list.
        /// </summary>
        public async Task<List<Service>> GetListServices()
        {
            var response = await _apiService.GetListServices();
            if (response == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
            }
            else
            {
                var errormsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);
                if (errormsg == string.Empty)
                    return response.Result;
                else
                    await PopupNavigation.Instance?.PushAsync(new AlertPopup(errormsg,
                        "CLOSE"), false);
            }
            return null;
        }
        /// <summary>
        /// Same outcomes as GetProfile, written with early returns instead of else branches.
        /// </summary>
        public async Task<List<ExpenseBank>> GetListBanks()
        {
            var response = await _apiService.GetListBanks();
            if (response == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                return null;
            }

            var errormsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);
            if (errormsg == string.Empty)
            {
                return response.Result;
            }
            await PopupNavigation.Instance?.PushAsync(new AlertPopup(errormsg, "CLOSE"), false);
            return null;
        }
        /// <summary>
        /// The Arcania calls return the list itself with no error code, so the only failure checked
        /// is a null list; an empty list is returned as it is.
        /// </summary>
        public async Task<List<ArcaniaCurrencies>> GetArcaniaCurrencies()
        {
            var response = await _apiService.ArcaniaGetCurrencies();
            if (response == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                return null;
            }

            return response;
        }

        /// <summary>
        /// Same null-only check as GetArcaniaCurrencies.
        /// </summary>
        public async Task<List<ArcaniaTitles>> GetArcaniaTitles()
        {
            var response = await _apiService.ArcaniaGetTitles();
            if (response == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                return null;
            }

            return response;
        }

        /// <summary>
        /// Shows the checklist item's description in an INFO alert. The two tracking events bracket
        /// the push, and the second records the popup stack size after it; that count is null when
        /// PopupStack is null.
        /// </summary>
        public async Task OnTapChecklistInfo(Document selectedChecklist)
        {
            string methodName = "BusinessLogic.OnTapChecklistInfo";
            AppCenterUtils.TrackEvent(methodName, new Dictionary<string, string>
            {
                { "await PopupNavigation.Instance?.PushAsync(new AlertPopup(selectedChecklist.TLTD_CH_DESCRIPTION, Constants.BUTTON_TYPE_INFO, null), false);", "before" }
            });

            await PopupNavigation.Instance?.PushAsync(new AlertPopup(selectedChecklist.TLTD_CH_DESCRIPTION,
                "INFO", null), false);

            AppCenterUtils.TrackEvent(methodName, new Dictionary<string, string>
            {
                { "PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance.PopupStack?.Count.ToString() },
            });
        }

        /// <summary>
        /// Same pattern as OnTapChecklistInfo, but shows the item's comments with the ERROR_DOC
        /// button type.
        /// </summary>
        public async Task OnTapChecklistComments(Document selectedChecklist)
        {
            string methodName = "BusinessLogic.OnTapChecklistComments";
            AppCenterUtils.TrackEvent(methodName, new Dictionary<string, string>
            {
                { "PopupNavigation.Instance?.PushAsync(new AlertPopup(selectedChecklist.DCK_CH_COMMENTAIRES, Constants.BUTTON_TYPE_ERROR_DOC, null), false)", "before" }
            });

            await PopupNavigation.Instance?.PushAsync(new AlertPopup(selectedChecklist.DCK_CH_COMMENTAIRES,
                "ERROR_DOC", null), false);

            AppCenterUtils.TrackEvent(methodName, new Dictionary<string, string>
            {
                { "PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance.PopupStack?.Count.ToString() },
            });
        }

        /// <summary>
        /// Uploads a picked file as the content of a checklist document, then refreshes the list on
        /// the page it came from. The file is either an Essentials FileResult, read from its path
        /// and converted to Base64, or a PhotoModel that already holds its Base64 text. Either way
        /// a path is kept for the size check and for the file name and extension sent with the
        /// upload.
        /// </summary>
        public async Task OnSuccessPickChecklistFile(Page pageFrom, Document docToUpload, object file)
        {
            string fileFullPath = string.Empty;

            try
            {
                // An UnauthorizedAccessException from any step in this try block lands in the
                // storage-access catch below; other exceptions reach the caller.
                if (file is FileResult)
                {
                    var fileResult = file as FileResult;
                    fileFullPath = fileResult.FullPath;
                    docToUpload.Base64 = await TextUtils.Base64Convert(fileFullPath);
                }
                else if (file is PhotoModel)
                {
                    // A PhotoModel already carries its Base64 text, so only its ImagePath is
                    // needed for the size check and the naming below.
                    var photo = file as PhotoModel;
                    fileFullPath = photo.ImagePath;
                    docToUpload.Base64 = photo.base64string;
                }

                // FileInfo.Length reads the size from disk, so the path must name an existing
                // file; for a photo this measures the file at ImagePath, not the Base64 text.
                FileInfo gft = new FileInfo(fileFullPath);
                // 5242880 bytes is 5 × 1024 × 1024. Going over it only shows a warning and the
                // upload still goes ahead; for example, a 6 MB file shows the alert and is then
                // sent.
                if (gft.Length > 5242880) //files larger than 5 Mb take time to upload
                {
                    // The localized text holds a {fileSizeTakeTimeInMB} placeholder, which is
                    // replaced with 5 so the message matches the limit checked above.
                    string alertText = AppResource.COMMON_FILE_SIZE_TAKE_TIME.Replace("{fileSizeTakeTimeInMB}",
                        5L.ToString());
                    string methodName = "BusinessLogic.OnSuccessPickChecklistFile";
                    AppCenterUtils.TrackEvent(methodName, new Dictionary<string, string>
                    {
                        { "PushAsync(new AlertPopup(alertText, Constants.BUTTON_TYPE_CLOSE, null), false)", "before" }
                    });

                    await PopupNavigation.Instance?.PushAsync(new AlertPopup(alertText,
                        "CLOSE"), false);

                    AppCenterUtils.TrackEvent(methodName, new Dictionary<string, string>
                    {
                        { "PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance.PopupStack?.Count.ToString()
                        },
                    });
                }

                // Example: a path ending in /Scan.PDF gives DOC_CH_FICHIER "Scan" and
                // DOC_EXTENSION ".pdf"; only the extension is lowercased.
                docToUpload.DOC_CH_FICHIER = Path.GetFileNameWithoutExtension(fileFullPath);
                docToUpload.DOC_EXTENSION = Path.GetExtension(fileFullPath).ToLower();
                docToUpload.Base = Settings.Base;
                // The request sends the Base64 content set above together with the name, extension
                // and Base; a null response runs the shared handler instead of either alert.
                var response = await _apiService.AddDocument(docToUpload);

                if (response != null)
                {
                    // An empty message means success, as in the fetch methods above.
                    var errormsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);
                    if (errormsg == string.Empty)
                    {
                        string methodName = "BusinessLogic.OnSuccessPickChecklistFile";
                        AppCenterUtils.TrackEvent(methodName, new Dictionary<string, string>
                        {
                            { "PushAsync(new AlertPopup(AppResource.COMMON_DOC_SUCCESS_UPLOAD, Constants.BUTTON_TYPE_CLOSE, null, AppResource.ALERT_POPUP_SUCCESS), false)", "before" }
                        });

                        await PopupNavigation.Instance?.PushAsync(new AlertPopup(AppResource.COMMON_DOC_SUCCESS_UPLOAD,
                            "CLOSE", null, AppResource.ALERT_POPUP_SUCCESS), false);

                        AppCenterUtils.TrackEvent(methodName, new Dictionary<string, string>
                        {
                            { "PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance.PopupStack?.Count.ToString()
                            },
                        });

                        // Only these five page types reload their checklist after a successful
                        // upload; from any other page the success alert still shows, but nothing
                        // is refreshed.
                        if (pageFrom is AccommodationListPage)
                        {
                            await ((AccommodationListPage)pageFrom).GetListChecklistAsync();
                        }
                        else if (pageFrom is ImmigrationListPage)
                        {
                            await ((ImmigrationListPage)pageFrom).GetListChecklistAsync();
                        }
                        else if (pageFrom is DocsPage)
                        {
                            await ((DocsPage)pageFrom).GetListChecklistAsync();
                        }
                        else if (pageFrom is SchoolListPage)
                        {
                            await ((SchoolListPage)pageFrom).GetListChecklistAsync();
                        }
                        else if (pageFrom is MovesListPage)
                        {
                            await ((MovesListPage)pageFrom).GetListChecklistAsync();
                        }
                    }
                    else
                        await PopupNavigation.Instance?.PushAsync(new AlertPopup(errormsg,
                            "CLOSE"), false);
                }
                else
                {
                    await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                }
            }
            catch (UnauthorizedAccessException e1)
            {
                // Only UnauthorizedAccessException is handled here, and it is reported as a
                // request to allow storage access.
                string methodName = "BusinessLogic.OnSuccessPickChecklistFile";
                AppCenterUtils.TrackEvent(methodName, new Dictionary<string, string>
                {
                    { "PushAsync(new AlertPopup(AppResource.COMMON_ALLOW_STORAGE_ACCESS, Constants.BUTTON_TYPE_CLOSE, null), false)", "before" }
                });

                await PopupNavigation.Instance?.PushAsync(
                    new AlertPopup(AppResource.COMMON_ALLOW_STORAGE_ACCESS, "CLOSE"), false);

                AppCenterUtils.TrackEvent(methodName, new Dictionary<string, string>
                {
                    { "PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance.PopupStack?.Count.ToString() },
                });
            }
        }

        /// <summary>
        /// Fetches the checklist documents for one DPR_N_ID. With isPAB_N_IDZero true the request
        /// sends 0 instead of Settings.PabNId; for example, PabNId 3 with the flag set gives
        /// PAB_N_ID 0. Errors are handled as in GetProfile, returning null.
        /// </summary>
        public async Task<List<Document>> GetListChecklist(long selectedDprNId, bool isPAB_N_IDZero = false)
        {
            long PAB_N_ID = isPAB_N_IDZero ? 0 : Settings.PabNId;

            // SharedInstance() is this same object, so this is the same as calling
            // ConstructDataPostEncryted directly.
            var postLogin = SharedInstance().ConstructDataPostEncryted();
            var response = await _apiService.GetListChecklist(selectedDprNId, PAB_N_ID, postLogin);

            if (response == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                return null;
            }

            var errormsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);
            if (errormsg == string.Empty)
            {
                return response.Result;
            }

            await PopupNavigation.Instance?.PushAsync(new AlertPopup(errormsg,
                "CLOSE"), false);
            return null;
        }

        /// <summary>
        /// Same PAB_N_ID rule as GetListChecklist, applied to the service step list. No display
        /// styling happens here, unlike the overload that takes popup navigation.
        /// </summary>
        public async Task<List<Service>> GetCommonListServices(bool isPAB_N_IDZero = false)
        {
            long PAB_N_ID = isPAB_N_IDZero ? 0 : Settings.PabNId;
            var response = await _apiService.GetServicesStep(PAB_N_ID);
            if (response == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                return null;
            }

            var errormsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);
            if (errormsg == string.Empty)
            {
                return response.Result;
            }

            await PopupNavigation.Instance?.PushAsync(new AlertPopup(errormsg,
                "CLOSE"), false);

            return null;
        }

        /// <summary>
        /// Same shape as GetCommonListServices, but calls the communication services endpoint.
        /// </summary>
        public async Task<List<Service>> GetCommonListServicesCommunication(bool isPAB_N_IDZero = false)
        {

            long PAB_N_ID = isPAB_N_IDZero ? 0 : Settings.PabNId;
            var response = await _apiService.GetServicesCommunication(PAB_N_ID);
            if (response == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                return null;
            }

            var errormsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);
            if (errormsg == string.Empty)
            {
                return response.Result;
            }

            await PopupNavigation.Instance?.PushAsync(new AlertPopup(errormsg,
                "CLOSE"), false);

            return null;


        }

        /// <summary>
        /// Same shape as GetCommonListServices, but calls the checklist services endpoint.
        /// </summary>
        public async Task<List<Service>> GetChecklistServices(bool isPAB_N_IDZero = false)
        {
            long PAB_N_ID = isPAB_N_IDZero ? 0 : Settings.PabNId;
            var response = await _apiService.GetChecklistServices(PAB_N_ID);
            if (response == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                return null;
            }

            var errormsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);
            if (errormsg == string.Empty)
            {
                return response.Result;
            }

            await PopupNavigation.Instance?.PushAsync(new AlertPopup(errormsg,
                "CLOSE"), false);

            return null;
        }

        /// <summary>
        /// Opens a checklist document only when DOC_CH_FICHIER is an absolute http or https URL. A
        /// .pdf extension opens the in-app PDF viewer and any other extension goes to the browser.
        /// A value that isn't such a URL does nothing and shows nothing.
        /// </summary>
        public async Task OnTapChecklistViewDoc(INavigation Navigation, Document selectedChecklist)
        {

            try
            {
                var DOC_CH_FICHIER = selectedChecklist.DOC_CH_FICHIER;
                if (checkUrl(DOC_CH_FICHIER))
                {
                    // Lowercasing makes .PDF and .pdf both open the PDF viewer.
                    var extension = Path.GetExtension(DOC_CH_FICHIER).ToLower();
                    if (".pdf".Equals(extension))
                    {
                        await Navigation?.PushAsync(new SfPdfViewerPage(DOC_CH_FICHIER), false);
                    }
                    else
                    {
                        await XamarinEssentialsUtils.OpenBrowser(DOC_CH_FICHIER);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while pushing the viewer or opening the browser goes to the shared
                // error handler and does not reach the caller.
                await Utils.Utils.HandleError(ex);
            }
        }

        public bool checkUrl(String uriName)
        {
            Uri uriResult;
            return Uri.TryCreate(uriName, UriKind.Absolute, out uriResult)
                && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
        }


        /// <summary>
        /// Opens the file picker popup that also allows PDFs, handing it the success and close
        /// callbacks. The success callback takes an object, the same parameter type that
        /// OnSuccessPickChecklistFile accepts as its file.
        /// </summary>
        public async Task OnTapChecklistOpenFilePopup(Action<object> OnSuccessPickFile,
            Action OnClosePickFile = null)
        {
            string methodName = "BusinessLogic.OnTapChecklistOpenFilePopup";
            AppCenterUtils.TrackEvent(methodName, new Dictionary<string, string>
            {
                { "PushAsync(new SelectFileWithPdfPopup(OnSuccessPickFile, OnClosePickFile), false)", "before" }
            });

            await PopupNavigation.Instance?.PushAsync(new SelectFileWithPdfPopup(OnSuccessPickFile,
                OnClosePickFile), false);

            AppCenterUtils.TrackEvent(methodName, new Dictionary<string, string>
            {
                { "PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance.PopupStack?.Count.ToString() },
            });
        }

        /// <summary>
        /// Photo list for one IdCi, with the same three-way handling as GetProfile.
        /// </summary>
        public async Task<List<PhotoCI>> GetListPhotoCI(long selectedIdCi)
        {
            var response = await _apiService.GetListPhotoCI(selectedIdCi);
            if (response == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                return null;
            }

            var errormsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);
            if (errormsg == string.Empty)
            {
                return response.Result;
            }

            await PopupNavigation.Instance?.PushAsync(new AlertPopup(errormsg,
                "CLOSE"), false);
            return null;
        }

        /// <summary>
        /// Operations list, handled as in GetProfile; OnLoadOperationList calls the API directly
        /// instead of going through this method.
        /// </summary>
        public async Task<List<Operation>> GetCommonListOperations()
        {
            var response = await _apiService.GetCommonListOperations();
            if (response == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
            }
            else
            {
                var errormsg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);
                if (errormsg == string.Empty)
                    return response.Result;
                else
                    await PopupNavigation.Instance?.PushAsync(new AlertPopup(errormsg,
                        "CLOSE"), false);
            }
            return null;
        }


        /// <summary>
        /// Returns the airports for a two-letter country code, sorted by TER_CH_NAME. A null list
        /// from the API runs the null-response handler and yields an empty list rather than null,
        /// so the result can be bound without a null check.
        /// </summary>
        public async Task<List<ArcaniaAirports>> GetListAirportsByCOU_CH_ISO2Async(string COU_CH_ISO2)
        {
            var arcaniaAirportsToReturn = new List<ArcaniaAirports>();

            List<ArcaniaAirports> airportList = await _apiService.ArcaniaGetListAirports(COU_CH_ISO2);
            if (airportList == null)
            {
                await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
            }
            else
            {
                // OrderBy is a stable sort, so airports with the same name keep their API order.
                arcaniaAirportsToReturn = airportList.OrderBy(a => a.TER_CH_NAME).ToList();
            }
            return arcaniaAirportsToReturn;
        }

        /// <summary>
        /// Replaces the application's root page according to Settings.Source: FENBELIX gets a
        /// navigation page over the Fenbelix dashboard and ZENVIVAN gets the shell. The match is
        /// exact and case-sensitive, so any other value leaves MainPage unchanged.
        /// </summary>
        public async Task OnTapLogin()
        {
            AppCenterUtils.TrackEvent("BusinessLogic.OnTapLogin");
            if (Settings.Source.Equals("FENBELIX"))
            {
                AppCenterUtils.TrackEvent("App.App np = new NavigationPage(new FenbeLixDashboardPage())");
                // Assigning MainPage replaces the whole navigation stack with this new root.
                Application.Current.MainPage = new NavigationPage(new FenbeLixDashboardPage());
            }

            if (Settings.Source.Equals("ZENVIVAN"))
            {
                AppCenterUtils.TrackEvent("App.App Application.Current.MainPage = new AppShell()");
                Application.Current.MainPage = new AppShell();
            }
        }

        /// <summary>
        /// Builds the root page for a signed-in user without installing it. It starts from an empty
        /// Page, and that is what comes back when Source matches neither value. For ZENVIVAN, a
        /// non-zero ClinNId gives the shell; a zero ClinNId, or a FormatException inside that
        /// block, clears stored user data through AutoLogout and returns the intro carousel.
        /// </summary>
        public Page RedirectToMainScreen()
        {
            var page = new Page();

            AppCenterUtils.TrackEvent("BusinessLogic.OnTapLogin");
            if (Settings.Source.Equals("FENBELIX"))
            {
                AppCenterUtils.TrackEvent("App.App np = new NavigationPage(new FenbeLixDashboardPage())");
                page = new NavigationPage(new FenbeLixDashboardPage());
            }

            if (Settings.Source.Equals("ZENVIVAN"))
            {
                try
                {
                    // A client id of 0 is treated as no usable session, so the user goes back to
                    // the intro screen with their data cleared.
                    if (Settings.ClinNId != 0)
                    {
                        AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string> { { "page", "new AppShell()" } });
                        page = new AppShell();
                    }
                    else
                    {
                        AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string> { { "page", "new NavigationPage(new IntroCarousel())" } });
                        page = AutoLogout();
                    }
                }
                catch (FormatException)
                {
                    page = AutoLogout();
                }
            }

            return page;
        }

        /// <summary>
        /// Chooses the startup page: with LoginToken 0, the intro carousel without clearing any
        /// data; otherwise the result of RedirectToMainScreen.
        /// </summary>
        public Page LaunchToMainScreen()
        {
            var page = new Page();

            if (Settings.LoginToken == 0)
            {
                AppCenterUtils.TrackEvent("App.App np = new NavigationPage(new IntroCarousel())");
                page = new NavigationPage(new IntroCarousel());
            }
            else
            {
                page = RedirectToMainScreen();
            }
            return page;
        }

        /// <summary>
        /// Clears stored user data first and then returns a fresh intro carousel page. It does not
        /// set MainPage, so the returned page still has to be installed.
        /// </summary>
        public Page AutoLogout()
        {
            Settings.ClearUserData();

            return new NavigationPage(new IntroCarousel());
        }

        /// <summary>
        /// Loads the summary list through AppPostAndGetApiRequestUtils.GetDataList, which takes a
        /// fetch lambda and a lambda that receives the response and returns a count. The second
        /// lambda stores the result and passes it to the optional listener. The variable is then
        /// assigned again from GetDataList's return value, so the final return is whatever
        /// GetDataList hands back.
        /// </summary>
        public async Task<List<FileRoomItems>> GetServiceMoveSummaryList(
            IPopupNavigation popupNavigation, IUserDialogs Dialogs, FileRoomItems.GetSummaryListListener getSummaryListListener = null)
        {
            var summaryDataList = new List<FileRoomItems>();
            summaryDataList = await AppPostAndGetApiRequestUtils.GetDataList(popupNavigation, true, Dialogs,
                AppResource.LOADING_MSG,
                async () =>
                {
                    AppCenterUtils.TrackTriggerEvent(this);
                    return await _apiService.GetListSummary();
                }, async (data) =>
                {
                    // This count is what GetDataList gets from the result lambda; the trailing
                    // true is the flag that other calls here pass as displayNotFoundMsg.
                    var size = data.Result.Count;
                    summaryDataList = data.Result;
                    getSummaryListListener?.onReturnSummaryList(summaryDataList);
                    return size;
                }, true);
            return summaryDataList;
        }

        public async Task<List<Service>> GetCommonListServices(IPopupNavigation popupNavigation, IUserDialogs Dialogs, bool allService = false)
        {
            var listServices = await AppPostAndGetApiRequestUtils.GetDataList(popupNavigation, true, Dialogs,
                AppResource.LOADING_MSG,
                async () =>
                {
                    // PAB_N_ID is read inside the fetch lambda, so the value of Settings.PabNId
                    // when the request runs is used; allService true sends 0.
                    long PAB_N_ID = allService ? 0 : Settings.PabNId;
                    AppCenterUtils.TrackTriggerEvent(this);
                    return await _apiService.GetServicesStep(PAB_N_ID);
                }, async (data) =>
                {
                    return data.Result.Count;
            }, true);

            // Select is lazy, so ToList is what makes the assignments run. Its result is discarded
            // because the items are changed in place.
            listServices.Where(c => c.DPR_N_ID != 0)
                .Select(c =>
                {
                    c.TextColor = "#1A1A1A";
                    c.BackgroundColor = "#FFFFFF";
                    c.ImageIcon = "resource://SollaRia.Resources." + c.PAB_CH_IMAGE_SVG;
                    return c;
                }).ToList();
            listServices.Where(c => c.DPR_N_ID == 0)
                .Select(c =>
                {
                    c.TextColor = "#FFFFFF";
                    c.BackgroundColor = "#1A1A1A";
                    c.ImageIcon = "resource://SollaRia.Resources." + c.PAB_CH_IMAGE_SVG;
                    return c;
                }).ToList();
            return listServices;
        }

        /// <summary>
        /// Same fetch and styling as the GetCommonListServices overload above, but it calls the
        /// checklist services endpoint and lets the caller choose displayNotFoundMsg.
        /// </summary>
        public async Task<List<Service>> GetCheckListServices(IPopupNavigation popupNavigation, IUserDialogs Dialogs,
            bool displayNotFoundMsg, bool allService = false)
        {
            var checkListServices = await AppPostAndGetApiRequestUtils.GetDataList(popupNavigation, true, Dialogs,
                AppResource.LOADING_MSG,
                async () =>
                {
                    long PAB_N_ID = allService ? 0 : Settings.PabNId;
                    AppCenterUtils.TrackTriggerEvent(this);
                    return await _apiService.GetChecklistServices(PAB_N_ID);
                }, async (data) =>
                {
                    return data.Result.Count;
                }, displayNotFoundMsg);

            // As above, ToList forces the lazy Select so that the in-place changes happen.
            checkListServices.Where(c => c.DPR_N_ID != 0)
                .Select(c =>
                {
                    c.TextColor = "#1A1A1A";
                    c.BackgroundColor = "#FFFFFF";
                    c.ImageIcon = "resource://SollaRia.Resources." + c.PAB_CH_IMAGE_SVG;
                    return c;
                }).ToList();
            checkListServices.Where(c => c.DPR_N_ID == 0)
                .Select(c =>
                {
                    c.TextColor = "#FFFFFF";
                    c.BackgroundColor = "#1A1A1A";
                    c.ImageIcon = "resource://SollaRia.Resources." + c.PAB_CH_IMAGE_SVG;
                    return c;
                }).ToList();
            return checkListServices;
        }

        /// <summary>
        /// Thin wrapper over GetDataList for the checklist documents; pabNID true sends PAB_N_ID 0.
        /// The listener receives the result list before the count goes back to GetDataList, and
        /// this method returns whatever GetDataList returns.
        /// </summary>
        public async Task<List<Document>> GetCheckList(IPopupNavigation popupNavigation, IUserDialogs Dialogs, long selectedDprNId,
            bool displayNotFoundMsg, bool pabNID = false, Document.GetDocumentListListener getDocumentListListener = null)
        {
            return await AppPostAndGetApiRequestUtils.GetDataList(popupNavigation, true, Dialogs, AppResource.LOADING_MSG,
            async () =>
            {
                long PAB_N_ID = pabNID ? 0 : Settings.PabNId;
                AppCenterUtils.TrackTriggerEvent(this);
                // The Login is built inside the fetch lambda, so it reflects Settings at the
                // moment the request runs.
                var postLogin = ConstructDataPostEncryted();

                return await _apiService.GetListChecklist(selectedDprNId, PAB_N_ID, postLogin);
            }, async (data) =>
            {
                var size = data.Result.Count;
                getDocumentListListener?.onReturnCheckList(data.Result);
                return size;
            }, displayNotFoundMsg);
        }

        /// <summary>
        /// Loads the checklist services and the checklist documents within one GetDataList call.
        /// The services request runs first, and the documents request is made only when its
        /// ReferenceErrorCode is 0; otherwise the fetch lambda returns null and both lists stay
        /// empty. The returned object is null only when an exception reaches the catch.
        /// </summary>
        public async Task<CheckListCommon> OnLoadGetServiceAndCheckList(IPopupNavigation popupNavigation, IUserDialogs Dialogs,
            long selectedDprNId, bool displayNotFoundMsg, bool pabNID = false)
        {
            try
            {
                var checkListCommon = new CheckListCommon();
                checkListCommon.serviceList = new List<Service>();
                checkListCommon.checkList = new List<Document>();

                await AppPostAndGetApiRequestUtils.GetDataList(popupNavigation, true, Dialogs, AppResource.LOADING_MSG,
                async () =>
                {
                    long PAB_N_ID = pabNID ? 0 : Settings.PabNId;
                    AppCenterUtils.TrackTriggerEvent(this);
                    ApiResponseBase<List<Document>> responseBase = null;

                    var serviceList = await _apiService.GetChecklistServices(PAB_N_ID);
                    // A null response makes this ?. comparison false, so a null service response
                    // skips both the styling and the documents request.
                    if (serviceList?.ReferenceErrorCode == 0)
                    {
                        if (serviceList.Result.Count > 0)
                        {
                            serviceList.Result.Where(c => c.DPR_N_ID != 0)
                                .Select(c =>
                                {
                                    c.TextColor = "#1A1A1A";
                                    c.BackgroundColor = "#FFFFFF";
                                    c.ImageIcon = "resource://SollaRia.Resources." + c.PAB_CH_IMAGE_SVG;
                                    return c;
                                }).ToList();
                            serviceList.Result.Where(c => c.DPR_N_ID == 0)
                                .Select(c =>
                                {
                                    c.TextColor = "#FFFFFF";
                                    c.BackgroundColor = "#1A1A1A";
                                    c.ImageIcon = "resource://SollaRia.Resources." + c.PAB_CH_IMAGE_SVG;
                                    return c;
                                }).ToList();
                            checkListCommon.serviceList = serviceList.Result;
                            // The All entry goes in at index 0 only when the API returned at least
                            // one service; an empty result leaves serviceList as the empty list
                            // created above, with no All entry.
                            checkListCommon.serviceList.Insert(0, GetServiceAllButton("Move"));
                        }

                        var postLogin = ConstructDataPostEncryted();
                        responseBase = await _apiService.GetListChecklist(selectedDprNId, PAB_N_ID, postLogin);
                    }
                    return responseBase;
                }, async (data) =>
                {
                    var size = data.Result.Count;
                    // With no documents, hasCheckList stays false and checkList stays the empty
                    // list.
                    if (size > 0)
                    {
                        checkListCommon.hasCheckList = true;
                        checkListCommon.checkList = data.Result;
                    }

                    return size;
                }, displayNotFoundMsg);

                return checkListCommon;
            }
            catch (Exception e)
            {
                await Utils.Utils.HandleError(e);
            }

            return null;
        }

        /// <summary>
        /// Loads data for one of two tabs, chosen by comparing currentTab with localized resource
        /// strings. On the overview tab it loads the operations, selects the first one and then
        /// loads that operation's steps. On the valued inventory tab it loads the operations,
        /// highlighting selectedOperationId only when isSubmitted, and then the summary list. The
        /// listener runs after a non-empty operations load and again after a non-empty second list,
        /// so it can see the same object twice.
        /// </summary>
        public async Task<OperationCommon> OnLoadOperationList(Models.Zenvivan.Common.OperationCommon.OperationCommonListener operationCommonListener, IPopupNavigation popupNavigation, IUserDialogs Dialogs,
         long selectedOperationId, bool isSubmitted, bool displayNotFoundMsg, string currentTab)
        {
            try
            {
                var operationCommon = new OperationCommon();
                operationCommon.operationList = new List<Operation>();
                operationCommon.operationStepList = new List<OperationStep>();
                operationCommon.summaryList = new List<FileRoomItems>();
                // currencyList is the fixed five-entry list from GetCurrencyList whatever the tab,
                // including a tab that matches neither branch.
                operationCommon.currencyList = GetCurrencyList();

                if (currentTab == AppResource.MOVES_LIST_OVERVIEW)
                {
                    operationCommon.showOperationStepList = true;
                    operationCommon.showSummaryList = false;
                    operationCommon.showCurrencyList = false;
                    await AppPostAndGetApiRequestUtils.GetDataList<OperationStep>(popupNavigation, true, Dialogs, AppResource.LOADING_MSG,
                      async () =>
                      {
                          ApiResponseBase<List<OperationStep>> responseBase = null;

                          AppCenterUtils.TrackTriggerEvent(this);
                          var operationList = await _apiService.GetCommonListOperations();
                          if (operationList?.ReferenceErrorCode == 0)
                          {
                              if (operationList.Result.Count > 0)
                              {
                                  // On this tab the caller's selectedOperationId is replaced by
                                  // the first operation's id, so the steps below belong to the
                                  // first operation. If the list is empty, the passed id is kept
                                  // and its steps are still requested.
                                  selectedOperationId = operationList.Result.FirstOrDefault().OPE_N_ID;
                                  // All operations are first styled light, and then the selected
                                  // one is restyled dark; reversing the two passes would leave
                                  // every item light. ToList forces each lazy Select.
                                  operationList.Result.Select(c =>
                                  {
                                      c.TextColor = "#1A1A1A";
                                      c.BackgroundColor = "#FFFFFF";
                                      c.CurrencySymbol = BusinessLogic.SharedInstance().GetCurrencySymbol(c.Currency);
                                      return c;
                                  }).ToList();
                                  operationList.Result.Where(c => c.OPE_N_ID == selectedOperationId)
                                  .Select(c =>
                                  {
                                      c.TextColor = "#FFFFFF";
                                      c.BackgroundColor = "#1A1A1A";
                                      c.CurrencySymbol = BusinessLogic.SharedInstance().GetCurrencySymbol(c.Currency);
                                      return c;
                                  }).ToList();
                                  operationCommon.operationList = operationList.Result;
                                  operationCommonListener?.onReturnOperationCommon(operationCommon);
                              }
                              responseBase = await _apiService.GetListOperationSteps(selectedOperationId);
                          }
                          return responseBase;
                      }, async (data) =>
                        {
                            var size = data.Result.Count;
                            if (size > 0)
                            {
                                operationCommon.operationStepList = data.Result;
                                operationCommonListener?.onReturnOperationCommon(operationCommon);
                            }
                            return size;
                        }, displayNotFoundMsg);
                }
                else if (currentTab == AppResource.MOVES_LIST_VALUED_INVENTORY)
                {
                    operationCommon.showOperationStepList = false;
                    // showCurrencyList is false in both branches; isSubmitted only decides whether
                    // the summary list is shown and whether the selected operation is highlighted.
                    if (isSubmitted)
                    {
                        operationCommon.showSummaryList = true;
                        operationCommon.showCurrencyList = false;
                    }
                    else
                    {
                        operationCommon.showSummaryList = false;
                        operationCommon.showCurrencyList = false;
                    }
                    await AppPostAndGetApiRequestUtils.GetDataList<FileRoomItems>(popupNavigation, true, Dialogs, AppResource.LOADING_MSG,
                      async () =>
                      {
                          ApiResponseBase<List<FileRoomItems>> responseBase = null;
                          AppCenterUtils.TrackTriggerEvent(this);
                          var operationList = await _apiService.GetCommonListOperations();
                          // The summary is fetched only when operations came back with error code
                          // 0 and at least one item; otherwise the lambda returns null.
                          if (operationList?.ReferenceErrorCode == 0 && operationList.Result.Count > 0)
                          {
                              if (isSubmitted)
                              {
                                  // Here selectedOperationId keeps the caller's value, unlike on
                                  // the overview tab; that operation is styled dark and the rest
                                  // light.
                                  operationList.Result.Where(c => c.OPE_N_ID != selectedOperationId)
                                      .Select(c =>
                                      {
                                          c.TextColor = "#1A1A1A";
                                          c.BackgroundColor = "#FFFFFF";
                                          c.CurrencySymbol = BusinessLogic.SharedInstance().GetCurrencySymbol(c.Currency);
                                          return c;
                                      }).ToList();
                                  operationList.Result.Where(c => c.OPE_N_ID == selectedOperationId)
                                      .Select(c =>
                                      {
                                          c.TextColor = "#FFFFFF";
                                          c.BackgroundColor = "#1A1A1A";
                                          c.CurrencySymbol = BusinessLogic.SharedInstance().GetCurrencySymbol(c.Currency);
                                          return c;
                                      }).ToList();
                              }
                              else
                              {
                                  operationList.Result.Select(c =>
                                  {
                                      c.TextColor = "#1A1A1A";
                                      c.BackgroundColor = "#FFFFFF";
                                      c.CurrencySymbol = BusinessLogic.SharedInstance().GetCurrencySymbol(c.Currency);
                                      return c;
                                  }).ToList();
                              }

                              operationCommon.operationList = operationList.Result;
                              operationCommonListener?.onReturnOperationCommon(operationCommon);
                              responseBase = await _apiService.GetListSummary();
                          }
                          return responseBase;
                      }, async (data) =>
                        {
                            var size = data.Result.Count;
                            if (size > 0)
                            {
                                operationCommon.summaryList = data.Result;
                                operationCommonListener?.onReturnOperationCommon(operationCommon);
                            }
                            return size;
                        }, displayNotFoundMsg);
                }
                return operationCommon;
            }
            catch (Exception e)
            {
                await Utils.Utils.HandleError(e);
            }

            return null;
        }

        public Service GetServiceAllButton(string iconsvg)
        {
            return new Service
            {
                DPR_N_ID = 0,
                WidthSize = 100,
                TPAB_CH_LIBELLE = AppResource.COMMON_SERVICE_ALL,
                PAB_CH_IMAGE_SVG = iconsvg + ".svg",
                BackgroundColor = "#1A1A1A",
                TextColor = "#FFFFFF",
                Avancement = 100,
                PAB_CH_PROGRESS_BAR = false,
                ImageIcon = "resource://SollaRia.Resources." + iconsvg + ".svg"
            };
        }

        /// <summary>
        /// Returns a new list of five fixed currencies on every call, so a caller can change its
        /// copy freely; GetCurrencySymbol rebuilds the list for each lookup.
        /// </summary>
        public List<ValInventoryCurrencyModel> GetCurrencyList()
        {
            return new List<ValInventoryCurrencyModel>
            {
                new ValInventoryCurrencyModel
                {
                    CurrencyTitle = "€",
                    CurrencyText = "Eur",
                    CurrencySymbol = "€",
                    CurrencyShortTxt = "EUR"
                },
                new ValInventoryCurrencyModel
                {
                    CurrencyTitle = "$",
                    CurrencyText = "Usd",
                    CurrencySymbol = "$",
                    CurrencyShortTxt = "USD"
                },
                new ValInventoryCurrencyModel
                {
                    CurrencyTitle = "£",
                    CurrencyText = "Gbp",
                    CurrencySymbol = "£",
                    CurrencyShortTxt = "GBP"
                },
                new ValInventoryCurrencyModel
                {
                    CurrencyTitle = "CHF",
                    CurrencyText = "CHF",
                    CurrencySymbol = "CHF",
                    CurrencyShortTxt = "CHF"
                },
                new ValInventoryCurrencyModel
                {
                    CurrencyTitle = "ZAR",
                    CurrencyText = "ZAR",
                    CurrencySymbol = "ZAR",
                    CurrencyShortTxt = "ZAR"
                }
            };
        }

        /// <summary>
        /// Looks up the symbol by CurrencyShortTxt, ignoring case, and falls back to the input.
        /// Example: "usd" gives "$", "EUR" gives "€" and "JPY" gives "JPY". A null input matches no
        /// entry and returns null.
        /// </summary>
        public string GetCurrencySymbol(string currencyShortTxt)
        {
            var CurrencySymbol = currencyShortTxt;
            CurrencySymbol = GetCurrencyList().Where(c => c.CurrencyShortTxt?.ToLower()
                == currencyShortTxt?.ToLower()).FirstOrDefault()?.CurrencySymbol ?? CurrencySymbol;
            return CurrencySymbol;
        }

        /// <summary>
        /// Runs the callback synchronously and only when Settings.LoginToken is non-zero; with no
        /// stored token nothing happens.
        /// </summary>
        public void GetDataWhenLogin(GetDataOnAppearingWhenLogin getDataOnAppearingWhenLogin)
        {
            if (Settings.LoginToken != 0)
            {
                getDataOnAppearingWhenLogin();
            }
        }

        /// <summary>
        /// Navigates by comparing the tapped block's label with localized resource strings, so it
        /// matches only labels built from the same resources in the same language. The departure
        /// and destination surveys open the same page, with QQModel Type "OS" or "DS". An unmatched
        /// label does nothing.
        /// </summary>
        public async Task OnTapFenbelixMenu(INavigation navigation, Service selectedCustomBlock)
        {
            AppCenterUtils.TrackTriggerEvent(this);
            var libele = selectedCustomBlock.TPAB_CH_LIBELLE;

            if (AppResource.FENBELIX_DASHBOARD_INFOS.Equals(libele))
            {
                await navigation?.PushAsync(new FenbeLixInfosPage(), false);
            }
            else if (AppResource.FENBELIX_DASHBOARD_MOVE.Equals(libele))
            {
                await navigation?.PushAsync(new FenbeLixMovePage(), false);
            }
            else if (AppResource.FENBELIX_DASHBOARD_QUALITY_SURVEY_DEPARTURE.Equals(libele))
            {
                var qQModel = new QQModel
                {
                    Type = "OS"
                };
                await navigation?.PushAsync(new FenbeLixQualitySurveyPage(qQModel), false);
            }
            else if (AppResource.FENBELIX_DASHBOARD_QUALITY_SURVEY_DESTINATION.Equals(libele))
            {
                var qQModel = new QQModel
                {
                    Type = "DS"
                };
                await navigation?.PushAsync(new FenbeLixQualitySurveyPage(qQModel), false);
            }
        }

        /// <summary>
        /// Requests the Fenbelix details through GetDataObj with a null argument. The listener
        /// receives data.Result.response, the result lambda reports 0 as its count, and the method
        /// returns the response field of the object that GetDataObj hands back.
        /// </summary>
        public async Task<TrackingGetFileDetailsModel> GetFenbelixGetDetailsBySurveyNo(IPopupNavigation popupNavigation, IUserDialogs Dialogs,
            TrackingGetFileDetailsModel.GetTrackingGetFileDetailsModelListener getTrackingGetFileDetailsModelListener = null)
        {
            var model = await AppPostAndGetApiRequestUtils.GetDataObj(popupNavigation, true, Dialogs,
           AppResource.LOADING_MSG,
           async () =>
           {
               AppCenterUtils.TrackTriggerEvent(this);
               return await _apiService.FenbeLixGetDetails(null);
           }, async (data) =>
           {
               getTrackingGetFileDetailsModelListener?.onReturnTrackingGetFileDetailsModel(data.Result.response);
               return 0;
           });
            return model.response;
        }

        /// <summary>
        /// Sends a FamilyToken made from the given token: OsStyle is "Android" when Utils.IsAndroid
        /// is true and "iOS" otherwise, alongside App.DeviceId and the family id and Base from
        /// Settings. The result lambda only records the server's res value in a tracking event.
        /// </summary>
        public async Task RefreshToken(IPopupNavigation popupNavigation, IUserDialogs Dialogs, string token)
        {
            AppCenterUtils.TrackTriggerEvent(this);
            await AppPostAndGetApiRequestUtils.PostDataObj(popupNavigation, false, Dialogs,
            AppResource.LOADING_MSG,
            async () =>
            {
                AppCenterUtils.TrackTriggerEvent(this);
                var familyToken = new FamilyToken
                {
                    OsStyle = Utils.Utils.IsAndroid ? "Android" : "iOS",
                    DeviceId = App.DeviceId,
                    Token = token,
                    IdFam = Settings.FamNId,
                    Base = Settings.Base
                };
                return await _apiService.RefreshToken(familyToken);
            }, async (data) =>
            {
                AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string> { { "data.Result.res", data.Result.res } });
                return 0;
            },
            true);
        }

        /// <summary>
        /// Opens a checklist list page chosen by Settings.PabNId: 3 opens the accommodation list, 5
        /// the school list, and any other value, including 0, the immigration list.
        /// </summary>
        public async Task SkipNAF(INavigation Navigation)
        {
            AppCenterUtils.TrackTriggerEvent(this, null, new Dictionary<string, string> { { "Settings.PabNId", Settings.PabNId.ToString() } });

            switch (Settings.PabNId)
            {
                case 3:
                    await NavigationUtils.PushAsync(Navigation, new AccommodationListPage(), true);
                    break;
                case 5:
                    await NavigationUtils.PushAsync(Navigation, new SchoolListPage(), true);
                    break;
                default:
                    await NavigationUtils.PushAsync(Navigation, new ImmigrationListPage(), true);
                    break;
            }
        }

        /// <summary>
        /// Shows the standard leave-page confirmation with the given options and hands it the
        /// confirmed callback; this method does not navigate by itself. Errors while showing the
        /// popup go to the shared error handler.
        /// </summary>
        public async Task LeavePg(ConfirmationPopupOptions options, NConfirmationPopup.OnClickedConfirmed onClickedConfirmed)
        {
            try
            {
                await PopupNavigationUtils.ShowConfirmationPopUp(AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG,
                                   string.Empty, onClickedConfirmed, null, options);
            }
            catch (Exception e)
            {
                await Utils.Utils.HandleError(e);
            }
        }

        /// <summary>
        /// Asks the server for the current version for this platform, sending "ios" on iOS and
        /// "android" on any other platform. The result lambda returns 0, and the method returns the
        /// res field of the object that GetDataObj hands back.
        /// </summary>
        public async Task<string> GetCurrentVersion(IPopupNavigation popupNavigation, IUserDialogs Dialogs)
        {
            var model = await AppPostAndGetApiRequestUtils.GetDataObj(popupNavigation, true, Dialogs,
            AppResource.LOADING_MSG,
            async () =>
            {
                AppCenterUtils.TrackTriggerEvent(this);
                string Type = "android";
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    Type = "ios";
                }
                return await _apiService.GetCurrentVersion(Type);
            }, async (data) =>
            {
                return 0;
            });

            return model.res;
        }
    }
}
