/*
 * Pairs a step name with a date. IconSource reports "pending" while TheDate equals
 * Constants.DEFAULT_DATE_PICKER_DATE and "completed" for any other date, so that constant marks a
 * step without a real date.
 */
using Newtonsoft.Json;
using System;

namespace SollaRia.Models.Zenvivan.ServiceMove
{
    public class OperationStep
    {
        public string Name { get; set; }
        public DateTimeOffset TheDate { get; set; }

        [JsonIgnore]
        public string IconSource
        {
            get
            {
                if (TheDate.Equals(Constants.DEFAULT_DATE_PICKER_DATE))
                {
                    return "pending";
                }
                else
                {
                    return "completed";
                }
            }
        }

    }
}
