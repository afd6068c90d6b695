/*
 * Carries a response payload: an id, a Base string, an optional response time, comments and
 * id/value pairs held as ListValues. MIQ_DT_REPONSE is nullable, so a missing time stays null
 * instead of DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace SollaRia.Models.Zenvivan.Common
{
    public class NafResponse
    {
        public  long MIQ_N_ID { get; set; }
        public  string Base { get; set; }
        public  DateTime? MIQ_DT_REPONSE { get; set; }
        public  string MIQ_CH_COMMENTAIRES { get; set; }
        public  List<ListValues> LISTVALUES { get; set; }
    }

    public class ListValues
    {
        public   long? MIQD_N_ID { get; set; }
        public   string MIQD_CH_VALEUR { get; set; }
    }
}
