/*
 * HTTP JSON contract: GET a typed result, or POST a body and read back a typed result of the same
 * or a different type.
 */
using System.Threading.Tasks;

namespace SollaRia.Services.RequestProvider
{
    public interface IRequestProvider
    {
        Task<TResult> GetAsync<TResult>(string uri);

        Task<TResult> PostAsync<TResult>(string uri, TResult data);

        Task<TResult> PostAsync<TRequest, TResult>(string uri, TRequest data);
    }
}
