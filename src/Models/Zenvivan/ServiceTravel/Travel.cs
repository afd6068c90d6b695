/*
 * Travel request record exchanged as JSON, with departure, destination and hotel legs, their dates
 * and classes, and lists of travellers, spouse requests and child requests. Properties marked
 * JsonIgnore are display state that is never sent or read. Apart from the computed
 * AreAirportsVisible, they are plain flags that a caller must set.
 */
using SollaRia.Enum;
using SollaRia.Models.Zenvivan.ServiceTravel.Traveller;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SollaRia.Models.Zenvivan.ServiceTravel
{
    public class Travel
    {
        public long TRA_N_ID { get; set; }
        public string TRA_CH_CODE { get; set; }
        public DateTime TRA_DT_DATE { get; set; }
        public string StatusColor { get; set; }
        public string TRA_CH_MODE_TRANSPORT { get; set; }
        public long TRA_N_MOTIF { get; set; }
        public string TMT_CH_MOTIF { get; set; }
        public string TRA_CH_AR { get; set; }
        public string TRA_CH_EST_VOYAGEUR { get; set; }
        public string PA_CH_CODE_DEPART { get; set; }
        public string TRA_CH_DEPART_VILLE { get; set; }
        public string TRA_CH_DEPART_AEROPORT { get; set; }
        public string CountryDeparture { get; set; }
        public string PA_CH_CODE_DESTINATION { get; set; }
        public string TRA_CH_DESTINATION_VILLE { get; set; }
        public string TRA_CH_DESTINATION_AEROPORT { get; set; }
        public string CountryArrival { get; set; }
        public DateTime TRA_DT_DEPART { get; set; }
        public string TRA_CH_HORAIRE_DEPART { get; set; }
        public DateTime? TRA_DT_RETOUR { get; set; }
        public string TRA_CH_HORAIRE_RETOUR { get; set; }
        public string TRA_CH_CLASS_ALLER { get; set; }
        public string TRA_CH_CLASS_RETOUR { get; set; }
        public string TRA_CH_HOTEL { get; set; }
        public string PA_CH_CODE_HOTEL { get; set; }
        public string TRA_CH_HOTEL_VILLE { get; set; }
        public string CountryHotel { get; set; }
        public DateTime? TRA_DT_HOTEL { get; set; }
        public string TRA_CH_COMMENTAIRES { get; set; }
        /// <summary>
        /// These three lists have no initialiser, so they stay null until a caller sets them or
        /// JSON supplies them.
        /// </summary>
        public List<TravelTraveller> travelTravellers { get; set; }
        public List<TravelDemandSpouse> travelsDemandesConjoints { get; set; }
        public List<TravelDemandChild> travelsDemandesEnfants { get; set; }

        [JsonIgnore]
        public string ModeTransportTranslation { get; set; }
        /// <summary>
        /// Starts true, so the return-date row shows until a caller sets it to false; TRA_DT_RETOUR
        /// itself may still be null.
        /// </summary>
        [JsonIgnore]
        public bool Is_TRA_DT_RETOUR_Visible { get; set; } = true;
        [JsonIgnore]
        public bool Is_NA_Visible { get; set; }
        [JsonIgnore]
        public bool RedTextVisible { get; set; }
        [JsonIgnore]
        public bool AreAirportsVisible
        {
            get
            {
                // Compares the stored mode string with the name of the avion enum member using
                // case-sensitive string.Equals. A null or differently cased mode gives false,
                // which keeps the airport fields hidden.
                return TransportMode.avion.ToString().Equals(TRA_CH_MODE_TRANSPORT);
            }
        }

        /// <summary>
        /// Nested entries pair an optional id with outbound and return class strings for each
        /// spouse or child request.
        /// </summary>
        public class TravelDemandSpouse
        {
            public long? FAMC_N_ID { get; set; }
            public string TRAC_CH_CLASS_ALLER { get; set; }
            public string TRAC_CH_CLASS_RETOUR { get; set; }
        }

        public class TravelDemandChild
        {
            public long? FAME_N_ID { get; set; }
            public string TRAE_CH_CLASS_ALLER { get; set; }
            public string TRAE_CH_CLASS_RETOUR { get; set; }
        }
    }
}
