/*
 * Wraps a response dictionary that maps string keys to typed values.
 */
using System.Collections.Generic;

namespace SollaRia.Models
{
    public class ApiResponseBaseResultRespone<T>
    {
        public Dictionary<string, T> response { get; set; }
    }
}
