/*
 * Wraps a response list of typed items.
 */
using System.Collections.Generic;

namespace SollaRia.Models
{
    public class ApiResponseBaseResultResponeList<T>
    {
        public List<T> response { get; set; }
    }
}
