/*
 * Holds a contract's title, reference, three dates, a phone field and FCO_CH_AUTRE1; each date
 * also has a JsonIgnore text form that Utils.Utils.DisplayBlankDate recomputes on every read.
 */
using System;
using SollaRia.Utils;
using SollaRia.i18n;
using Newtonsoft.Json;

namespace SollaRia.Models.Zenvivan.ServiceAccommodation.Properties
{
   public class Agreement
    {
        public string TTCO_CH_TITRE { get; set; }
        public string FCO_CH_REF_CONTRAT { get; set; }
        /// <summary>
        /// The three dates are non-nullable, so a missing value deserializes as DateTime.MinValue,
        /// and that is the value DisplayBlankDate receives.
        /// </summary>
        public DateTime FCO_DT_DATE_CONTRAT { get; set; }
        public DateTime FCO_DT_DEBUT { get; set; }
        public DateTime FCO_DT_FIN { get; set; }

        [JsonIgnore]
        public string FCO_DT_FINText
        {
            get
            {
                return Utils.Utils.DisplayBlankDate(FCO_DT_FIN);
            }
        }

        public string FCO_CH_TEL { get; set; }
        public string FCO_CH_AUTRE1 { get; set; }

        [JsonIgnore]
        public string fCO_DT_DATE_CONTRATText
        {
            get
            {
                return Utils.Utils.DisplayBlankDate(FCO_DT_DATE_CONTRAT);
            }

        }
        [JsonIgnore]
        public string fCO_DT_DEBUTText
        {
            get
            {
                return Utils.Utils.DisplayBlankDate(FCO_DT_DEBUT);
            }
        }
    }
}
