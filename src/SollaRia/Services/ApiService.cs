/*
 * Wraps the app's remote endpoints as async methods that return typed results, all sent through
 * one injected IRequestProvider. Each method joins a base address from Constants (ARCANIA_URL,
 * ARCANIA_TEST_URL or ZENVIVAN_URL) with an endpoint path and a query string. It then awaits
 * GetAsync or PostAsync, or passes the address and the same provider to a
 * PostAndGetApiRequestUtils helper. Most query values come from static Settings fields read at the
 * moment of the call, so those fields must already hold the intended family, file, inventory and
 * language. Authentication returns null on failure; exceptions from every other directly awaited
 * request reach the caller.
 */
using SollaRia.Helpers;
using SollaRia.Models;
using SollaRia.Models.Common;
using SollaRia.Models.FenbeLix;
using SollaRia.Models.Zenvivan;
using SollaRia.Models.Zenvivan.Common;
using SollaRia.Models.Zenvivan.Common.NAF;
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Models.Zenvivan.ServiceExpense.Claim;
using SollaRia.Models.ServiceExpense.Claim;
using SollaRia.Models.Zenvivan.ServiceMove;
using SollaRia.Models.Zenvivan.ServiceTravel;
using SollaRia.Models.Zenvivan.ServiceTravel.Traveller;
using SollaRia.Models.ServiceExpense.Bank;
using SollaRia.Models.Zenvivan.ServiceAccommodation.Properties;
using SollaRia.Services.RequestProvider;
using SollaRia.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaRia.Models.Zenvivan.ServiceSchool;

namespace SollaRia.Services
{
    /// <summary>
    /// The only state the class holds is the request provider. Every other input is either a
    /// parameter or a Settings value, so two calls with the same arguments reach different records
    /// if Settings changed between them.
    /// </summary>
    public class ApiService : IApiService
    {

        /// <summary>
        /// Used by every method, including the helper-based ones, which receive it as their first
        /// argument. It is assigned only in the constructor.
        /// </summary>
        private readonly IRequestProvider _requestProvider;

        /// <summary>
        /// Stores the provider that every request method depends on. The constructor makes no
        /// request itself.
        /// </summary>
        public ApiService(IRequestProvider requestProvider)
        {
            _requestProvider = requestProvider;
        }


        #region ARCANIA
        /// <summary>
        /// Reads the titles list in the language held by Settings.Language; with "fr-FR" the
        /// address ends in "ArcaniaGetTitles?lang=fr-FR". The catch block uses a bare `throw;`,
        /// which rethrows the same exception with its stack trace intact. The try/catch therefore
        /// leaves failures unchanged for the caller, and the same pattern recurs throughout the
        /// class.
        /// </summary>
        public async Task<List<ArcaniaTitles>> ArcaniaGetTitles()
        {
            try
            {
                return await _requestProvider.GetAsync<List<ArcaniaTitles>>(Constants.ARCANIA_URL + "ArcaniaGetTitles?lang=" + Settings.Language);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The `$` prefix has no placeholders, so the string acts as a plain literal joined to
        /// Settings.Language with `+`. The reply is the country list in that language.
        /// </summary>
        public async Task<List<PA_LIST_OF_COUNTRIES_TRAD>> ArcaniaGetCountries()
        {
            try
            {
                return await _requestProvider.GetAsync<List<PA_LIST_OF_COUNTRIES_TRAD>>(Constants.ARCANIA_URL + $"ArcaniaGetCountries?lang=" + Settings.Language);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Filters airports by the country code the caller passes, sent as pays_iso2; unlike the
        /// title and country calls, no language is added. "FR" gives
        /// "...ArcaniaGetListAirports?pays_iso2=FR". A null code concatenates as an empty string,
        /// which leaves "pays_iso2=" with no value.
        /// </summary>
        public async Task<List<ArcaniaAirports>> ArcaniaGetListAirports(string COU_CH_ISO2)
        {
            try
            {
                return await _requestProvider.GetAsync<List<ArcaniaAirports>>(Constants.ARCANIA_URL + $"ArcaniaGetListAirports?pays_iso2=" + COU_CH_ISO2);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same endpoint as the filtering overload but with no query string at all, so no country
        /// value is sent; the server decides what set it returns.
        /// </summary>
        public async Task<List<ArcaniaAirports>> ArcaniaGetListAirports()
        {
            try
            {
                return await _requestProvider.GetAsync<List<ArcaniaAirports>>(Constants.ARCANIA_URL + $"ArcaniaGetListAirports");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The result goes into a local and is returned after the try. Because the catch rethrows,
        /// a null result comes back only when GetAsync itself yields null.
        /// </summary>
        public async Task<List<ArcaniaCurrencies>> ArcaniaGetCurrencies()
        {
            List<ArcaniaCurrencies> list = null;
            try
            {
                list = await _requestProvider.GetAsync<List<ArcaniaCurrencies>>(Constants.ARCANIA_URL + $"ArcaniaGetCurrencies");
            }
            catch (Exception)
            {
                throw;
            }
            return list;
        }
        /// <summary>
        /// The endpoint segment is ArcaniaGetVehiculesEnergies, localized by Settings.Language like
        /// the titles call.
        /// </summary>
        public async Task<List<ArcaniaVehiculeEnergy>> ArcaniaGetEnergies()
        {
            try
            {
                return await _requestProvider.GetAsync<List<ArcaniaVehiculeEnergy>>(Constants.ARCANIA_URL + $"ArcaniaGetVehiculesEnergies?lang=" + Settings.Language);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns vehicle types in the current Settings.Language, using the same lang query key as
        /// the other localized Arcania lists.
        /// </summary>
        public async Task<List<ArcaniaTypeVehicule>> ArcaniaGetListTypeVehicules()
        {
            try
            {
                return await _requestProvider.GetAsync<List<ArcaniaTypeVehicule>>(Constants.ARCANIA_URL + $"ArcaniaGetListTypeVehicules?lang=" + Settings.Language);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion


        /// <summary>
        /// Posts the NewPassword model to Login/Login/ForgetPwd and reads the reply as the same
        /// model inside ApiResponseBase. No Settings value is involved, so the call can run before
        /// any family or file is known.
        /// </summary>
        public async Task<ApiResponseBase<Models.Zenvivan.NewPassword>> ForgetPwd(Models.Zenvivan.NewPassword user)
        {
            ApiResponseBase<Models.Zenvivan.NewPassword> response = null;
            try
            {
                response = await _requestProvider.PostAsync<Models.Zenvivan.NewPassword, ApiResponseBase<Models.Zenvivan.NewPassword>>(Constants.ZENVIVAN_URL + "Login/Login/ForgetPwd", user);
            }
            catch (Exception)
            {
                throw;
            }
            return response;

        }

        /// <summary>
        /// Takes any object as the body, so the caller alone decides the shape sent to ResetPwd.
        /// The reply is read as ApiResponseBaseResult&lt;object&gt;, which carries no typed
        /// payload.
        /// </summary>
        public async Task<ApiResponseBase<ApiResponseBaseResult<object>>> ResetPwd(object newPwdObj)
        {
            ApiResponseBase<ApiResponseBaseResult<object>> response = null;
            try
            {
                response = await _requestProvider.PostAsync<object, ApiResponseBase<ApiResponseBaseResult<object>>>(Constants.ZENVIVAN_URL + "Login/Login/ResetPwd", newPwdObj);
            }
            catch (Exception)
            {
                throw;
            }
            return response;
        }


        /// <summary>
        /// Posts the credentials to the Authentification endpoint. Unlike the other methods, any
        /// exception here is caught and turned into a null return. Callers must therefore treat
        /// null as a failed request, apart from any non-null response whose content they still have
        /// to check.
        /// </summary>
        public async Task<ApiResponseBase<Models.Zenvivan.Login>> Authentication(Models.Zenvivan.Login credentials)
        {
            try
            {
                return await _requestProvider.PostAsync<Models.Zenvivan.Login, ApiResponseBase<Models.Zenvivan.Login>>(Constants.ZENVIVAN_URL + "Login/Login/Authentification", credentials);
            }
            catch (Exception)
            {
                // Returning null discards the exception, so its type and message never reach the
                // caller.
                return null;
            }
        }

        /// <summary>
        /// Reads the profile for Settings.FamNId converted with ToString; with FamNId 1234 the
        /// query is "GetProfile?IdFam=1234". The server is asked about whatever value the field
        /// holds at that moment.
        /// </summary>
        public async Task<ApiResponseBase<Models.Zenvivan.Login>> GetProfile()
        {
            ApiResponseBase<Models.Zenvivan.Login> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<Models.Zenvivan.Login>>(Constants.ZENVIVAN_URL + $"Login/Login/GetProfile?IdFam=" + Settings.FamNId.ToString());
            }
            catch (Exception)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Posts the edited Login model back to UpdateProfile. On failure nothing is returned: the
        /// catch rethrows, so the return line runs only after a completed post.
        /// </summary>
        public async Task<ApiResponseBase<ApiResponseBaseResult<object>>> UpdateProfile(Models.Zenvivan.Login login)
        {
            ApiResponseBase<ApiResponseBaseResult<object>> response;

            try
            {
                response = await _requestProvider.PostAsync<Models.Zenvivan.Login, ApiResponseBase<ApiResponseBaseResult<object>>>(Constants.ZENVIVAN_URL + $"Login/Login/UpdateProfile", login);
            }
            catch (Exception ex)
            {
                response = null;
                throw;
            }
            return response;
        }

        /// <summary>
        /// Builds the query by interpolation. With FamNId 1234 and Language fr-FR it reads
        /// "?IdFamille=1234&amp;lang=fr-FR&amp;Base=" followed by Settings.Base.
        /// </summary>
        public async Task<ApiResponseBase<List<TravelReason>>> GetTravelReasons()
        {
            ApiResponseBase<List<TravelReason>> response;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<TravelReason>>>(Constants.ZENVIVAN_URL + $"Travel/Travellers/ListTravelReasons" + $"?IdFamille={ Settings.FamNId}&lang={Settings.Language}&Base={Settings.Base}");

            }
            catch (Exception ex)
            {
                throw;

            }
            return response;
        }

        /// <summary>
        /// Sends both Settings.FamNId (as IdFamille) and Settings.FamsNId (as IdFile). The two
        /// field names differ by one letter and feed different parameters, so swapping them changes
        /// which record is queried. The GET is handed to GetApiDataListApiResponseBase with the
        /// shared provider, so failure handling is up to that helper rather than a try/catch here.
        /// </summary>
        public async Task<ApiResponseBase<List<Travel>>> GetListTravels()
        {
            return await PostAndGetApiRequestUtils.GetApiDataListApiResponseBase<Travel>(_requestProvider, Constants.ZENVIVAN_URL + $"Travel/Travellers/ListTravels" + $"?IdFamille={Settings.FamNId}&IdFile={Settings.FamsNId}&lang={Settings.Language}&Base={Settings.Base}");

        }

        /// <summary>
        /// Lists the family's travellers using only IdFamille and Base; no file or language value
        /// is sent.
        /// </summary>
        public async Task<ApiResponseBase<List<TravelTraveller>>> GetListTravellers()
        {
            ApiResponseBase<List<TravelTraveller>> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<TravelTraveller>>>(Constants.ZENVIVAN_URL + $"Travel/Travellers/ListTravellers?IdFamille={Settings.FamNId }&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                response = null;
                throw;

            }
            return response;
        }

        /// <summary>
        /// The query is split between a plain string and an interpolated one; joined, they read
        /// "InfosTraveller?IdFamille=1234&amp;Base=..." for FamNId 1234. The reply is a single
        /// traveller, not a list.
        /// </summary>
        public async Task<ApiResponseBase<TravelTraveller>> InfoTraveller()
        {
            ApiResponseBase<TravelTraveller> response = null;

            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<TravelTraveller>>(Constants.ZENVIVAN_URL + $"Travel/Travellers/InfosTraveller?IdFamille=" + $"{Settings.FamNId}&Base={Settings.Base}");

            }
            catch (Exception ex)
            {
                response = null;
                throw;
            }
            return response;
        }



        /// <summary>
        /// Posts a whole list in one request, so one call can carry several travellers. Nothing
        /// here checks the list, so an empty list still produces a request.
        /// </summary>
        public async Task<ApiResponseBase<ApiResponseBaseResult<object>>> AddTraveller(List<TravelTraveller> travelTraveller)
        {
            ApiResponseBase<ApiResponseBaseResult<object>> response;

            try
            {
                response = await _requestProvider.PostAsync<List<TravelTraveller>, ApiResponseBase<ApiResponseBaseResult<object>>>(Constants.ZENVIVAN_URL + $"Travel/Travellers/AddTraveller", travelTraveller);
            }
            catch (Exception ex)
            {
                response = null;
                throw;
            }
            return response;
        }

        /// <summary>
        /// Posts a single TravelTraveller even though the endpoint name is plural. The reply is the
        /// generic result wrapper.
        /// </summary>
        public async Task<ApiResponseBase<ApiResponseBaseResult<object>>> UpdateTravellers(TravelTraveller travelTraveller)
        {
            ApiResponseBase<ApiResponseBaseResult<object>> response;

            try
            {
                response = await _requestProvider.PostAsync<TravelTraveller, ApiResponseBase<ApiResponseBaseResult<object>>>(Constants.ZENVIVAN_URL + $"Travel/Travellers/UpdateTravellers", travelTraveller);
            }
            catch (Exception ex)
            {
                response = null;
                throw;
            }
            return response;
        }

        /// <summary>
        /// Posts a Travel to UpdateTravel; the reply has no typed payload, only the generic result
        /// wrapper.
        /// </summary>
        public async Task<ApiResponseBase<ApiResponseBaseResult<object>>> UpdateTravel(Travel travel)
        {
            ApiResponseBase<ApiResponseBaseResult<object>> response;

            try
            {
                response = await _requestProvider.PostAsync<Travel, ApiResponseBase<ApiResponseBaseResult<object>>>(Constants.ZENVIVAN_URL + $"Travel/Travellers/UpdateTravel", travel);
            }
            catch (Exception ex)
            {
                response = null;
                throw;
            }
            return response;
        }

        /// <summary>
        /// Calls API to Update Bank *EXPENSE BANK METHODS*.
        /// </summary>
        /// <param name="expenseBank"></param>
        /// <returns></returns>
        public async Task<ApiResponseBase<ExpenseBank>> UpdateBank(ExpenseBank expenseBank)
        {
            // The reply is read as an ExpenseBank inside ApiResponseBase, rather than the generic
            // result the traveller updates use.
            ApiResponseBase<ExpenseBank> response = null;
            try
            {
                response = await _requestProvider.PostAsync<ExpenseBank, ApiResponseBase<ExpenseBank>>(Constants.ZENVIVAN_URL + $"Expense/Bank/UpdateBank", expenseBank);
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Calls API to Get List of Banks for an Expense.  *EXPENSE BANK METHODS*.
        /// </summary>
        /// <returns></returns>
        public async Task<ApiResponseBase<List<ExpenseBank>>> GetListBanks()
        {
            // Keyed by family, not file: IdFamily comes from FamNId, so 1234 gives
            // "ListBanks?IdFamily=1234&Base=...". The key here is IdFamily, whereas the travel
            // calls send IdFamille, so each endpoint's spelling has to be kept as it is.
            ApiResponseBase<List<ExpenseBank>> response = null;
            try

            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<ExpenseBank>>>(Constants.ZENVIVAN_URL + $"Expense/Bank/ListBanks?IdFamily=" + Settings.FamNId.ToString() + "&Base=" + Settings.Base);
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }


        /// <summary>
        /// Calls API to Get List of Expense Claims for an Expense.  *EXPENSE CLAIM METHODS*.
        /// </summary>
        /// <returns></returns>
        public async Task<ApiResponseBase<List<ExpenseClaimLight>>> GetListClaims()
        {
            // Keyed by file (FamsNId) with language and Base, and returns ExpenseClaimLight items.
            // The full ExpenseClaim model comes from InfoClaim, which takes one claim id.
            ApiResponseBase<List<ExpenseClaimLight>> response = null;
            try

            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<ExpenseClaimLight>>>(Constants.ZENVIVAN_URL + $"Expense/Claim/ListClaims?IdFile=" + Settings.FamsNId.ToString() + "&lang=" + Settings.Language + "&Base=" + Settings.Base);
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }


        // Expense Claim
        public async Task<ApiResponseBase<ExpenseClaim>> UpdateClaim(ExpenseClaim expenseClaim)
        {
            // Posts an ExpenseClaim and reads the reply as an ExpenseClaim in ApiResponseBase.
            ApiResponseBase<ExpenseClaim> response;

            try
            {
                response = await _requestProvider.PostAsync<ExpenseClaim, ApiResponseBase<ExpenseClaim>>(Constants.ZENVIVAN_URL + $"Expense/Claim/UpdateClaim", expenseClaim);
            }
            catch (Exception ex)
            {
                response = null;
                throw;
            }
            return response;
        }

        /// <summary>
        /// Call API to delete an Expense Claim.
        /// </summary>
        /// <param name="expenseClaim"></param>
        /// <returns></returns>
        public async Task<ApiResponseBase<ApiResponseBaseResult<object>>> DeleteClaim(ExpenseClaim expenseClaim)
        {
            // Deletion is a POST carrying the whole claim object rather than just its id. The
            // reply has no typed payload.
            ApiResponseBase<ApiResponseBaseResult<object>> response = null;
            try

            {
                response = await _requestProvider.PostAsync<ExpenseClaim, ApiResponseBase<ApiResponseBaseResult<object>>>(Constants.ZENVIVAN_URL + $"Expense/Claim/DeleteClaim", expenseClaim);
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Call API to Get an Expense Claim details.
        /// </summary>
        /// <param name="Idexr"></param>
        /// <returns></returns>
        public async Task<ApiResponseBase<ExpenseClaim>> InfoClaim(long Idexr)
        {
            // The claim id is the only value the caller supplies; lang and Base come from
            // Settings. Idexr 77 gives "InfoClaim?Idexr=77&lang=fr-FR&Base=...".
            ApiResponseBase<ExpenseClaim> response = null;

            try

            {
                response = await _requestProvider.GetAsync<ApiResponseBase<ExpenseClaim>>(Constants.ZENVIVAN_URL + $"Expense/Claim/InfoClaim?Idexr=" + Idexr.ToString() + "&lang=" + Settings.Language + "&Base=" + Settings.Base);

            }
            catch (Exception ex)
            {
                response = null;
                throw;
            }
            return response;
        }



        // Dashboard
        public async Task<ApiResponseBase<List<Models.Zenvivan.Dashboard.File>>> GetListFiles()
        {
            // Lists the family's files. This call sends the key as lower-case "base", while most
            // other calls spell it "Base".
            ApiResponseBase<List<Models.Zenvivan.Dashboard.File>> result = null;
            try
            {
                result = await _requestProvider.GetAsync<ApiResponseBase<List<Models.Zenvivan.Dashboard.File>>>(Constants.ZENVIVAN_URL + $"Login/Dashboard/ListFiles" + $"?IdFamille={Settings.FamNId}&base={Settings.Base}");

            }
            catch (Exception ex)
            {
                throw;
            }
            return result;
        }


        /// <summary>
        /// Calls API to Get list of services for a File.
        /// </summary>
        /// <returns></returns>
        public async Task<ApiResponseBase<List<Service>>> GetListServices()
        {
            // Lists the services of the current file (FamsNId) in the current language.
            ApiResponseBase<List<Service>> result = null;
            try

            {
                result = await _requestProvider.GetAsync<ApiResponseBase<List<Service>>>(Constants.ZENVIVAN_URL + $"Login/Dashboard/ListServices" + $"?IdFile={Settings.FamsNId}&Lang={Settings.Language}&Base={Settings.Base}");
            }

            catch (Exception ex)
            {
                throw;
            }
            return result;
        }



        /// <summary>
        /// The caller's selectedDprNId is sent as IdService alongside the file id from Settings.
        /// The request is delegated to the list helper, so failure handling is up to that helper.
        /// </summary>
        public async Task<ApiResponseBase<List<Accommodation>>> GetListAccommodationPreselected(long selectedDprNId)
        {
            return await PostAndGetApiRequestUtils.GetApiDataListApiResponseBase<Accommodation>(_requestProvider, Constants.ZENVIVAN_URL + $"Accommodation/Properties/ListAccommodationPreselected" + $"?IdService={selectedDprNId}&IdFile={Settings.FamsNId}&lang={Settings.Language}&Base={Settings.Base}");
        }

        public async Task<ApiResponseBase<List<Accommodation>>> GetListProperties(long selectedDprNId)
        {
            // Uses the same IdService and IdFile pair as the preselected list, but awaits GetAsync
            // directly, so exceptions pass through the rethrowing catch. The language key is
            // "Lang" here and "lang" in the preselected call.
            ApiResponseBase<List<Accommodation>> response = null;
            try

            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<Accommodation>>>(Constants.ZENVIVAN_URL + $"Accommodation/Properties/ListProperties" + $"?IdService={selectedDprNId}&IdFile={Settings.FamsNId}&Lang={Settings.Language}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// The body is an untyped object, so its shape is set entirely by the caller.
        /// </summary>
        public async Task<ApiResponseBase<ApiResponseBaseResult<object>>> UpdateAccommodation(object accommodation)
        {
            ApiResponseBase<ApiResponseBaseResult<object>> response = null;
            try
            {
                response = await _requestProvider.PostAsync<object, ApiResponseBase<ApiResponseBaseResult<object>>>(Constants.ZENVIVAN_URL + $"Accommodation/Properties/UpdateAccommodation", accommodation);
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Photos for one IdCi, sent with Base only; no file or language value is included.
        /// </summary>
        public async Task<ApiResponseBase<List<PhotoCI>>> GetListPhotoCI(long selectedIdCi)
        {
            ApiResponseBase<List<PhotoCI>> response = null;

            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<PhotoCI>>>(Constants.ZENVIVAN_URL + $"Common/POI/ListPhotoCI?IdCi={selectedIdCi}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Posts the caller's object to Login/Login/RefreshToken through the helper and reads the
        /// reply as a string result. This class stores nothing from the reply.
        /// </summary>
        public async Task<ApiResponseBase<ApiResponseBaseResult<string>>> RefreshToken(object data)
        {
            return await PostAndGetApiRequestUtils.PostApiDataApiResponseBase<ApiResponseBaseResult<string>>(_requestProvider, Constants.ZENVIVAN_URL + $"Login/Login/RefreshToken", data);
        }


        /// <summary>
        /// Expense categories for the family in the current language, read from
        /// Expense/Claim/ListCategory.
        /// </summary>
        public async Task<ApiResponseBase<List<CategoryExpense>>> GetCategoryExpense()
        {
            ApiResponseBase<List<CategoryExpense>> response;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<CategoryExpense>>>(Constants.ZENVIVAN_URL + $"Expense/Claim/ListCategory?IdFamille=" + $"{Settings.FamNId}&lang={Settings.Language}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                response = null;
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<ExpenseClaim>> UpdateExpense(Expense expenseData)
        {
            // Posts a single Expense and reads the reply as an ExpenseClaim, the claim type,
            // rather than an Expense.
            ApiResponseBase<ExpenseClaim> response;

            try
            {
                var body = JsonConvert.SerializeObject(expenseData);
                response = await _requestProvider.PostAsync<Expense, ApiResponseBase<ExpenseClaim>>(Constants.ZENVIVAN_URL + $"Expense/Claim/UpdateExpense", expenseData);
            }
            catch (Exception ex)
            {
                response = null;
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<object>> DeleteExpense(Expense expense)
        {
            // Deletion is a POST of the whole Expense. The reply is a bare
            // ApiResponseBase<object>, not the result wrapper DeleteClaim uses.
            ApiResponseBase<object> response = null;
            try
            {
                response = await _requestProvider.PostAsync<Expense, ApiResponseBase<object>>(Constants.ZENVIVAN_URL + $"Expense/Claim/DeleteExpense", expense);
            }
            catch (Exception ex)
            {
                response = null;
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<Document>> AddDocument(Document doc)
        {
            // Posts a Document to the checklist endpoint and reads the reply back as a Document.
            ApiResponseBase<Document> response;
            try
            {
                response = await _requestProvider.PostAsync<Document, ApiResponseBase<Document>>(Constants.ZENVIVAN_URL + $"Common/Checklist/AddDocument", doc);
            }
            catch (Exception ex)
            {
                response = null;
                throw;
            }
            return response;
        }


        /// <summary>
        /// A list of the Questionnaire available for a File (which are the CD)
        /// </summary>
        /// <returns></returns>
        public async Task<ApiResponseBase<List<NafCDC>>> GetListNafCDC()
        {
            // Needs both FamsNId and PabNId from Settings. The idcdc argument taken by
            // GetListNafBloc and GenerateURLQuestionNAF selects one questionnaire from this kind
            // of list.
            ApiResponseBase<List<NafCDC>> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<NafCDC>>>(Constants.ZENVIVAN_URL + $"Common/NAF/ListNafCDC" + $"?IdFile={Settings.FamsNId}&PabNId={Settings.PabNId}&Base={Settings.Base}");

            }
            catch (Exception ex)
            {
                throw;

            }
            return response;
        }

        /// <summary>
        ///  to Get Nafs Blocs available for a specific Questionnaire (CD)
        /// </summary>
        /// <param name="idcdc"></param>
        /// <returns></returns>
        public async Task<ApiResponseBase<List<NafBloc>>> GetListNafBloc(long idcdc)
        {
            // With idcdc 5, FamsNId 42 and PabNId 9, the query is
            // "?IdFile=42&PabNId=9&Idcdc=5&Lang=fr-FR&Base=...".
            ApiResponseBase<List<NafBloc>> response = null;

            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<NafBloc>>>(Constants.ZENVIVAN_URL + $"Common/NAF/ListBlocs" + $"?IdFile={Settings.FamsNId}&PabNId={Settings.PabNId}&Idcdc={idcdc}&Lang={Settings.Language}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Sends exactly the same query as ListBlocs to a different endpoint, and reads a single
        /// URLNAF object through GetApiDataObjApiResponseBase.
        /// </summary>
        public async Task<ApiResponseBase<URLNAF>> GenerateURLQuestionNAF(long idcdc)
        {
            return await PostAndGetApiRequestUtils.GetApiDataObjApiResponseBase<URLNAF>(_requestProvider, Constants.ZENVIVAN_URL + $"Common/NAF/GenerateURLQuestionNAF" + $"?IdFile={Settings.FamsNId}&PabNId={Settings.PabNId}&Idcdc={idcdc}&Lang={Settings.Language}&Base={Settings.Base}");
        }

        public async Task<ApiResponseBase<ApiResponseBaseResult<object>>> UpdateNaf(NafResponse nafResponse)
        {
            // Posts the NafResponse to UpdateNaf and reads the generic result wrapper.
            ApiResponseBase<ApiResponseBaseResult<object>> response;

            try
            {
                var nafBody = JsonConvert.SerializeObject(nafResponse);
                response = await _requestProvider.PostAsync<NafResponse, ApiResponseBase<ApiResponseBaseResult<object>>>(Constants.ZENVIVAN_URL + $"Common/NAF/UpdateNaf", nafResponse);
            }
            catch (Exception)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// get the ckechlist services
        /// </summary>
        /// <returns></returns>
        public async Task<ApiResponseBase<List<Service>>> GetChecklistServices(long PAB_N_ID)
        {
            // PAB_N_ID comes from the caller here, while GetListNafCDC and GetListSteps read
            // Settings.PabNId, so the two values can differ.
            ApiResponseBase<List<Service>> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<SollaRia.Models.Zenvivan.Dashboard.Service>>>(Constants.ZENVIVAN_URL + $"Common/Services/ServicesChecklist" + $"?PAB_N_ID={PAB_N_ID}&IdFile={Settings.FamsNId}&Lang={Settings.Language}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Get services steps
        /// </summary>
        /// <returns></returns>
        public async Task<ApiResponseBase<List<Service>>> GetServicesStep(long PAB_N_ID)
        {
            // Same parameters as the checklist services call; only the endpoint, ServicesStep, is
            // different.
            ApiResponseBase<List<Service>> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<SollaRia.Models.Zenvivan.Dashboard.Service>>>(Constants.ZENVIVAN_URL + $"Common/Services/ServicesStep" + $"?PAB_N_ID={PAB_N_ID}&IdFile={Settings.FamsNId}&Lang={Settings.Language}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<List<Service>>> GetServicesCommunication(long PAB_N_ID)
        {
            // Differs from GetChecklistServices and GetServicesStep only in the endpoint name,
            // ServicesCommunication.
            ApiResponseBase<List<Service>> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<SollaRia.Models.Zenvivan.Dashboard.Service>>>(Constants.ZENVIVAN_URL + $"Common/Services/ServicesCommunication" + $"?PAB_N_ID={PAB_N_ID}&IdFile={Settings.FamsNId}&Lang={Settings.Language}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Steps
        /// </summary>
        /// <param name="selectedDprNId"></param>
        /// <returns></returns>
        public async Task<ApiResponseBase<List<Step>>> GetListSteps(long selectedDprNId)
        {
            // selectedDprNId is sent as DPR_N_ID, and PAB_N_ID is taken from Settings.PabNId
            // rather than a parameter.
            ApiResponseBase<List<Step>> response = null;

            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<Step>>>(Constants.ZENVIVAN_URL + $"Common/Services/ListSteps" + $"?IdFile={Settings.FamsNId}&PAB_N_ID={Settings.PabNId}&DPR_N_ID={selectedDprNId}&Lang={Settings.Language}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Calls API to Get list of Accommodation Agreements.
        /// </summary>
        /// <returns></returns>
        public async Task<ApiResponseBase<List<Agreement>>> GetListAgreements()
        {
            // Agreements for the current file, built by concatenation; FamsNId 42 gives
            // "ListAgreements?IdFile=42&lang=fr-FR&Base=...".
            ApiResponseBase<List<Agreement>> response = null;
            try

            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<Agreement>>>(Constants.ZENVIVAN_URL + $"Accommodation/Properties/ListAgreements?IdFile=" + Settings.FamsNId.ToString() + "&lang=" + Settings.Language + "&Base=" + Settings.Base);
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<List<Media>>> GetCommonListMediaByIdFile()
        {
            // Calls ListPhotoCIByIdFile but reads Media items rather than PhotoCI, scoped to the
            // whole file instead of one IdCi.
            ApiResponseBase<List<Media>> response = null;

            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<Media>>>(Constants.ZENVIVAN_URL + $"Common/POI/ListPhotoCIByIdFile" + $"?IdFile={Settings.FamsNId}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<ListQualityBlocsAndStatus>> GetListQualityBlocsAndStatus(long idcdc)
        {
            // Returns one object combining blocs and status for a single questionnaire id, sent as
            // IdCdc together with the file, language and Base.
            ApiResponseBase<ListQualityBlocsAndStatus> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<ListQualityBlocsAndStatus>>(Constants.ZENVIVAN_URL + $"Common/QQ/ListQualityBlocsAndStatus" + $"?IdFile={Settings.FamsNId}&IdCdc={idcdc}&Lang={Settings.Language}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<ApiResponseBaseResult<object>>> UpdateQQ(QualityResponse QQResponse)
        {
            // Posts the QualityResponse to UpdateQQ and reads the generic result wrapper.
            ApiResponseBase<ApiResponseBaseResult<object>> response;
            try
            {
                response = await _requestProvider.PostAsync<QualityResponse, ApiResponseBase<ApiResponseBaseResult<object>>>(Constants.ZENVIVAN_URL + $"Common/QQ/UpdateQQ", QQResponse);
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Reads Visit items from Accommodation/Schedule/GetSchedules. FamsNId 42 and
        /// selectedDprNId 7 give
        /// "GetSchedules?IdFile=42&amp;IdService=7&amp;lang=fr-FR&amp;Base=...".
        /// </summary>
        public async Task<ApiResponseBase<List<Visit>>> GetListSchedule(long selectedDprNId)
        {
            /*
             IdFile, 
             IdService (which is DPR_N_ID) and the “_lang” key word i.e. &lang (which is the actual lang in this case “fr-FR”) and Base. 
             */
            ApiResponseBase<List<Visit>> response = null;

            try

            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<Visit>>>(Constants.ZENVIVAN_URL + $"Accommodation/Schedule/GetSchedules?IdFile=" + Settings.FamsNId.ToString() + "&IdService=" + selectedDprNId.ToString() + "&lang=" + Settings.Language + "&Base=" + Settings.Base);

            }
            catch (Exception ex)
            {

                throw;
            }
            return response;
        }




        /// <summary>
        /// The file key is sent as "Idfile" with a lower-case f, and selectedDprNId is sent as
        /// IdService.
        /// </summary>
        public async Task<ApiResponseBase<List<Models.Zenvivan.Communication.Communication>>> GetListCommunications(long selectedDprNId)
        {
            ApiResponseBase<List<Models.Zenvivan.Communication.Communication>> response = null;

            try

            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<SollaRia.Models.Zenvivan.Communication.Communication>>>(Constants.ZENVIVAN_URL + $"Communication/Communication/ListCommunications?Idfile=" + Settings.FamsNId.ToString() + "&IdService=" + selectedDprNId.ToString() + "&lang=" + Settings.Language + "&Base=" + Settings.Base);

            }
            catch (Exception ex)
            {

                throw;
            }
            return response;
        }


        /// <summary>
        /// Posts one Communication to AddCommunication and reads the generic result wrapper.
        /// </summary>
        public async Task<ApiResponseBase<ApiResponseBaseResult<object>>> AddCommunication(Models.Zenvivan.Communication.Communication communication)
        {
            ApiResponseBase<ApiResponseBaseResult<object>> response;
            try
            {
                response = await _requestProvider.PostAsync<Models.Zenvivan.Communication.Communication, ApiResponseBase<ApiResponseBaseResult<object>>>(Constants.ZENVIVAN_URL + $"Communication/Communication/AddCommunication", communication);
            }
            catch (Exception ex)
            {
                response = null;
                throw;
            }
            return response;
        }



        /// <summary>
        /// Move operations for the current file. The operationId taken by the two methods below is
        /// sent as IdOperation.
        /// </summary>
        public async Task<ApiResponseBase<List<Operation>>> GetCommonListOperations()
        {
            ApiResponseBase<List<Operation>> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<SollaRia.Models.Zenvivan.Dashboard.Operation>>>(Constants.ZENVIVAN_URL + $"Services/Move/ListOperations" + $"?IdFile={Settings.FamsNId}&Lang={Settings.Language}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<ValorizedInventory>> GetGetVIByOPeration(long operationId)
        {
            // One ValorizedInventory per operation id, requested with only IdOperation and Base;
            // no file or language value is sent.
            ApiResponseBase<ValorizedInventory> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<ValorizedInventory>>(Constants.ZENVIVAN_URL + $"Services/Move/GetVIByOPeration" + $"?IdOperation={operationId}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<List<OperationStep>>> GetListOperationSteps(long operationId)
        {
            // Steps of one operation, using the same IdOperation and Base pair as the inventory
            // call.
            ApiResponseBase<List<OperationStep>> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<SollaRia.Models.Zenvivan.ServiceMove.OperationStep>>>(Constants.ZENVIVAN_URL + $"Services/Move/ListOperationSteps" + $"?IdOperation={operationId}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Keyed by Settings.VinNid, sent as IdVI; VinNid 300 gives
        /// "ListRooms?lang=fr-FR&amp;IdVI=300&amp;Base=...". Several inventory calls below also
        /// read VinNid, so it must be set before any of them run.
        /// </summary>
        public async Task<ApiResponseBase<List<Room>>> GetListRooms()
        {
            ApiResponseBase<List<Room>> response = null;

            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<Room>>>(Constants.ZENVIVAN_URL + $"Services/Move/ListRooms" + $"?lang={Settings.Language}&IdVI={Settings.VinNid}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Only a language value is sent; no file, inventory or Base value is included.
        /// </summary>
        public async Task<ApiResponseBase<List<ItemCategory>>> GetListItemCategory()
        {
            ApiResponseBase<List<ItemCategory>> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<SollaRia.Models.Zenvivan.ServiceMove.ItemCategory>>>(Constants.ZENVIVAN_URL + $"Services/Move/ListItemCategory" + $"?&Lang={Settings.Language}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// The room id goes in as IdVIRoom and the inventory as "idVI" with a lower-case i.
        /// </summary>
        public async Task<ApiResponseBase<List<ItemFile>>> GetListItemFile(long idroom)
        {
            ApiResponseBase<List<ItemFile>> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<ItemFile>>>(Constants.ZENVIVAN_URL + $"Services/Move/ListItemFile" + $"?IdVIRoom={idroom}&idVI={Settings.VinNid}&Lang={Settings.Language}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Catalog items of one category, sent with the category id and language only.
        /// </summary>
        public async Task<ApiResponseBase<List<Item>>> GetListItem(long idCategory)
        {
            ApiResponseBase<List<Item>> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<SollaRia.Models.Zenvivan.ServiceMove.Item>>>(Constants.ZENVIVAN_URL + $"Services/Move/ListItem" + $"?IdCategory={idCategory}&Lang={Settings.Language}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<List<ItemFile>>> AddOrUpdateItemFile(ItemFile itemFile)
        {
            // Posts one ItemFile and reads back a list of ItemFile. AddOrUpdateItemFileR posts to
            // the same endpoint with an untyped body through the helper.
            ApiResponseBase<List<ItemFile>> response = null;
            try
            {
                response = await _requestProvider.PostAsync<ItemFile, ApiResponseBase<List<SollaRia.Models.Zenvivan.ServiceMove.ItemFile>>>(Constants.ZENVIVAN_URL + $"Services/Move/AddOrUpdateItemFile", itemFile);
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<List<ItemFile>>> DeleteItemFile(long idItem)
        {
            // Removal is requested with a GET carrying IdItem, and the reply is read as a list of
            // ItemFile.
            ApiResponseBase<List<ItemFile>> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<ItemFile>>>(Constants.ZENVIVAN_URL + $"Services/Move/DeleteItemFile" + $"?IdItem={idItem}&Lang={Settings.Language}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<List<RoomFile>>> GetListRoomFile(long idRoom)
        {
            // The caller's idRoom is sent under the key IdTpi, together with the inventory id from
            // VinNid.
            ApiResponseBase<List<RoomFile>> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<RoomFile>>>(Constants.ZENVIVAN_URL + $"Services/Move/ListRoomFile" + $"?IdTpi={idRoom}&IdVI={Settings.VinNid}&Lang={Settings.Language}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<ItemFile>> GetItemFileDetails(long idViItem)
        {
            // idViItem is sent as IdVIItem with the language, and the reply is a single ItemFile.
            ApiResponseBase<ItemFile> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<ItemFile>>(Constants.ZENVIVAN_URL + $"Services/Move/ItemFileDetails" + $"?IdVIItem={idViItem}&Lang={Settings.Language}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<List<RoomFile>>> AddOrUpdateRoomFile(RoomFile roomFile)
        {
            // Posts one RoomFile and reads back a list of RoomFile, in the same shape as the
            // item-file update.
            ApiResponseBase<List<RoomFile>> response = null;
            try
            {
                response = await _requestProvider.PostAsync<RoomFile, ApiResponseBase<List<SollaRia.Models.Zenvivan.ServiceMove.RoomFile>>>(Constants.ZENVIVAN_URL + $"Services/Move/AddOrUpdateRoomFile", roomFile);
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<object>> DeleteRoomFile(RoomFile roomFile)
        {
            // Deletion is a POST of the whole RoomFile, whereas DeleteItemFile uses a GET with an
            // id.
            ApiResponseBase<object> response = null;
            try
            {
                response = await _requestProvider.PostAsync<RoomFile, ApiResponseBase<object>>(Constants.ZENVIVAN_URL + $"Services/Move/DeleteRoomFile", roomFile);
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        public async Task<ApiResponseBase<List<ItemFile>>> GetListItemFileVehicules()
        {
            // Item files for inventory VinNid from the vehicles endpoint; no room id is sent.
            ApiResponseBase<List<ItemFile>> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<ItemFile>>>(Constants.ZENVIVAN_URL + $"Services/Move/ListItemFileVehicules" + $"?IdVI={Settings.VinNid}&Lang={Settings.Language}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }


        public async Task<ApiResponseBase<List<QQCDC>>> GetListQQ()
        {
            // Scoped like GetListNafCDC by IdFile and Base, but without PabNId.
            ApiResponseBase<List<QQCDC>> response = null;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<List<QQCDC>>>(Constants.ZENVIVAN_URL + $"Common/QQ/ListQQ" + $"?IdFile={Settings.FamsNId}&Base={Settings.Base}");
            }
            catch (Exception ex)
            {
                throw;
            }
            return response;
        }

        // MOVE
        public async Task<ApiResponseBase<List<ValorisationMethod>>> GetListValorisationMethods()
        {
            // Delegates the GET to the list helper; file, language and Base come from Settings.
            return await PostAndGetApiRequestUtils.GetApiDataListApiResponseBase<ValorisationMethod>(_requestProvider, Constants.ZENVIVAN_URL + $"Services/Move/ListValorisationMethods" + $"?IdFile={Settings.FamsNId}&Lang={Settings.Language}&Base={Settings.Base}");
        }

        /// <summary>
        /// Reads a bool result for the family through GetApiDataObjApiResponseBase, using the same
        /// IdFamily key as GetListBanks.
        /// </summary>
        public async Task<ApiResponseBase<ApiResponseBaseResult<bool>>> GetTestBank()
        {
            return await PostAndGetApiRequestUtils.GetApiDataObjApiResponseBase<ApiResponseBaseResult<bool>>(_requestProvider, Constants.ZENVIVAN_URL + $"Expense/Bank/TestBank?IdFamily=" + Settings.FamNId.ToString() + "&Base=" + Settings.Base);
        }

        /// <summary>
        /// Posts an untyped body through the helper and reads a string result. The route segment is
        /// sent exactly as written in the string.
        /// </summary>
        public async Task<ApiResponseBase<ApiResponseBaseResult<string>>> UpdateValorisedInventory(object data)
        {
            return await PostAndGetApiRequestUtils.PostApiDataApiResponseBase<ApiResponseBaseResult<string>>(_requestProvider, Constants.ZENVIVAN_URL + $"Services/Move/UpdateValorisedInvetory", data);
        }

        /// <summary>
        /// Targets the same AddOrUpdateItemFile route as the typed AddOrUpdateItemFile, but takes
        /// any object and goes through the helper.
        /// </summary>
        public async Task<ApiResponseBase<List<ItemFile>>> AddOrUpdateItemFileR(object data)
        {
            return await PostAndGetApiRequestUtils.PostApiDataApiResponseBase<List<ItemFile>>(_requestProvider, Constants.ZENVIVAN_URL + $"Services/Move/AddOrUpdateItemFile", data);
        }

        /// <summary>
        /// Same request shape as UpdateValorisedInventory, sent to the SubmitValorisedInventory
        /// route instead.
        /// </summary>
        public async Task<ApiResponseBase<ApiResponseBaseResult<string>>> SubmitValorisedInventory(object data)
        {
            return await PostAndGetApiRequestUtils.PostApiDataApiResponseBase<ApiResponseBaseResult<string>>(_requestProvider, Constants.ZENVIVAN_URL + $"Services/Move/SubmitValorisedInventory", data);
        }

        /// <summary>
        /// Summary of rooms and items for inventory VinNid in the current language.
        /// </summary>
        public async Task<ApiResponseBase<List<FileRoomItems>>> GetListSummary()
        {
            return await PostAndGetApiRequestUtils.GetApiDataListApiResponseBase<FileRoomItems>(_requestProvider, Constants.ZENVIVAN_URL + $"Services/Move/ListSummary" + $"?IdVI={Settings.VinNid}&Lang={Settings.Language}&Base={Settings.Base}");
        }

        /// <summary>
        /// IdVIRoom is always sent as the literal 0, while GetListItemFile sends a caller-chosen
        /// room id under the same key.
        /// </summary>
        public async Task<ApiResponseBase<List<ItemFile>>> GetListVIPreciousItems()
        {
            return await PostAndGetApiRequestUtils.GetApiDataListApiResponseBase<ItemFile>(_requestProvider, Constants.ZENVIVAN_URL + $"Services/Move/ListVIPreciousItems" + $"?IdVIRoom=0&idVI={Settings.VinNid}&Lang={Settings.Language}&Base={Settings.Base}");
        }

        /// <summary>
        /// Gets the list of schools for a service of the current file.
        /// </summary>
        /// <param name="SelectedDprNId"></param>
        /// <returns></returns>
        public async Task<ApiResponseBase<List<School>>> GetListSchools(long SelectedDprNId)
        {
            // SelectedDprNId is sent as IdService together with the file, language and Base from
            // Settings.
            return await PostAndGetApiRequestUtils.GetApiDataListApiResponseBase<School>(_requestProvider, Constants.ZENVIVAN_URL + $"School/Visits/ListSchool" + $"?IdFile={Settings.FamsNId}&IdService={SelectedDprNId}&Lang={Settings.Language}&Base={Settings.Base}");
        }

        /// <summary>
        /// Passes Settings.LoginEmail as the fileId value, and uses
        /// GetApiDataListApiResponseBaseResponse, a different helper from the other list calls.
        /// </summary>
        public async Task<ApiResponseBase<List<TrackingGetFilesPerClientItem>>> FenbeLixGetFilesPerClient()
        {
            return await PostAndGetApiRequestUtils.GetApiDataListApiResponseBaseResponse<TrackingGetFilesPerClientItem>(_requestProvider, Constants.ZENVIVAN_URL + $"FenbeLix/TrackingNSI/GetFilesPerClient?fileId=" + Settings.LoginEmail);
        }

        /// <summary>
        /// The address is built only from Settings: fileId comes from SeletedFenbeLixSurveyNo, plus
        /// the language.
        /// </summary>
        public async Task<ApiResponseBase<TrackingGetFileDetails>> FenbeLixGetDetails(string surveyNo = null)
        {
            return await PostAndGetApiRequestUtils.GetApiDataObjApiResponseBase<TrackingGetFileDetails>(_requestProvider, Constants.ZENVIVAN_URL + $"FenbeLix/TrackingNSI/GetDetails?fileId=" + Settings.SeletedFenbeLixSurveyNo + "&lang=" + Settings.Language);
        }

        /// <summary>
        /// Goes to ARCANIA_TEST_URL and returns a plain List&lt;QQModel&gt; with no ApiResponseBase
        /// wrapper; file_number comes from Settings.SeletedFenbeLixSurveyNo.
        /// </summary>
        public async Task<List<QQModel>> FenbeLixQQGetDetails(string surveyNo = null)
        {
            return await PostAndGetApiRequestUtils.GetApiDataList<QQModel>(_requestProvider, Constants.ARCANIA_TEST_URL + $"QQGetDetails?file_number=" + Settings.SeletedFenbeLixSurveyNo);
        }

        /// <summary>
        /// Posts to ARCANIA_TEST_URL and reads the reply as ApiResponseBaseArcania&lt;string&gt;, a
        /// different wrapper from the Zenvivan calls.
        /// </summary>
        public async Task<ApiResponseBaseArcania<string>> FenbeLixQQAdd(object data)
        {
            return await PostAndGetApiRequestUtils.PostApiDataApiResponseBaseArcania<string>(_requestProvider, Constants.ARCANIA_TEST_URL + $"QQAdd", data);
        }

        /// <summary>
        /// Uses POST with the expense id in the query and the caller's body as well. Id 55 gives
        /// "InfosExpense?Idexp=55&amp;Base=...".
        /// </summary>
        public async Task<ApiResponseBase<Expense>> InfoExpense(long expenseID, object data)
        {
            return await PostAndGetApiRequestUtils.PostApiDataApiResponseBase<Expense>(_requestProvider, Constants.ZENVIVAN_URL + $"Expense/Claim/InfosExpense?Idexp=" + expenseID.ToString() + "&Base=" + Settings.Base, data);
        }

        /// <summary>
        /// POST with IdProperty in the query plus a body, reading a list of Media through
        /// PostApiDataApiResponseBaseList.
        /// </summary>
        public async Task<ApiResponseBase<List<Media>>> GetListMedia(long idProperty, object data)
        {
            return await PostAndGetApiRequestUtils.PostApiDataApiResponseBaseList<Media>(_requestProvider, Constants.ZENVIVAN_URL + $"Accommodation/Properties/ListMedia?IdProperty=" + idProperty.ToString() + "&Base=" + Settings.Base, data);
        }

        /// <summary>
        /// Combines the caller's service id and PAB_N_ID with the file id from Settings. Values 7,
        /// 9 and FamsNId 42 give
        /// "ListChecklist?IdService=7&amp;IdFile=42&amp;PAB_N_ID=9&amp;lang=fr-FR&amp;Base=...".
        /// </summary>
        public async Task<ApiResponseBase<List<Document>>> GetListChecklist(long selectedDprNId, long PAB_N_ID, object data)
        {
            return await PostAndGetApiRequestUtils.PostApiDataApiResponseBaseList<Document>(_requestProvider, Constants.ZENVIVAN_URL + $"Common/Checklist/ListChecklist" + $"?IdService=" + selectedDprNId.ToString() + "&IdFile=" + Settings.FamsNId.ToString() + "&PAB_N_ID=" + PAB_N_ID.ToString() + "&lang=" + Settings.Language + "&Base=" + Settings.Base, data);
        }

        /// <summary>
        /// The os string is sent as deviceos. A null os concatenates as empty and leaves
        /// "deviceos=" with no value.
        /// </summary>
        public async Task<ApiResponseBase<CurrentVersion>> GetCurrentVersion(string os)
        {
            //Obtengo mi API el cual en su base tiene la última versión que salió a tienda pero no ha sido puesta en producción ó no ha sido actualizada por el cliente
            ApiResponseBase<CurrentVersion> response;
            try
            {
                response = await _requestProvider.GetAsync<ApiResponseBase<CurrentVersion>>(Constants.ZENVIVAN_URL + $"Login/Login/GetCurrentVersion" + $"?deviceos=" + os);

            }
            catch (Exception ex)
            {
                throw;

            }
            return response;
        }
    }
}
