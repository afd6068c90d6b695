/*
 * StackLayout whose child views are declared in its compiled XAML and built in the constructor.
 */
using SollaRia.Utils;
using SollaRia.Utils.i18n;
using Syncfusion.SfRating.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.QualityQuestionnaire.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioSelectionForm : StackLayout
    {
        public RadioSelectionForm()
        {
            // Without this call, the children declared in XAML are never created.
            InitializeComponent();
        }
    }
}
