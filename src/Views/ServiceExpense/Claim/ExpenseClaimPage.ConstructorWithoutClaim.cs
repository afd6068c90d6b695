/*
 * Lets the expense claim page be built with no claim given, creating only its compiled XAML
 * content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseClaimPage : ContentPage
    {
        public ExpenseClaimPage()
        {
            InitializeComponent();
        }
    }
}
