/*
 * Bank account record exchanged with the API, with holder, account number, SWIFT, currency and the
 * default and active markers all kept as strings. The two JsonIgnore booleans are plain settable
 * flags, not derived from FRI_CH_DEFAUT, so callers must set them themselves.
 */
using Newtonsoft.Json;

namespace SollaRia.Models.ServiceExpense.Bank
{
    public class ExpenseBank
    {
        public long FRI_N_ID { get; set; }
        public string FRI_CH_NOM { get; set; }
        public string FRI_CH_TITULAIRE { get; set; }
        public string FRI_CH_COMPTE { get; set; }
        public string FRI_CH_SWIFT { get; set; }
        public string DEV_CH_DEVISE { get; set; }
        public string FRI_CH_DEFAUT { get; set; }
        public string FRI_CH_ACTIF { get; set; }
        public string Base { get; set; }

        [JsonIgnore]
        public bool IsDefaultAcct { get; set; }
        [JsonIgnore]
        public bool IsNotDefaultAcct { get; set; }
    }
}
