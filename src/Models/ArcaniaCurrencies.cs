/*
 * Currency entry holding only its ISO3 code string.
 */
namespace SollaRia.Models
{
    public class ArcaniaCurrencies
    {
        public string CUR_CH_ISO3 { get; set; }
    }
}
