/*
 * One possible answer to a question: an id and a display value.
 */
namespace SollaRia.Models.Zenvivan.Common.NAF
{
    public class LISTEREPONSE
    {
        public string XXX_N_ID { get; set; }
        /// <summary>
        /// Starts as an empty string, so it is null only if the JSON sets null explicitly.
        /// </summary>
        public string XXX_CH_VALEUR { get; set; } = string.Empty;
    }
}
