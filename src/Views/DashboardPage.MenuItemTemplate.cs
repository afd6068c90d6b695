/*
 * Builds two Xamarin.Forms item templates for the dashboard page. Each template's factory lambda
 * creates a new view tree whenever a view for an item is needed. The menu-item template puts a
 * grid inside a rounded white frame and binds the item's Title and IconSource. The service
 * template wraps a custom block in a tappable grid that sends the tapped item to a command on the
 * page's view model.
 */
using FFImageLoading.Forms;
using SollaRia.Views.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    public partial class DashboardPage : ContentPage
    {
        #region templates
        DataTemplate CreateMenuItemTemplate()
        {
            // The factory runs once per created item view, so no label, image or frame is shared
            // between items.
            return new DataTemplate(() =>
            {
                // The fixed columns take 15 + 10 + 20 + 20 = 65 units, and the star column gets
                // the rest. For example, a 300-wide frame leaves 235 for the title.
                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = 10 },
                        new RowDefinition { Height = 33 },
                        new RowDefinition { Height = 10 }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = 15 },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = 10 },
                        new ColumnDefinition { Width = 20 },
                        new ColumnDefinition { Width = 20 }
                    }
                };

                // Tail truncation keeps a long title on one line inside the star column instead of
                // pushing into the icon column.
                var titleLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontFamily = "RobotoRegular",
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 13.0,
                    TextColor = Color.FromHex("#1A1A1A"),
                    Opacity = 0.75
                };
                titleLabel.SetBinding(Label.TextProperty, "Title");
                grid.Children.Add(titleLabel, 1, 1);

                var iconImage = new CachedImage
                {
                    HeightRequest = 22,
                    WidthRequest = 22,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Aspect = Aspect.AspectFit
                };
                iconImage.SetBinding(CachedImage.SourceProperty, "IconSource");
                // The icon sits in the first 20-wide column and is centred there at its requested
                // 22 by 22 size.
                grid.Children.Add(iconImage, 3, 1);

                var frame = new Frame
                {
                    HeightRequest = 56,
                    BackgroundColor = Color.White,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CornerRadius = 20,
                    Padding = 0,
                    HasShadow = false,
                    Content = grid
                };
                frame.GestureRecognizers.Add(new TapGestureRecognizer());

                return frame;
            });
        }

        DataTemplate CreateServiceTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The source is dashboardPage rather than the item, so the command path is
                // resolved through the page's BindingContext instead of the item's.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTapServiceCommand", source: dashboardPage));
                // The path "." passes the whole bound item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var grid = new Grid();
                grid.GestureRecognizers.Add(tapGesture);

                var block = new CustomBlock
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(block, 0);

                // The ContentView takes the grid's default row and column 0, because no attached
                // position is set on it.
                grid.Children.Add(new ContentView { Content = block });

                return grid;
            });
        }
        #endregion
    }
}
