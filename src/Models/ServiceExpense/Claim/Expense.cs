/*
 * One expense line, keyed by EXP_N_ID and linked to its claim by EXR_N_ID. Amount and rate are
 * carried as strings, not numbers, so any arithmetic needs parsing first. The expense date is a
 * DateTimeOffset, while the creation and sending dates are DateTime. Two attachment slots each
 * hold an id, a URL and a base field.
 */
using System;

namespace SollaRia.Models.ServiceExpense.Claim
{
    public class Expense
    {
        public long? EXP_N_ID { get; set; }
        public long? EXR_N_ID { get; set; }
        public long? FAM_N_ID { get; set; }
        public long FAMS_N_ID { get; set; }
        public int? CCH_N_ID { get; set; }
        public int? CCHD_N_ID { get; set; }
        public string TCCH_CH_TITRE { get; set; }
        public string TCCHD_CH_TITRE { get; set; }
        public DateTimeOffset? EXP_DT_DATE { get; set; }
        public DateTime? EXP_DT_CREATION { get; set; }
        public DateTime? EXR_DT_ENVOI { get; set; }
        public string EXP_N_MONTANT { get; set; }
        public string EXP_N_TAUX { get; set; }
        public string EXP_CH_MONAIE { get; set; }
        public string EXP_CH_FACTURE { get; set; }
        public string EXP_CH_COMMENTAIRES { get; set; }
        public long? EXD_N_ID1 { get; set; }
        public string EXD_CH_URL1 { get; set; }
        public string EXD_CH_BASE1 { get; set; }
        public long? EXD_N_ID2 { get; set; }
        public string EXD_CH_URL2 { get; set; }
        public string EXD_CH_BASE2 { get; set; }
    }
}
