/*
 * Holds an optional method id with its SVG name and title.
 */
namespace SollaRia.Models.Zenvivan.ServiceMove
{
    public class ValorisationMethod
    {
        public long? VME_N_ID { get; set; }
        public string VME_CH_IMAGESVG { get; set; }
        public string VME_CH_TITRE { get; set; }
    }
}
