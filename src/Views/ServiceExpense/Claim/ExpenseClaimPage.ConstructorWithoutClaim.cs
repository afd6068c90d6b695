/*
 * Parameterless expense claim page constructor; it only loads the layout defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    public partial class ExpenseClaimPage : ContentPage
    {
        public ExpenseClaimPage()
        {
            InitializeComponent();
        }
    }
}
