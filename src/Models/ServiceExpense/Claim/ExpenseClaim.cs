/*
 * Expense claim header together with its expense lines. ShallowCopy copies fields through
 * MemberwiseClone, so the copy shares the same Expenses collection, and adding or removing a line
 * on either instance shows in both.
 */
using System;
using System.Collections.ObjectModel;

namespace SollaRia.Models.ServiceExpense.Claim
{
    public class ExpenseClaim
    {
        public long? EXR_N_ID { get; set; }
        public string EXR_CH_TITRE { get; set; }
        public DateTime? EXR_DT_ENVOI { get; set; }
        public int? CCH_N_ID { get; set; }
        public long FRI_N_ID { get; set; }
        public long FAMS_N_ID { get; set; }
        public ObservableCollection<Expense> Expenses { get; set; } = new ObservableCollection<Expense>();

        public ExpenseClaim ShallowCopy()
        {
            return (ExpenseClaim)this.MemberwiseClone();
        }
    }
}
