/*
 * Builds the card view shown for one service in the page's item list. The page method passes
 * itself to a nested builder, which assembles a rounded frame holding a grid with a flag image, a
 * title label and a progress row. Item values (background, title, text colour) bind to the card's
 * own binding context. The tap command is looked up on the page's binding context through a named
 * element found in the page's name scope. Progress and percentage text are fixed values, not
 * bound.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    public partial class DepartureListPage : global::Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Seeds the builder with this page as the only parent, so the name lookup below searches
        /// this page's name scope, and returns the finished frame.
        /// </summary>
        private object LoadServiceItemTemplate() => new DepartureItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate();

        private sealed partial class DepartureItemTemplate
        {
            /// <summary>
            /// Holds the objects whose name scopes are searched, in order, for the element that
            /// supplies the tap command.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Builds a new frame and its children on every call, so each item gets its own
            /// controls and bindings.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var frame = new global::Xamarin.Forms.Frame();
                // Gives the card its own name scope, so any names inside it resolve per card
                // rather than against the page.
                NameScope.SetNameScope(frame, new NameScope());
                frame.WidthRequest = 160d;
                frame.Padding = new global::Xamarin.Forms.Thickness(0d);
                // A binding with no source resolves against the frame's binding context, which is
                // the item the card shows.
                frame.SetBinding(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new Binding("BgColor"));
                frame.CornerRadius = 20f;
                frame.HasShadow = false;

                // Stays null if no parent is a bindable object or no scope holds the name, and the
                // command binding below is then created without an explicit source.
                object listPage = null;
                // The first scope that holds the name wins and the loop stops. With only the page
                // in the array, it runs once.
                foreach (var parent in parentValues)
                {
                    var scope = parent is BindableObject bindable ? NameScope.GetNameScope(bindable) : null;
                    listPage = scope?.FindByName("immigrationListPage");
                    if (listPage != null)
                        break;
                }

                var tapGestureRecognizer = new global::Xamarin.Forms.TapGestureRecognizer();
                // Reads the command from the found element's binding context rather than the item,
                // because the card's own context is the data item.
                tapGestureRecognizer.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTapServiceCommand", source: listPage));
                // The path "." passes the whole item to the command, so the handler knows which
                // card was tapped.
                tapGestureRecognizer.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tapGestureRecognizer);

                var grid = new global::Xamarin.Forms.Grid();
                grid.RowSpacing = 0d;
                grid.ColumnSpacing = 0d;
                // Rows 0, 2, 4 and 6 hold nothing and act as spacing. Content sits in row 1
                // (flag), row 3 (title, Auto height, so it grows with wrapped text) and row 5
                // (progress row).
                grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new GridLength(15) });
                grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new GridLength(30) });
                grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new GridLength(30) });
                grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new GridLength(5) });
                grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new GridLength(15) });
                grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new GridLength(7) });
                // Only column 1 holds content. With a width of 160, zero padding and zero spacing,
                // the star column gets 160 − 15 − 25 = 120.
                grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new GridLength(15) });
                grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new GridLength(25) });

                var countryFlag = new global::FFImageLoading.Forms.CachedImage();
                countryFlag.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                countryFlag.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                // The 30-by-30 request matches row 1's fixed height of 30.
                countryFlag.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 30d);
                countryFlag.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 30d);
                countryFlag.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                countryFlag.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
                countryFlag.SetValue(global::FFImageLoading.Forms.CachedImage.AspectProperty, global::Xamarin.Forms.Aspect.AspectFit);
                // Turns a fixed string into an image source through the library's converter, so
                // every card shows the same source.
                countryFlag.SetValue(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("web"));
                grid.Children.Add(countryFlag);

                var labelView = new global::Xamarin.Forms.Label();
                labelView.SetValue(global::Xamarin.Forms.Grid.RowProperty, 3);
                labelView.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                labelView.SetBinding(global::Xamarin.Forms.Label.TextProperty, new Binding("Title"));
                labelView.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "RobotoRegular");
                labelView.SetValue(global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, TextAlignment.Center);
                labelView.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, 13d);
                labelView.SetBinding(global::Xamarin.Forms.Label.TextColorProperty, new Binding("TextColor"));
                // Opacity below 1 softens the bound text colour without a second colour property.
                labelView.SetValue(global::Xamarin.Forms.VisualElement.OpacityProperty, 0.87d);
                grid.Children.Add(labelView);

                var grid1 = new global::Xamarin.Forms.Grid();
                // Row 5 is 15 high. The inner rows 6 + 3 + 6 also sum to 15, so the inner grid
                // fits exactly.
                grid1.SetValue(global::Xamarin.Forms.Grid.RowProperty, 5);
                grid1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                grid1.SetValue(global::Xamarin.Forms.Grid.RowSpacingProperty, 0d);
                grid1.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 0d);
                grid1.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new GridLength(6) });
                grid1.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new GridLength(3) });
                grid1.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new GridLength(6) });
                // The star column takes what the other two leave: 120 − 7 − 30 = 83 for the
                // progress bar.
                grid1.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = GridLength.Star });
                grid1.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new GridLength(7) });
                grid1.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new GridLength(30) });

                var progressBar = new global::Syncfusion.XForms.ProgressBar.SfLinearProgressBar();
                // Sits in the 3-high middle row, so rows 0 and 2 centre the bar vertically.
                progressBar.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                progressBar.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                // The progress value is fixed and must be kept in step with the "85" span below,
                // since neither is bound.
                progressBar.SetValue(global::Syncfusion.XForms.ProgressBar.ProgressBarBase.ProgressProperty, 85d);
                progressBar.SetValue(global::Syncfusion.XForms.ProgressBar.SfLinearProgressBar.CornerRadiusProperty, 20d);
                progressBar.SetValue(global::Syncfusion.XForms.ProgressBar.ProgressBarBase.TrackColorProperty, new global::Xamarin.Forms.Color(0.8705882430076599d, 0.8745098114013672d, 0.8784313797950745d, 1d));
                progressBar.SetValue(global::Syncfusion.XForms.ProgressBar.ProgressBarBase.ProgressColorProperty, new global::Xamarin.Forms.Color(0.9137254953384399d, 0.250980406999588d, 0.2549019753932953d, 1d));
                grid1.Children.Add(progressBar);

                var percentageTxt = new global::Xamarin.Forms.Label();
                percentageTxt.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                percentageTxt.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
                // Spans all three inner rows (15 high) in the 30-wide column, so the text centres
                // beside the bar.
                percentageTxt.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 3);
                percentageTxt.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                percentageTxt.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                percentageTxt.SetValue(global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, TextAlignment.Center);
                percentageTxt.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, 12d);
                percentageTxt.SetBinding(global::Xamarin.Forms.Label.TextColorProperty, new Binding("TextColor"));
                percentageTxt.SetValue(global::Xamarin.Forms.VisualElement.OpacityProperty, 0.54d);
                // The two spans render as one string, "85" followed by "%".
                var formattedString = new global::Xamarin.Forms.FormattedString();
                var span = new global::Xamarin.Forms.Span();
                span.SetValue(global::Xamarin.Forms.Span.TextProperty, "85");
                formattedString.Spans.Add(span);
                var span1 = new global::Xamarin.Forms.Span();
                span1.SetValue(global::Xamarin.Forms.Span.TextProperty, "%");
                formattedString.Spans.Add(span1);
                percentageTxt.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, formattedString);
                grid1.Children.Add(percentageTxt);
                // Adds the inner grid only after all its children, so it joins the outer grid
                // fully built.
                grid.Children.Add(grid1);
                // Sets the grid as the frame's content last. The frame is the single root that is
                // returned.
                frame.SetValue(global::Xamarin.Forms.ContentView.ContentProperty, grid);
                return frame;
            }
        }
    }
}
