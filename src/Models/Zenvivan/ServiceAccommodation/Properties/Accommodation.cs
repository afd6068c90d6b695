/*
 * Describes one proposed accommodation with address, size, price, coordinates, comments and
 * ranking, and derives display values from them. MVL_DT_DATE arrives as a string;
 * MVL_DT_DATE_dtoffset parses it, and TimeZone hands the offset of that parse to
 * TextUtils.FormatTZ. Status and BorderColor are fixed strings, and the media members keep their
 * defaults unless other code assigns them.
 */
using SollaRia.Utils;
using Newtonsoft.Json;
using System;

namespace SollaRia.Models.Zenvivan.ServiceAccommodation.Properties
{
    public class Accommodation
    {
        public DateTime Date { get; set; }
        public long MVL_N_ID { get; set; }
        public string MVL_CH_ADRESSE1 { get; set; }
        public long MVL_CH_CP { get; set; }
        public string MVL_CH_VILLE { get; set; }
        public string TCOU_CH_NAME { get; set; }
        public long MVL_CH_NBCHAMBRE { get; set; }
        public long Prix { get; set; }
        public string DEV_CH_DEVISE { get; set; }
        public decimal MVL_N_LATITUDE { get; set; }
        public decimal MVL_N_LONGITUDE { get; set; }
        public decimal MVL_CH_SURFACE { get; set; }
        public string MVL_DT_DATE { get; set; }
        public string MVL_CH_COMMENTAIRES_FAMILLE_MOBILE { get; set; }
        public string MVL_CH_URL { get; set; }
        public long? MVL_N_CLASSEMENT_FAMILLE { get; set; }
        public long CDC_N_ID { get; set; }
        public string TMVL_CH_COMMENTAIRES { get; set; }
        public bool MVL_CH_PRESELECTION { get; set; }

        [JsonIgnore]
        public DateTimeOffset? MVL_DT_DATE_dtoffset
        {
            get
            {
                // Null or empty text gives null; any other text goes through DateTimeOffset.Parse,
                // which throws FormatException when the text cannot be parsed, and the text is
                // parsed again on every read.
                return string.IsNullOrEmpty(MVL_DT_DATE) ? null : DateTimeOffset.Parse(MVL_DT_DATE);
            }
        }

        [JsonIgnore]
        public string Status { get { return "Transparent"; } }

        [JsonIgnore]
        public string BorderColor { get { return "#5B5E62"; } }

        [JsonIgnore]
        public bool IsDateVisible { get; set; }
        [JsonIgnore]
        public string FirstImg { get; set; }
        [JsonIgnore]
        public Media FirstVideo { get; set; }
        [JsonIgnore]
        public bool IsFirstImageVisible { get; set; } = false;
        [JsonIgnore]
        public bool IsFirstVideoVisible { get; set; }= false;

        [JsonIgnore]
        public string TimeZone
        {
            get
            {
               // The null-conditional passes a null offset to FormatTZ when the date string is
               // null or empty.
               return TextUtils.FormatTZ(MVL_DT_DATE_dtoffset?.Offset);
            }
        }
    }
}
