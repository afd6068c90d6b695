/*
 * New-password request carrying only the login email.
 */
namespace SollaRia.Models.Zenvivan
{
    public class NewPassword
    {
        public string LoginEmail { get; set; }
    }
}
