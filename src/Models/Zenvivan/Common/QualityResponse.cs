/*
 * Carries comments and id/value answers for a CDC_N_ID under a Base; unlike NafResponse it has no
 * response time and is keyed on CDC_N_ID rather than MIQ_N_ID.
 */
using System.Collections.Generic;

namespace SollaRia.Models.Zenvivan.Common
{
    public  class QualityResponse
    {
        public  long CDC_N_ID { get; set; }
        public  string Base { get; set; }
        public  string MIQ_CH_COMMENTAIRES { get; set; }
        public List<ListValuesQQ> LISTVALUES { get; set; }
    }
    public  class ListValuesQQ
    {
        public  long? MIQD_N_ID { get; set; }
        public  string MIQD_N_VALEUR { get; set; }
    }
}
