/*
 * Holds an optional sub-category id and its title, as listed under CategoryExpense.
 */
namespace SollaRia.Models.Zenvivan.ServiceExpense.Claim
{
    public class SubCategoryExpense
    {
        public int? CCHD_N_ID { get; set; }
        public string TCCHD_CH_TITRE { get; set; }
    }
}
