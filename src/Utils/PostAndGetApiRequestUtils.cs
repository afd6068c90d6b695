/*
 * Provides typed GET and POST helpers over IRequestProvider that deserialize replies into the
 * ApiResponseBase or ApiResponseBaseArcania envelopes, or straight into plain types. Most helpers
 * forward to the provider and return its result, including null, and every exception propagates
 * unchanged to the caller. Two GET helpers unwrap a nested inner response into a flat
 * ApiResponseBase<List<T>> by copying the status code, reference error code, message and version
 * onto a new envelope. GetApiData with a list flag picks between two other helpers and returns
 * object, so its callers cast the result.
 */
using SollaRia.Models;
using SollaRia.Services.RequestProvider;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SollaRia.Utils
{
    public class PostAndGetApiRequestUtils
    {
        /// <summary>
        /// POSTs data and reads the reply as an ApiResponseBaseArcania&lt;T&gt; envelope.
        /// </summary>
        public static async Task<ApiResponseBaseArcania<T>> PostApiDataApiResponseBaseArcania<T>(IRequestProvider requestProvider, string url, object data)
        {
            ApiResponseBaseArcania<T> response = null;
            try
            {
                response = await requestProvider.PostAsync<object, ApiResponseBaseArcania<T>>(url, data);
            }
            catch
            {
                throw;
            }
            return response;
        }
        /// <summary>
        /// Same as the Arcania variant, but the reply envelope is ApiResponseBase&lt;T&gt;.
        /// </summary>
        public static async Task<ApiResponseBase<T>> PostApiDataApiResponseBase<T>(IRequestProvider requestProvider, string url, object data)
        {
            ApiResponseBase<T> response = null;
            try
            {
                response = await requestProvider.PostAsync<object, ApiResponseBase<T>>(url, data);
            }
            catch
            {
                throw;
            }
            return response;
        }
        /// <summary>
        /// The POST reply is expected to carry a list of T in its Result.
        /// </summary>
        public static async Task<ApiResponseBase<List<T>>> PostApiDataApiResponseBaseList<T>(IRequestProvider requestProvider, string url, object data)
        {
            ApiResponseBase<List<T>> response = null;
            try
            {
                response = await requestProvider.PostAsync<object, ApiResponseBase<List<T>>>(url, data);
            }
            catch
            {
                throw;
            }
            return response;
        }
        /// <summary>
        /// GET whose envelope Result is read directly as a List&lt;T&gt;; the whole envelope is
        /// returned.
        /// </summary>
        public static async Task<ApiResponseBase<List<T>>> GetApiDataListApiResponseBase<T>(IRequestProvider requestProvider, string url)
        {
            ApiResponseBase<List<T>> response = null;
            try
            {
                response = await requestProvider.GetAsync<ApiResponseBase<List<T>>>(url);
            }
            catch
            {
                throw;
            }
            return response;
        }
        /// <summary>
        /// The reply's Result holds an inner response whose entries each expose a Value. Only those
        /// values are kept, in enumeration order. A null reply returns null, and a null Result or
        /// inner response throws NullReferenceException from the Select.
        /// </summary>
        public static async Task<ApiResponseBase<List<T>>> GetApiDataDictionaryApiResponseBaseResponse<T>(IRequestProvider requestProvider, string url)
        {
            ApiResponseBase<List<T>> response = null;
            try
            {
                var responseObj = await requestProvider.GetAsync<ApiResponseBase<ApiResponseBaseResultRespone<T>>>(url);
                if (responseObj != null)
                {
                    // The fields are copied one by one because the result type changes from the
                    // wrapper to List<T>, so the received envelope cannot be returned as is.
                    response = new ApiResponseBase<List<T>>();
                    var list = responseObj.Result.response.Select(c => c.Value).ToList();
                    response.StatusCode = responseObj.StatusCode;
                    response.ReferenceErrorCode = responseObj.ReferenceErrorCode;
                    response.Message = responseObj.Message;
                    response.Version = responseObj.Version;
                    response.Result = list;
                }
            }
            catch
            {
                throw;
            }
            return response;
        }
        /// <summary>
        /// Like the previous helper, but the inner response is already a list and is reused as it
        /// is, not copied.
        /// </summary>
        public static async Task<ApiResponseBase<List<T>>> GetApiDataListApiResponseBaseResponse<T>(IRequestProvider requestProvider, string url)
        {
            ApiResponseBase<List<T>> response = null;
            try
            {
                var responseObj = await requestProvider.GetAsync<ApiResponseBase<ApiResponseBaseResultResponeList<T>>>(url);
                if (responseObj != null)
                {
                    response = new ApiResponseBase<List<T>>();
                    var list = responseObj.Result.response;
                    response.StatusCode = responseObj.StatusCode;
                    response.ReferenceErrorCode = responseObj.ReferenceErrorCode;
                    response.Message = responseObj.Message;
                    response.Version = responseObj.Version;
                    response.Result = list;
                }
            }
            catch
            {
                throw;
            }
            return response;
        }
        public static async Task<ApiResponseBase<T>> GetApiDataObjApiResponseBase<T>(IRequestProvider requestProvider, string url)
        {
            ApiResponseBase<T> response = null;
            try
            {
                response = await requestProvider.GetAsync<ApiResponseBase<T>>(url);
            }
            catch
            {
                throw;
            }
            return response;
        }
        /// <summary>
        /// Returns only the envelope's Result and drops the status code and message. A null reply
        /// throws NullReferenceException when Result is read.
        /// </summary>
        public static async Task<List<T>> GetApiDataApiResponseBaseList<T>(IRequestProvider requestProvider, string url)
        {
            List<T> response = null;
            try
            {
                response = (await requestProvider.GetAsync<ApiResponseBase<List<T>>>(url)).Result;
            }
            catch
            {
                throw;
            }
            return response;
        }
        /// <summary>
        /// With list set to true, this returns a bare List&lt;T&gt;; with false, it returns the
        /// full ApiResponseBase&lt;List&lt;T&gt;&gt; envelope. Callers must cast the object to
        /// match the flag.
        /// </summary>
        public static async Task<object> GetApiData<T>(IRequestProvider _requestProvider, string url, bool list)
        {
            object response = null;

            if (list)
            { response = await GetApiDataApiResponseBaseList<T>(_requestProvider, url); }
            else
            { response = await GetApiDataListApiResponseBase<T>(_requestProvider, url); }

            return response;
        }
        /// <summary>
        /// Deserializes the body straight into List&lt;T&gt;, with no envelope.
        /// </summary>
        public static async Task<List<T>> GetApiDataList<T>(IRequestProvider requestProvider, string url)
        {
            List<T> response;
            try
            {
                response = await requestProvider.GetAsync<List<T>>(url);
            }
            catch
            {
                response = null;
                throw;
            }
            return response;
        }

        /// <summary>
        /// Uses the single-type-argument PostAsync overload and hands back its result typed as
        /// object.
        /// </summary>
        public static async Task<object> PostApiData<T>(IRequestProvider requestProvider, string url, T data)
        {
            object response;
            try
            {
                response = await requestProvider.PostAsync<T>(url, data);
            }
            catch
            {
                response = null;
                throw;
            }
            return response;
        }
        /// <summary>
        /// GET deserializing straight into T. C# picks this overload or the three-parameter
        /// GetApiData&lt;T&gt; depending on whether a list flag is passed.
        /// </summary>
        public static async Task<T> GetApiData<T>(IRequestProvider requestProvider, string url)
        {
            T response;
            try
            {
                response = await requestProvider.GetAsync<T>(url);
            }
            catch
            {
                throw;
            }
            return response;
        }
    }
}
