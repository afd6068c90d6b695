/*
 * Holds the same fields as ValorizedInventory, but with long ids and a non-nullable
 * VIN_DT_SUBMISSION that defaults to DateTime.MinValue when absent.
 */
using System;

namespace SollaRia.Models.Zenvivan.ServiceMove
{
    public class VIByOPeration
    {
        public long VIN_N_ID { get; set; }
        public string CUR_CH_ISO3 { get; set; }
        public string VIN_CH_VALORISATION_METHOD { get; set; }
        public DateTime VIN_DT_SUBMISSION { get; set; }
        public string VIN_CH_BASE_ZENVIVAN { get; set; }
        public long OPE_N_ID_ZENVIVAN { get; set; }
    }
}
