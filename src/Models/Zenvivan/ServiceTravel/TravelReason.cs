/*
 * Travel reason entry: a numeric id and the reason text.
 */
namespace SollaRia.Models.Zenvivan.ServiceTravel
{
    public class TravelReason
    {
        public long TMO_N_ID { get; set; }
        public string TMT_CH_MOTIF { get; set; }
    }
}
