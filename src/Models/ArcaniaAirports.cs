/*
 * Airport record carrying a numeric id, a code, a name and a linked COU_N_ID.
 */
namespace SollaRia.Models
{
    public class ArcaniaAirports
    {
        public long TER_N_ID { get; set; }
        public string TER_CH_CODE { get; set; }
        public string TER_CH_NAME { get; set; }
        public long COU_N_ID { get; set; }
    }
}
