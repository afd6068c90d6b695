/*
 * Builds the trip recap view in code, with no XAML. A translated title sits above a white rounded
 * frame whose grid shows the trip code, travellers, route, dates, an accommodation notice and a
 * comments editor. These are bound to `Travel` and to flags on the binding context.
 */
using System;
using System.Windows.Input;
using FFImageLoading.Forms;
using SollaRia.Utils.i18n;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.NewTripViews
{
    public partial class TripRecap : ContentView
    {
        private static readonly Color DarkTextColor = Color.FromHex("#1A1A1A");
        private static readonly Color RedTextColor = Color.FromHex("#E94041");
        private static readonly Color SeparatorColor = Color.FromHex("#BDBDBD");

        private static string Translate(string key)
        {
            // Resolves a localization key by calling the markup extension directly, passing no
            // service provider.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = SeparatorColor,
                Opacity = 0.3
            };
        }

        /// <summary>
        /// Sets the attached row and column on the view, then adds it to the grid's children.
        /// </summary>
        private static void Place(Grid grid, View view, int row, int column)
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            grid.Children.Add(view);
        }

        /// <summary>
        /// Content items sit only on odd rows of the content grid, with spacer rows between them;
        /// the 1-high rows 9, 13 and 17 hold the separators.
        /// </summary>
        private void InitializeComponent()
        {
            var rootGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(16) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(24) });

            var recapLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 8),
                Text = Translate("NEW_TRIP_RECAP_RECAP"),
                FontFamily = "RobotoMedium",
                FontSize = 18,
                TextColor = DarkTextColor,
                FontAttributes = FontAttributes.Bold
            };
            recapLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRecapLabelVisible"));
            Place(rootGrid, recapLabel, 1, 0);

            var frame = new Frame
            {
                BackgroundColor = Color.White,
                CornerRadius = 20f,
                Padding = new Thickness(0),
                HasShadow = false
            };
            Grid.SetRow(frame, 2);

            var contentGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            foreach (var height in new[]
            {
                new GridLength(20), GridLength.Auto, new GridLength(1), GridLength.Auto,
                new GridLength(16), GridLength.Auto, new GridLength(5), GridLength.Auto,
                new GridLength(22), new GridLength(1), new GridLength(20), GridLength.Auto,
                new GridLength(24), new GridLength(1), new GridLength(14), new GridLength(40),
                new GridLength(13), new GridLength(1), new GridLength(15), GridLength.Auto,
                new GridLength(15), GridLength.Auto, new GridLength(15)
            })
            {
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = height });
            }
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });

            // Trip code
            var codeTitleLabel = new Label
            {
                Text = Translate("NEW_TRIP_RECAP_CODE"),
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = DarkTextColor,
                Opacity = 0.54
            };
            codeTitleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTRA_CH_CODE_visible"));
            Place(contentGrid, codeTitleLabel, 1, 1);

            var codeLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                TextColor = DarkTextColor,
                Opacity = 0.87
            };
            codeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTRA_CH_CODE_visible"));
            codeLabel.SetBinding(Label.TextProperty, new Binding("Travel.TRA_CH_CODE"));
            Place(contentGrid, codeLabel, 3, 1);

            // Travellers
            var travellersTitleLabel = new Label
            {
                Text = Translate("NEW_TRIP_RECAP_TRAVELLERS"),
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = DarkTextColor,
                Opacity = 0.54
            };
            Place(contentGrid, travellersTitleLabel, 5, 1);

            var travellersList = new SfListView
            {
                AutoFitMode = AutoFitMode.Height,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple
            };
            travellersList.SetBinding(VisualElement.HeightRequestProperty, new Binding("ListHeightD"));
            travellersList.SetBinding(SfListView.ItemsSourceProperty, new Binding("Travel.travelTravellers", BindingMode.TwoWay));
            travellersList.ItemTemplate = CreatePassengerTemplate();
            Place(contentGrid, travellersList, 7, 1);

            Place(contentGrid, CreateSeparator(), 9, 1);

            // Route
            var routeGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            routeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            routeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            routeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            routeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            routeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            routeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            routeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var departureCodeLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 30,
                TextColor = DarkTextColor,
                FontAttributes = FontAttributes.Bold
            };
            departureCodeLabel.SetBinding(Label.TextProperty, new Binding("Travel.PA_CH_CODE_DEPART"));
            Place(routeGrid, departureCodeLabel, 0, 0);

            var transportModeLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.End,
                Padding = new Thickness(0, 0, 0, 5),
                FontSize = 10,
                TextColor = DarkTextColor,
                FontAttributes = FontAttributes.Bold,
                TextTransform = TextTransform.Uppercase
            };
            transportModeLabel.SetBinding(Label.TextProperty, new Binding("Travel.ModeTransportTranslation"));
            Place(routeGrid, transportModeLabel, 0, 1);

            var arrowImage = new CachedImage
            {
                HeightRequest = 14,
                WidthRequest = 18,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit,
                Source = "right_arrow"
            };
            Place(routeGrid, arrowImage, 1, 1);

            var purposeLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 10,
                TextColor = DarkTextColor,
                FontAttributes = FontAttributes.Bold
            };
            purposeLabel.SetBinding(Label.TextProperty, new Binding("Travel.TMT_CH_MOTIF"));
            Place(routeGrid, purposeLabel, 2, 1);

            var destinationCodeLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = 30,
                TextColor = DarkTextColor,
                FontAttributes = FontAttributes.Bold
            };
            destinationCodeLabel.SetBinding(Label.TextProperty, new Binding("Travel.PA_CH_CODE_DESTINATION"));
            Place(routeGrid, destinationCodeLabel, 0, 2);

            var departureCityLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 13,
                TextColor = RedTextColor,
                Opacity = 0.87
            };
            departureCityLabel.SetBinding(Label.TextProperty, new Binding("Travel.TRA_CH_DEPART_VILLE"));
            Place(routeGrid, departureCityLabel, 1, 0);

            var departureAirportLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 13,
                TextColor = DarkTextColor,
                Opacity = 0.87
            };
            departureAirportLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("AreAirportsVisible"));
            departureAirportLabel.SetBinding(Label.TextProperty, new Binding("Travel.TRA_CH_DEPART_AEROPORT", stringFormat: "({0:F0})"));
            Place(routeGrid, departureAirportLabel, 2, 0);

            var departureCountryLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 13,
                TextColor = DarkTextColor,
                Opacity = 0.87
            };
            departureCountryLabel.SetBinding(Label.TextProperty, new Binding("Travel.CountryDeparture"));
            Place(routeGrid, departureCountryLabel, 3, 0);

            var destinationCityLabel = new Label
            {
                FontFamily = "RobotoRegular",
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = 13,
                TextColor = RedTextColor,
                Opacity = 0.87
            };
            destinationCityLabel.SetBinding(Label.TextProperty, new Binding("Travel.TRA_CH_DESTINATION_VILLE"));
            Place(routeGrid, destinationCityLabel, 1, 2);

            var destinationAirportLabel = new Label
            {
                FontFamily = "RobotoRegular",
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = 13,
                TextColor = DarkTextColor,
                Opacity = 0.87
            };
            destinationAirportLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("AreAirportsVisible"));
            destinationAirportLabel.SetBinding(Label.TextProperty, new Binding("Travel.TRA_CH_DESTINATION_AEROPORT", stringFormat: "({0:F0})"));
            Place(routeGrid, destinationAirportLabel, 2, 2);

            var arrivalCountryLabel = new Label
            {
                FontFamily = "RobotoRegular",
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = 13,
                TextColor = DarkTextColor,
                Opacity = 0.87
            };
            arrivalCountryLabel.SetBinding(Label.TextProperty, new Binding("Travel.CountryArrival"));
            Place(routeGrid, arrivalCountryLabel, 3, 2);

            Place(contentGrid, routeGrid, 11, 1);

            Place(contentGrid, CreateSeparator(), 13, 1);

            // Dates
            var datesGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            datesGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            datesGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            datesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            datesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            datesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });

            var departureDateTitleLabel = new Label
            {
                FontFamily = "RobotoRegular",
                Text = Translate("NEW_TRIP_RECAP_DEPARTURE_DATE"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = DarkTextColor,
                Opacity = 0.54
            };
            Place(datesGrid, departureDateTitleLabel, 0, 0);

            var departureDateLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 15,
                TextColor = DarkTextColor,
                Opacity = 0.87,
                FontAttributes = FontAttributes.Bold
            };
            departureDateLabel.SetBinding(Label.TextProperty, new Binding("Travel.TRA_DT_DEPART", stringFormat: "{0:dd/MM/yyyy}"));
            Place(datesGrid, departureDateLabel, 1, 0);

            var datesSeparator = new BoxView
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 1,
                Color = SeparatorColor,
                Opacity = 0.3
            };
            Grid.SetRowSpan(datesSeparator, 2);
            Place(datesGrid, datesSeparator, 0, 3);

            var returnDateTitleLabel = new Label
            {
                FontFamily = "RobotoRegular",
                Text = Translate("NEW_TRIP_RECAP_RETURN_DATE"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = DarkTextColor,
                Opacity = 0.54
            };
            Place(datesGrid, returnDateTitleLabel, 0, 4);

            var returnDateLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 15,
                TextColor = DarkTextColor,
                Opacity = 0.87,
                FontAttributes = FontAttributes.Bold
            };
            returnDateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Travel.Is_TRA_DT_RETOUR_Visible"));
            returnDateLabel.SetBinding(Label.TextProperty, new Binding("Travel.TRA_DT_RETOUR", stringFormat: "{0:dd/MM/yyyy}"));
            Place(datesGrid, returnDateLabel, 1, 4);

            var returnDateNotApplicableLabel = new Label
            {
                FontFamily = "RobotoRegular",
                Text = Translate("NEW_TRIP_RECAP_RETURN_DATE_NA"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 15,
                TextColor = DarkTextColor,
                Opacity = 0.87,
                FontAttributes = FontAttributes.Bold
            };
            returnDateNotApplicableLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Travel.Is_NA_Visible"));
            Place(datesGrid, returnDateNotApplicableLabel, 1, 4);

            Place(contentGrid, datesGrid, 15, 1);

            Place(contentGrid, CreateSeparator(), 17, 1);

            // Accommodation notice
            var accommodationLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 13,
                TextColor = RedTextColor,
                Opacity = 0.87
            };
            accommodationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Travel.RedTextVisible"));

            var accommodationText = new FormattedString();
            accommodationText.Spans.Add(new Span { Text = Translate("NEW_TRIP_RECAP_RED_TEXT_ACCOMMODATION") });
            accommodationText.Spans.Add(new Span { Text = " : " });
            var hotelCountrySpan = new Span();
            hotelCountrySpan.SetBinding(Span.TextProperty, new Binding("Travel.CountryHotel"));
            accommodationText.Spans.Add(hotelCountrySpan);
            accommodationText.Spans.Add(new Span { Text = " : " });
            var hotelCitySpan = new Span();
            hotelCitySpan.SetBinding(Span.TextProperty, new Binding("Travel.TRA_CH_HOTEL_VILLE"));
            accommodationText.Spans.Add(hotelCitySpan);
            var hotelDateSpan = new Span();
            hotelDateSpan.SetBinding(Span.TextProperty, new Binding("Travel.TRA_DT_HOTEL", stringFormat: " : {0:dd/MM/yyyy}"));
            accommodationText.Spans.Add(hotelDateSpan);
            accommodationLabel.FormattedText = accommodationText;
            Place(contentGrid, accommodationLabel, 19, 1);

            // Comments
            var commentsContainer = new PancakeView
            {
                CornerRadius = new CornerRadius(20)
            };

            var commentsLayout = new SfTextInputLayout
            {
                Hint = Translate("NEW_TRIP_COMMENTS"),
                ContainerBackgroundColor = Color.White
            };

            var commentsEditor = new Editor
            {
                Keyboard = Keyboard.Text,
                FontSize = 16,
                AutoSize = EditorAutoSizeOption.TextChanges,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0.69,
                FontFamily = "RobotoRegular",
                TextColor = DarkTextColor
            };
            commentsEditor.SetBinding(Editor.TextProperty, new Binding("Travel.TRA_CH_COMMENTAIRES", BindingMode.TwoWay));
            commentsEditor.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsCommentsEnabled"));

            commentsLayout.InputView = commentsEditor;
            commentsContainer.Content = commentsLayout;
            Place(contentGrid, commentsContainer, 21, 1);

            frame.Content = contentGrid;
            rootGrid.Children.Add(frame);

            Content = rootGrid;
        }
    }
}
