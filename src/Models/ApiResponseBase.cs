/*
 * Generic API reply envelope: status and reference error codes, a message, a version and a typed
 * Result payload.
 */
namespace SollaRia.Models
{
    public class ApiResponseBase<T>
    {
        public int StatusCode { get; set; }
        public int ReferenceErrorCode { get; set; }
        public string Message { get; set; }
        public string Version { get; set; }
        public T Result { get; set; }
    }
}
