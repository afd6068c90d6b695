/*
 * Pairs an optional id with a URL. The id stays null when the JSON leaves it out.
 */
namespace SollaRia.Models.Zenvivan.Common
{
    public class URLNAF
    {
        public long? MIQ_N_ID { get; set; }
        public string Url { get; set; }

    }
}
