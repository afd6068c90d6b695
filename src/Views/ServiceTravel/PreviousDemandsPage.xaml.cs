using FFImageLoading.Forms;
using SollaRia.Bootstrap;
using SollaRia.Models.ServiceTravel;
using SollaRia.Utils;
using SollaRia.Utils.i18n;
using SollaRia.ViewModels;
using SollaRia.ViewModels.ServiceTravel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    /// <summary>
    /// Page des demandes antérieures
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreviousDemandsPage : ContentPage
    {
        private static readonly Color LegendTextColor = Color.FromHex("#5B5E62");

        private void InitializeComponent()
        {
            previousDemandsPage = this;
            if (StyleId == null)
            {
                StyleId = "previousDemandsPage";
            }

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            Shell.SetNavBarIsVisible(this, false);
            BackgroundColor = Color.FromHex("#F2F2F2");

            var rootGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // En-tête
            var headerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var backButton = new StackLayout { Orientation = StackOrientation.Vertical };
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "OnTapBackCommand");
            backButton.GestureRecognizers.Add(backTap);
            backButton.Children.Add(new CachedImage
            {
                WidthRequest = 20,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit,
                Source = "left_arrow"
            });
            headerGrid.Children.Add(backButton, 0, 0);

            var titleLabel = new Label
            {
                Text = Translate("PREVIOUS_DEMANDS_PREVIOUS_DEMANDS"),
                FontFamily = "RobotoMedium",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 18,
                TextColor = Color.FromHex("#1A1A1A")
            };
            headerGrid.Children.Add(titleLabel, 1, 0);
            rootGrid.Children.Add(headerGrid, 0, 0);

            // Contenu
            var contentGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(21) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });

            // Légende des statuts
            var legendContainer = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            legendContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(11) });
            legendContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            legendContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4) });
            legendContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4) });
            legendContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            legendContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(22) });
            legendContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var separator = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#BDBDBD"),
                Opacity = 0.3
            };
            legendContainer.Children.Add(separator, 0, 1);

            var legendGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            legendGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            legendGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            legendGrid.Children.Add(CreateLegendDot(Color.FromHex("#00B6CE")), 0, 0);
            legendGrid.Children.Add(CreateLegendLabel("PREVIOUS_DEMANDS_NEW"), 2, 0);
            legendGrid.Children.Add(CreateLegendDot(Color.FromHex("#41B983")), 4, 0);
            legendGrid.Children.Add(CreateLegendLabel("PREVIOUS_DEMANDS_VALIDATED"), 6, 0);
            legendGrid.Children.Add(CreateLegendDot(Color.FromHex("#E20E77")), 8, 0);
            legendGrid.Children.Add(CreateLegendLabel("PREVIOUS_DEMANDS_REFUSED"), 10, 0);
            legendGrid.Children.Add(CreateLegendDot(Color.FromHex("#FBB32D")), 0, 1);
            legendGrid.Children.Add(CreateLegendLabel("PREVIOUS_DEMANDS_ON_HOLD"), 2, 1);
            legendGrid.Children.Add(CreateLegendDot(Color.White), 4, 1);
            legendGrid.Children.Add(CreateLegendLabel("PREVIOUS_DEMANDS_CANCELLED"), 6, 1);

            legendContainer.Children.Add(legendGrid, 0, 7);
            contentGrid.Children.Add(legendContainer, 1, 0);

            // Message affiché lorsqu'il n'y a aucune demande
            var noDataLabel = new Label
            {
                Text = Translate("COMMON_NO_DATA_FOUND"),
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 12,
                TextColor = Color.FromHex("#1A1A1A"),
                Opacity = 0.54
            };
            noDataLabel.SetBinding(VisualElement.IsVisibleProperty, "HasNoMsg");
            contentGrid.Children.Add(noDataLabel, 1, 2);

            // Liste des demandes
            var demandsView = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 15 },
                ItemTemplate = new DataTemplate(LoadDemandItemTemplate)
            };
            demandsView.SetBinding(ItemsView.ItemsSourceProperty, "AllPrevDemands");
            contentGrid.Children.Add(demandsView, 1, 2);

            rootGrid.Children.Add(contentGrid, 0, 1);

            Content = rootGrid;
        }

        private static BoxView CreateLegendDot(Color color)
        {
            return new BoxView
            {
                HeightRequest = 10,
                WidthRequest = 10,
                CornerRadius = new CornerRadius(5),
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = color
            };
        }

        private static Label CreateLegendLabel(string textKey)
        {
            return new Label
            {
                Text = Translate(textKey),
                FontFamily = "RobotoRegular",
                FontSize = 10,
                TextColor = LegendTextColor,
                VerticalTextAlignment = TextAlignment.Center,
                Opacity = 0.54
            };
        }

        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
