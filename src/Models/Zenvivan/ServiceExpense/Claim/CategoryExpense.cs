/*
 * Pairs an optional category id and name with the SubCategoryExpense entries listed under it.
 */
using System.Collections.Generic;

namespace SollaRia.Models.Zenvivan.ServiceExpense.Claim
{
    public class CategoryExpense
    {
        public int? CCH_N_ID { get; set; }
        public string Category { get; set; }
        public List<SubCategoryExpense> ListSubCategory { get; set; }
    }
}
