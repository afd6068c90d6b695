/*
 * Describes one timeline step with a date, a completion flag and two titles; IconSource maps
 * IsCompleted to "completed" or "pending" and, like IsDateVisible, is left out of JSON.
 */
using Newtonsoft.Json;
using System;

namespace SollaRia.Models.Zenvivan.Common
{
    public class Step
    {
        public DateTime ladate { get; set; }
        public bool IsCompleted { get; set; }
        public string TCDPE_CH_TITRE { get; set; }
        public string TPRO_CH_LIBELLE { get; set; }

        [JsonIgnore]
        public string IconSource
        {
            get
            {
                if (IsCompleted)
                {
                    return "completed";
                }
                else
                {
                    return "pending";
                }
            }
        }

        [JsonIgnore]
        public bool IsDateVisible { get; set; }
    }
}
