/*
 * Code-behind for another StackLayout whose content comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.NAFViews.CustomFormViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateQuestionView : StackLayout
    {
        public DateQuestionView()
        {
            InitializeComponent();
        }
    }
}
