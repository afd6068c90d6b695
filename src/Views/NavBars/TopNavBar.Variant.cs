/*
 * Sets up a navigation bar whose XAML layout is built and arranged in the constructor. Init sets
 * the shadow colour and title, and hides or disables the service and back-arrow views.
 * GenerateService stores AppSettings.SelectedService in the public service field, reruns Init with
 * that service's shadow flag, and shows its logo.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.NavBars
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopNavBar
    {
        public TopNavBar()
        {
            InitializeComponent();
            SetFlipGridLayout();
        }

        public Service service;

        public void Init(ContentPage contentPage, bool showShadow = true, string pageTitle = null, bool showService = true, bool showBackArrow = true)
        {
            Shadow.BackgroundGradientStopColor = showShadow ? Color.FromHex("AF99CD") : Color.White;
            PageTitle.Text = pageTitle;
            if (showService == false)
                ServiceView.IsVisible = HasShowSwitchService.IsVisible = HasShowSwitchService.IsEnabled = ServiceView.IsEnabled = IsShowMySelectedService.IsVisible = false;
            if (showBackArrow == false)
                backArrow.IsVisible = IsBack.IsVisible = HasBack.IsVisible = backArrow.IsEnabled = HasBack.IsEnabled = IsBack.IsEnabled = false;
        }

        public void GenerateService()
        {
            service = AppSettings.SelectedService;
            // Only the page and shadow flag are passed, so the title is reset to null.
            Init(AppSettings.ContentPage, service.ShowShadow);
            // A null or empty logo falls back to "no_image"; otherwise spaces become underscores,
            // so "My Logo" becomes "My_Logo".
            IsShowMySelectedService.Source = string.IsNullOrEmpty(service.Logo) ? "no_image" : service.Logo.Replace(" ", "_");
        }

        public void InitTabStyle(string titlePage)
        {
            PageTitle.Text = titlePage;
            PageTitle.HorizontalOptions = LayoutOptions.Start;
            PageTitle.FontSize = 16;
        }
    }
}
