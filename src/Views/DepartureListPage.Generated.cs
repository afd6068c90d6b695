#pragma warning disable 1591

namespace SollaRia.Views {
	
	
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\DepartureListPage.xaml")]
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class DepartureListPage : global::Xamarin.Forms.ContentPage {
	}
}
