/*
 * Confirmation popup option with a single IsOnTabReselected flag.
 */
namespace SollaRia.Models.Local
{
    public class ConfirmationPopupOptions
    {
        public bool IsOnTabReselected { get; set; }
    }
}
