/*
 * Holds one dashboard entry: departure and destination city and country, FAM_CH_NOM and
 * FAM_CH_PRENOM, a state string, a date, a border color string, a new-message count and a HasQQ
 * flag. Every member is a plain auto-property, so BorderColor is whatever was assigned or
 * deserialized.
 */
using System;

namespace SollaRia.Models.Zenvivan.Dashboard
{
    public class File
    {
        public long FAMS_N_ID { get; set; }
        public string FAMS_CH_VILLE_DEPART { get; set; }
        public string FAM_CH_NOM { get; set; }
        public string FAM_CH_PRENOM { get; set; }
        public string FAMS_CH_VILLE_DESTINATION { get; set; }
        public string PaysDepart { get; set; }
        public string PaysArrive { get; set; }
        public string FAMS_CH_ETAT { get; set; }
        public DateTime FileDate { get; set; }
        public string BorderColor { get; set; }
        public long NbNewMessages { get; set; }
        public bool HasQQ { get; set; }
        public string DestinationCurency { get; set; }
    }
}
