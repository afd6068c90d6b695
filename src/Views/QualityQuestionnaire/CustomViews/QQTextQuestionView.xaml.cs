/*
 * Code-behind for a StackLayout view whose child elements are declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.QualityQuestionnaire.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QQTextQuestionView : StackLayout
    {
        public QQTextQuestionView()
        {
            // Builds the XAML-declared children; without this call the layout stays empty.
            InitializeComponent();
        }
    }
}
