/*
 * Describes one traveller on a travel request with identity, passport, birth date, travel classes
 * and comments, plus JsonIgnore state for an expandable form: visibility, an enabled flag,
 * selected classes and validation flags. Height follows showTraveller, giving 261 when expanded
 * and 45 when collapsed. The constructor seeds Base and FAM_N_ID from Settings and both dates from
 * the current local time, and ShallowCopy clones the object field by field.
 */
using SollaRia.Helpers;
using SollaRia.Models.Local;
using Newtonsoft.Json;
using System;

namespace SollaRia.Models.Zenvivan.ServiceTravel.Traveller
{
    public class TravelTraveller
    {
        public string Base { get; set; }
        public long? FAMC_N_ID { get; set; }
        public long? FAME_N_ID { get; set; }
        public long? FAM_N_ID { get; set; }
        public string FAM_CH_NOM { get; set; }
        public string FAM_CH_PRENOM { get; set; }
        public long? TIT_N_ID { get; set; }
        public string FAM_CH_TEL { get; set; }
        public string FAM_CH_EMAIL { get; set; }
        public string FAM_CH_PASSPORT { get; set; }
        public DateTimeOffset? FAM_DT_NAISSANCE { get; set; }
        public DateTimeOffset? FAM_DT_EXPIRATION_PASSPORT { get; set; }
        public string TRAC_CH_CLASS_ALLER { get; set; }
        public string TRAC_CH_CLASS_RETOUR { get; set; }
        public string TRAE_CH_CLASS_ALLER { get; set; }
        public string TRAE_CH_CLASS_RETOUR { get; set; }
        public string type { get; set; }
        public string TRA_CH_COMMENTAIRES { get; set; }

        [JsonIgnore]
        public bool showTraveller { get; set; }
        [JsonIgnore]
        public bool isEnabled { get; set; } = true;
        [JsonIgnore]
        public KeyValue selectedClassIn { get; set; }
        [JsonIgnore]
        public KeyValue selectedClassOut { get; set; }
        [JsonIgnore]
        public bool IsClassInInvalid { get; set; }
        [JsonIgnore]
        public bool IsClassOutInvalid { get; set; }
        [JsonIgnore]
        public double Height
        {
            get
            {
                return showTraveller ? 261 : 45;
            }
        }

        public TravelTraveller()
        {
            Base = Settings.Base;
            FAM_N_ID = Settings.FamNId;
            FAM_DT_EXPIRATION_PASSPORT = DateTime.Now;
            FAM_DT_NAISSANCE = DateTime.Now;
            // The passport number starts as an empty string, not null.
            FAM_CH_PASSPORT = string.Empty;
        }

        public TravelTraveller ShallowCopy()
        {
            // MemberwiseClone copies references, so the copy and the original share the same
            // selectedClassIn and selectedClassOut KeyValue objects.
            return (TravelTraveller)this.MemberwiseClone();
        }
    }
}
