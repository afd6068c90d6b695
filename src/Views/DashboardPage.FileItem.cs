/*
 * Builds in code the card shown for each file on the dashboard: a white rounded frame whose border
 * colour, tap command and texts all come from bindings, so one template serves every item through
 * its BindingContext. CreateFileItemView nests grids: an outer margin grid holds a four-row
 * content grid, which holds route, date, country and city grids. The static helpers build the
 * grids, icons, dashed lines and labels, each setting its Grid column before returning. The
 * helpers share the two static colours declared below.
 */
using FFImageLoading.Forms;
using SollaRia.Models;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Utils.i18n;
using SollaRia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    public partial class DashboardPage : ContentPage
    {
        /// <summary>
        /// TextColor is applied to every label made by CreateLabel, and RouteLineColor to the
        /// dashed route segments.
        /// </summary>
        private static readonly Color TextColor = Color.FromHex("#1A1A1A");
        private static readonly Color RouteLineColor = Color.FromHex("#5B5E62");

        // Card shown for each file in the dashboard list.
        private View CreateFileItemView()
        {
            var card = new Frame
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 20,
                Padding = new Thickness(0),
                HasShadow = false
            };
            // The border colour comes from the item's own BorderColor property, so each card can
            // have a different outline.
            card.SetBinding(Frame.BorderColorProperty, "BorderColor");

            var tap = new TapGestureRecognizer();
            // The source is the page, so the path runs through the page's BindingContext rather
            // than the item's. Without source the path would resolve against the file item. The
            // "." parameter then hands the tapped item itself to the command.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTapFileCommand", source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            card.GestureRecognizers.Add(tap);

            // Rows are 10, 78 and 25 units tall, and columns are a 21-unit left margin, a star
            // content column, a zero-width column and a 46-unit right column. The content grid is
            // placed at row 1, column 1.
            var outerGrid = CreateGrid();
            outerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
            outerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(78) });
            outerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(21) });
            outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0) });
            outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(46) });

            var contentGrid = CreateGrid();
            Grid.SetRow(contentGrid, 1);
            Grid.SetColumn(contentGrid, 1);
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(37) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(27) });

            // Route: origin dot, dashed line, plane, dashed line, destination dot
            var routeGrid = CreateGrid();
            Grid.SetRow(routeGrid, 0);
            // A negative entry marks a star column, giving 9, 9, *, 12, 21, 12, *, 9, 9. Icons go
            // in columns 0, 4 and 8 and dashed lines in columns 2 and 6. The two star columns
            // split the leftover width equally, so the plane stays centred between the dots.
            foreach (var width in new[] { 9.0, 9.0, -1.0, 12.0, 21.0, 12.0, -1.0, 9.0, 9.0 })
            {
                routeGrid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = width < 0 ? GridLength.Star : new GridLength(width)
                });
            }
            routeGrid.Children.Add(CreateIcon("ellipse", 11, 0));
            routeGrid.Children.Add(CreateDashedLine(2));
            routeGrid.Children.Add(CreateIcon("plane", 15, 4));
            routeGrid.Children.Add(CreateDashedLine(6));
            routeGrid.Children.Add(CreateIcon("ellipse", 11, 8));
            contentGrid.Children.Add(routeGrid);

            var dateGrid = CreateGrid();
            Grid.SetRow(dateGrid, 1);
            // The 100-unit left margin shifts the date away from the card's left edge.
            dateGrid.Margin = new Thickness(100, 0, 0, 0);
            dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The day and month are zero-padded. For example, day 5 of month 3 renders as "05/03/"
            // followed by the four-digit year.
            var dateLabel = CreateLabel(new Binding("FileDate", stringFormat: "{0:dd/MM/yyyy}"), 13, LayoutOptions.StartAndExpand, 0);
            dateLabel.Opacity = 0.57;
            dateGrid.Children.Add(dateLabel);
            contentGrid.Children.Add(dateGrid);

            var countryGrid = CreateGrid();
            Grid.SetRow(countryGrid, 2);
            countryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            countryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The two equal star columns split the row in half. The departure country hugs the
            // left edge in column 0, and the arrival country hugs the right edge in column 1.
            var departureCountryLabel = CreateLabel(new Binding("PaysDepart"), 30, LayoutOptions.StartAndExpand, 0);
            departureCountryLabel.FontAttributes = FontAttributes.Bold;
            countryGrid.Children.Add(departureCountryLabel);
            var arrivalCountryLabel = CreateLabel(new Binding("PaysArrive"), 30, LayoutOptions.EndAndExpand, 1);
            arrivalCountryLabel.FontAttributes = FontAttributes.Bold;
            countryGrid.Children.Add(arrivalCountryLabel);
            contentGrid.Children.Add(countryGrid);

            var cityGrid = CreateGrid();
            Grid.SetRow(cityGrid, 3);
            cityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var departureCityLabel = CreateLabel(new Binding("FAMS_CH_VILLE_DEPART"), 13, LayoutOptions.StartAndExpand, 0);
            departureCityLabel.Opacity = 0.57;
            cityGrid.Children.Add(departureCityLabel);
            var destinationCityLabel = CreateLabel(new Binding("FAMS_CH_VILLE_DESTINATION"), 13, LayoutOptions.EndAndExpand, 1);
            destinationCityLabel.Opacity = 0.57;
            cityGrid.Children.Add(destinationCityLabel);
            contentGrid.Children.Add(cityGrid);

            outerGrid.Children.Add(contentGrid);
            card.Content = outerGrid;
            return card;
        }

        /// <summary>
        /// Spacing is zeroed so the fixed column widths above are the exact sizes. Default spacing
        /// would add gaps between the route pieces.
        /// </summary>
        private static Grid CreateGrid()
        {
            return new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
        }

        /// <summary>
        /// The size sets both width and height, and AspectFit keeps the image proportions inside
        /// that square. The source string becomes an ImageSource through the implicit conversion.
        /// </summary>
        private static CachedImage CreateIcon(string source, double size, int column)
        {
            var icon = new CachedImage
            {
                HeightRequest = size,
                WidthRequest = size,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit,
                Source = source
            };
            Grid.SetColumn(icon, column);
            return icon;
        }

        /// <summary>
        /// The line is a one-unit-tall PancakeView whose border is drawn dashed. The "3, 3" string
        /// is parsed by the library's type converter into the dash pattern, so changing the string
        /// changes the dash and gap lengths.
        /// </summary>
        private static View CreateDashedLine(int column)
        {
            var line = new Xamarin.Forms.PancakeView.PancakeView
            {
                HeightRequest = 1,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                Opacity = 0.54,
                Border = new Xamarin.Forms.PancakeView.Border
                {
                    Color = RouteLineColor,
                    DashPattern = (Xamarin.Forms.PancakeView.DashPattern)new Xamarin.Forms.PancakeView.DashPatternTypeConverter().ConvertFromInvariantString("3, 3"),
                    Thickness = 1
                }
            };
            Grid.SetColumn(line, column);
            return line;
        }

        /// <summary>
        /// The caller supplies the binding, the font size, the horizontal alignment and the column.
        /// The row comes from whichever grid the label is added to.
        /// </summary>
        private static Label CreateLabel(BindingBase textBinding, double fontSize, LayoutOptions horizontalOptions, int column)
        {
            var label = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = horizontalOptions,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = fontSize,
                TextColor = TextColor
            };
            // The binding resolves against the BindingContext the label inherits from the card,
            // which is the file item.
            label.SetBinding(Label.TextProperty, textBinding);
            Grid.SetColumn(label, column);
            return label;
        }
    }
}
