namespace SollaRia.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseClaimPage : ContentPage
    {
    }
}
