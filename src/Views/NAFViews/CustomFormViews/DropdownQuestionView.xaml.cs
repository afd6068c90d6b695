/*
 * A StackLayout whose child views are all declared in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.NAFViews.CustomFormViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DropdownQuestionView : StackLayout
	{
		public DropdownQuestionView()
		{
			// Without this call, the XAML children are never built and the layout stays empty.
			InitializeComponent();
		}
	}
}
