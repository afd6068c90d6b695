/*
 * Version reply holding a single res string.
 */
namespace SollaRia.Models.Zenvivan
{
    public class CurrentVersion
    {
        public string res { get; set; }
    }
}
