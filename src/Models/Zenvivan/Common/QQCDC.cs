/*
 * Holds a CDC_CH_COMMANDE string together with two numeric ids, Idcdc and IdFile.
 */
namespace SollaRia.Models.Zenvivan.Common
{
    public class QQCDC
    {
        public string CDC_CH_COMMANDE { get; set; }
        public long Idcdc { get; set; }
        public long IdFile { get; set; }
    }
}
