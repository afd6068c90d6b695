/*
 * Code-behind for a StackLayout whose XAML markup is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.QualityQuestionnaire.CustomViews {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YesNoSelectionForm : Xamarin.Forms.StackLayout {
        public YesNoSelectionForm() {
            // Builds the child views declared in the XAML, so they exist only after this call.
            InitializeComponent();
        }
    }
}
