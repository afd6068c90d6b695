/*
 * Holds one photo as a single CPH_CH_PHOTO string.
 */
namespace SollaRia.Models.Common
{
    public class PhotoCI
    {
        public string CPH_CH_PHOTO { get; set; }
    }
}
