/*
 * Describes one school with names, descriptions, site, address and coordinates, plus display
 * members excluded from JSON. FIT_DT_DEBUT arrives as text; FIT_DT_DEBUT_dtoffset parses it, and
 * TimeZone passes that offset to TextUtils.FormatTZ.
 */
using SollaRia.Utils;
using Newtonsoft.Json;
using System;

namespace SollaRia.Models.Zenvivan.ServiceSchool
{
    public class School
    {
        public string TCIN_CH_NOM { get; set; }
        public string TCIN_CH_DESCRIPTION { get; set; }
        public string TCIN_CH_DESCRIPTION_ACTIVITE { get; set; }
        public string CIN_CH_SITE { get; set; }
        public long CIN_N_ID { get; set; }
        public string FIT_DT_DEBUT { get; set; }
        public string CIN_CH_ADRESSE1 { get; set; }
        public string CIN_CH_ADRESSE2 { get; set; }
        public string CIN_CH_VILLE { get; set; }
        public string CIN_CH_CP { get; set; }
        public string TCOU_CH_NAME { get; set; }
        public double CIN_N_LATITUDE { get; set; }
        public double CIN_N_LONGITUDE { get; set; }

        [JsonIgnore]
        public DateTimeOffset? FIT_DT_DEBUT_dtoffset
        {
            get
            {
                // With TryParse, null, empty or unparseable text yields null instead of throwing;
                // the text is parsed again on every read.
                return DateTimeOffset.TryParse(FIT_DT_DEBUT, out var result) ? result : null;
            }
        }

        [JsonIgnore]
        public bool IsDateVisible { get; set; }

        /// <summary>
        /// Status and BorderColor return the same fixed strings for every school.
        /// </summary>
        [JsonIgnore]
        public string Status { get { return "Transparent"; } }

        [JsonIgnore]
        public string BorderColor { get { return "#5B5E62"; } }

        [JsonIgnore]
        public string FirstImage { get; set; }

        [JsonIgnore]
        public string TimeZone
        {
            get
            {
                return TextUtils.FormatTZ(FIT_DT_DEBUT_dtoffset?.Offset);
            }
        }

    }
}
