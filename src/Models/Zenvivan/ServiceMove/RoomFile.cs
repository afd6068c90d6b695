/*
 * Carries a room entry with its comment and ids. The constructor fills Base, FAMS_N_ID and lang
 * from Settings, and JSON values present for those fields replace these defaults.
 */
using SollaRia.Helpers;

namespace SollaRia.Models.Zenvivan.ServiceMove
{
    public class RoomFile
    {
        public long FAMS_N_ID { get; set; }
        public long VIR_N_ID { get; set; }
        public long VIN_N_ID { get; set; }
        public long TPI_N_ID { get; set; }
        public string VIR_CH_COMMENT { get; set; }
        public string TPIT_CH_TITRE { get; set; }
        public string lang { get; set; }
        public string Base { get; set; }

        public RoomFile()
        {
            Base = Settings.Base;
            FAMS_N_ID = Settings.FamsNId;
            lang = Settings.Language;
        }
    }
}
