/*
 * Wraps a single typed value in a property named res.
 */
namespace SollaRia.Models
{
    public class ApiResponseBaseResult<T>
    {
        public T res { get; set; }
    }
}
