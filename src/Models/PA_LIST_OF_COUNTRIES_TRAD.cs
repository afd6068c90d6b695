/*
 * Holds one translated country row: its numeric id, ISO2 code and translated name.
 */
namespace SollaRia.Models
{
    public class PA_LIST_OF_COUNTRIES_TRAD
    {
        public long COU_N_ID { get; set; }
        public string COU_CH_ISO2 { get; set; }
        public string TCOU_CH_NAME { get; set; }
    }
}
