/*
 * Vehicle type entry: a numeric id and a title string.
 */
namespace SollaRia.Models
{
    public class ArcaniaTypeVehicule
    {
        public long TYP_N_ID { get; set; }
        public string TYPT_CH_TITRE { get; set; }
    }
}
