/*
 * Pairs an order text with its numeric id, as read from JSON.
 */
namespace SollaRia.Models.Zenvivan.Common.NAF
{
    public class NafCDC
    {
        public string CDC_CH_COMMANDE { get; set; }
        public long Idcdc { get; set; }
    }
}
