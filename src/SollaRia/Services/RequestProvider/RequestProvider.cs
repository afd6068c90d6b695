/*
 * Sends JSON over HTTP and turns the replies into typed results. GET and POST both take a client
 * for the uri from App.HttpClient and then share ReadResponse. ReadResponse reads the body as
 * text, throws ApiException on a non-success status, and otherwise deserializes with the shared
 * static settings that Init sets.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using SollaRia.Exceptions;
using Newtonsoft.Json;

namespace SollaRia.Services.RequestProvider
{
    public class RequestProvider : IRequestProvider
    {
        private static JsonSerializerSettings _serializerSettings;

        /// <summary>
        /// Keeps DateTime kinds as they round-trip and ignores JSON members that have no matching
        /// property. Calling Init again replaces the settings for every instance.
        /// </summary>
        public static void Init()
        {
            _serializerSettings = new JsonSerializerSettings
            {
                DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };
        }

        public async Task<TResult> GetAsync<TResult>(string uri)
        {
            HttpClient httpClient = App.HttpClient(uri);
            HttpResponseMessage response = await httpClient.GetAsync(uri);

            return await ReadResponse<TResult>(uri, response);
        }

        public Task<TResult> PostAsync<TResult>(string uri, TResult data)
        {
            return PostAsync<TResult, TResult>(uri, data);
        }

        public async Task<TResult> PostAsync<TRequest, TResult>(string uri, TRequest data)
        {
            HttpClient httpClient = App.HttpClient(uri);
            var content = new StringContent(JsonConvert.SerializeObject(data, _serializerSettings), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await httpClient.PostAsync(uri, content);

            return await ReadResponse<TResult>(uri, response);
        }

        private static async Task<TResult> ReadResponse<TResult>(string uri, HttpResponseMessage response)
        {
            string serialized = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                // The exception carries the status, the body (or the reason phrase when the body
                // is empty) and the uri; the body is read before this check so it is available
                // here.
                throw new ApiException(response.StatusCode, string.IsNullOrEmpty(serialized) ? response.ReasonPhrase : serialized, uri);
            }

            return JsonConvert.DeserializeObject<TResult>(serialized, _serializerSettings);
        }
    }
}
