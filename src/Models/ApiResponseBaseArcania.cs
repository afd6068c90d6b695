/*
 * Reply envelope holding a status string and an error list that starts as an empty list.
 */
using System.Collections.Generic;

namespace SollaRia.Models
{
    public class ApiResponseBaseArcania<T>
    {
        public string Status { get; set; }
        public List<string> Errors { get; set; } = new List<string>();
    }
}
