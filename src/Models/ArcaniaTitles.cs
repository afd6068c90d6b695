/*
 * Title entry: an optional numeric id and a display name.
 */
namespace SollaRia.Models
{
    public class ArcaniaTitles
    {
        public long? TIT_N_ID { get; set; }
        public string TTIT_CH_NAME { get; set; }
    }
}
