/*
 * Builds the previous-demands page in code. InitializeComponent lays out a header with a back
 * button and title, a legend of status colours, a no-data message and a CollectionView of demands.
 * LoadDemandItemTemplate builds each demand card from small static grid and label factories, with
 * fixed texts looked up once through Translate. Page-level controls bind to the page's
 * BindingContext (OnTapBackCommand, HasNoMsg, AllPrevDemands), while card controls bind to their
 * demand item. The more-info tap reaches the page's context through previousDemandsPage, which
 * InitializeComponent sets before the list can build any card.
 */
using FFImageLoading.Forms;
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
    public partial class PreviousDemandsPage : ContentPage
    {
        /// <summary>
        /// Shared by the legend captions and the card's more-info label so both use the same grey.
        /// </summary>
        private static readonly Color LegendTextColor = Color.FromHex("#5B5E62");

        /// <summary>
        /// Lets a card's binding reach the page itself, since inside a card the binding context is
        /// the demand item, not the page's context.
        /// </summary>
        private PreviousDemandsPage previousDemandsPage;

        /// <summary>
        /// Root grid rows: a 60-high header and the rest for content. Content columns 20/star/20
        /// give side gutters. The no-data label and the list share the middle cell, so the HasNoMsg
        /// binding decides whether the message shows over the list. The legend grid has three
        /// dot/label pairs in its first row and two in its second, each pair laid out as a 10-wide
        /// dot column, an 8 gap, an auto caption and another 8 gap. The field assignment comes
        /// first so the item template can use it.
        /// </summary>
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

        /// <summary>
        /// Makes a 10x10 box; a corner radius of half the side, 5, turns it into a round dot.
        /// </summary>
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

        /// <summary>
        /// Builds a small grey legend caption whose text is translated once and then stays a fixed
        /// string, not a binding.
        /// </summary>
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
            // Calls the markup extension directly with no service provider and casts its result to
            // string, so callers get plain text at build time.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Builds one demand card. Cells are stacked in column 1 between 20-wide gutters, and rows
        /// alternate fixed gaps and content.
        /// </summary>
        private object LoadDemandItemTemplate()
        {
            var cardGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            // A -1 stands for an Auto row. The 14 rows are: code titles at 1, code values at 3,
            // the status strip at 5 (7 high), cities at 7, date titles at 9, dates at 11, and the
            // 56-high more-info bar at 13.
            foreach (var height in new[] { 15, -1, 1, -1, 13, 7, 13, -1, 13, -1, 1, -1, 17, 56 })
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = height < 0 ? GridLength.Auto : new GridLength(height) });
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });

            // Informations generales
            var codeTitleGrid = CreateDemandGrid(GridLength.Star);
            codeTitleGrid.Children.Add(CreateDemandTitle("PREVIOUS_DEMANDS_CODE", LayoutOptions.Start), 0, 0);
            codeTitleGrid.Children.Add(CreateDemandTitle("PREVIOUS_DEMANDS_DEMAND_DATE", LayoutOptions.End), 1, 0);
            // The captions share two equal star columns, while the values below give their second
            // column a fixed 100 width.
            cardGrid.Children.Add(codeTitleGrid, 1, 1);

            var codeGrid = CreateDemandGrid(new GridLength(100));
            codeGrid.Children.Add(CreateDemandValue("TRA_CH_CODE", null, LayoutOptions.Start), 0, 0);
            // StringFormat renders the bound date as day/month/year with two-digit day and month.
            codeGrid.Children.Add(CreateDemandValue("TRA_DT_DATE", "{0:dd/MM/yyyy}", LayoutOptions.End), 1, 0);
            cardGrid.Children.Add(codeGrid, 1, 3);

            // Status
            var statusBox = new BoxView
            {
                CornerRadius = new CornerRadius(4),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The strip's colour comes from the item's StatusColor, matching the dots of the page
            // legend.
            statusBox.SetBinding(BackgroundColorProperty, "StatusColor");
            cardGrid.Children.Add(statusBox, 1, 5);

            // Villes
            var citiesGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            citiesGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            citiesGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            citiesGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            citiesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The middle 18-wide column holds the arrow between departure (left) and destination
            // (right).
            citiesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(18) });
            citiesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Row 0 shows the codes at 16 pt, row 1 the city names at 13 pt, and row 2 the
            // airports.
            citiesGrid.Children.Add(CreateDemandCity("PA_CH_CODE_DEPART", null, 16, LayoutOptions.Start), 0, 0);
            var arrowImage = new CachedImage
            {
                WidthRequest = 18,
                HeightRequest = 14,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit,
                Source = "right_arrow"
            };
            // Spanning two rows centres the arrow beside both the code row and the city row.
            Grid.SetRowSpan(arrowImage, 2);
            citiesGrid.Children.Add(arrowImage, 1, 0);
            citiesGrid.Children.Add(CreateDemandCity("PA_CH_CODE_DESTINATION", null, 16, LayoutOptions.End), 2, 0);
            citiesGrid.Children.Add(CreateDemandCity("TRA_CH_DEPART_VILLE", null, 13, LayoutOptions.Start), 0, 1);
            citiesGrid.Children.Add(CreateDemandCity("TRA_CH_DESTINATION_VILLE", null, 13, LayoutOptions.End), 2, 1);
            // The format wraps the bound airport in parentheses; a string value ignores the F0
            // part.
            var departureAirportLabel = CreateDemandCity("TRA_CH_DEPART_AEROPORT", "({0:F0})", 13, LayoutOptions.StartAndExpand);
            // Both airport labels hide together when the item's AreAirportsVisible is false.
            departureAirportLabel.SetBinding(IsVisibleProperty, "AreAirportsVisible");
            citiesGrid.Children.Add(departureAirportLabel, 0, 2);
            var destinationAirportLabel = CreateDemandCity("TRA_CH_DESTINATION_AEROPORT", "({0:F0})", 13, LayoutOptions.EndAndExpand);
            // Aligns the destination airport's text to the right edge, like the other destination
            // values.
            destinationAirportLabel.HorizontalTextAlignment = TextAlignment.End;
            destinationAirportLabel.SetBinding(IsVisibleProperty, "AreAirportsVisible");
            citiesGrid.Children.Add(destinationAirportLabel, 2, 2);
            cardGrid.Children.Add(citiesGrid, 1, 7);

            // Dates
            var datesTitleGrid = CreateDemandGrid(GridLength.Star);
            datesTitleGrid.Children.Add(CreateDemandTitle("PREVIOUS_DEMANDS_DEPARTURE_DATE", LayoutOptions.Start), 0, 0);
            datesTitleGrid.Children.Add(CreateDemandTitle("PREVIOUS_DEMANDS_RETURN_DATE", LayoutOptions.End), 1, 0);
            cardGrid.Children.Add(datesTitleGrid, 1, 9);

            var datesGrid = CreateDemandGrid(GridLength.Star);
            datesGrid.Children.Add(CreateDemandValue("TRA_DT_DEPART", "{0:dd/MM/yyyy}", LayoutOptions.Start), 0, 0);
            var returnDateLabel = CreateDemandValue("TRA_DT_RETOUR", "{0:dd/MM/yyyy}", LayoutOptions.End);
            returnDateLabel.SetBinding(IsVisibleProperty, "Is_TRA_DT_RETOUR_Visible");
            datesGrid.Children.Add(returnDateLabel, 1, 0);
            // A null path skips the binding in CreateDemandCity, so the fixed text set next is not
            // overwritten.
            var returnDateNALabel = CreateDemandValue(null, null, LayoutOptions.End);
            returnDateNALabel.Text = Translate("NEW_TRIP_RECAP_RETURN_DATE_NA");
            // The return date and this "not applicable" text sit in the same cell; the item's two
            // flags decide which of them shows.
            returnDateNALabel.SetBinding(IsVisibleProperty, "Is_NA_Visible");
            datesGrid.Children.Add(returnDateNALabel, 1, 0);
            cardGrid.Children.Add(datesGrid, 1, 11);

            // infos supp.
            var moreInfoGrid = new Grid
            {
                BackgroundColor = Color.FromHex("#F7F7F7"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            var moreInfoTap = new TapGestureRecognizer();
            // The command is taken from the page's BindingContext through previousDemandsPage,
            // because the card itself only sees the demand item.
            moreInfoTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTapMoreInfoCommand", source: previousDemandsPage));
            // The path "." passes the whole demand item as the command parameter.
            moreInfoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            moreInfoGrid.GestureRecognizers.Add(moreInfoTap);
            moreInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            moreInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            moreInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(18) });
            moreInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            moreInfoGrid.Children.Add(new Label
            {
                Text = Translate("PREVIOUS_DEMANDS_MORE_INFO"),
                FontFamily = "RobotoRegular",
                FontSize = 12,
                TextColor = LegendTextColor,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            }, 1, 0);
            moreInfoGrid.Children.Add(new CachedImage
            {
                WidthRequest = 18,
                HeightRequest = 18,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Aspect = Aspect.AspectFit,
                Source = "info"
            }, 2, 0);
            // Placed at column 0 and spanning all three columns, the bar covers the full card
            // width, gutters included.
            Grid.SetColumnSpan(moreInfoGrid, 3);
            cardGrid.Children.Add(moreInfoGrid, 0, 13);

            // The white frame with 30-rounded corners and no padding wraps the card; a shadow is
            // drawn on Android only.
            return new Frame
            {
                BackgroundColor = Color.White,
                HasShadow = Device.RuntimePlatform == Device.Android,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                CornerRadius = 30,
                Content = cardGrid
            };
        }

        /// <summary>
        /// Makes a one-row, two-column grid: a star first column and a caller-chosen second one,
        /// either star for an even split or a fixed width.
        /// </summary>
        private static Grid CreateDemandGrid(GridLength secondColumnWidth)
        {
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = secondColumnWidth });
            return grid;
        }

        /// <summary>
        /// Builds a translated 12 pt caption at 0.54 opacity that sits above a value.
        /// </summary>
        private static Label CreateDemandTitle(string textKey, LayoutOptions horizontalOptions)
        {
            return new Label
            {
                Text = Translate(textKey),
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = horizontalOptions,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = Color.FromHex("#1A1A1A"),
                Opacity = 0.54
            };
        }

        /// <summary>
        /// A value is a 16 pt bound label whose text is pinned to the top of its cell, unlike the
        /// city labels.
        /// </summary>
        private static Label CreateDemandValue(string path, string stringFormat, LayoutOptions horizontalOptions)
        {
            var label = CreateDemandCity(path, stringFormat, 16, horizontalOptions);
            label.VerticalTextAlignment = TextAlignment.Start;
            return label;
        }

        /// <summary>
        /// Builds the card's common dark label at 0.87 opacity. It binds Text to path with the
        /// optional StringFormat, and the caller sets the size and horizontal placement.
        /// </summary>
        private static Label CreateDemandCity(string path, string stringFormat, double fontSize, LayoutOptions horizontalOptions)
        {
            var label = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = horizontalOptions,
                FontSize = fontSize,
                TextColor = Color.FromHex("#1A1A1A"),
                Opacity = 0.87
            };
            // With a null path the label is left unbound so the caller can give it fixed text.
            if (path != null)
                label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
            return label;
        }
    }
}
