/*
 * Builds in code the visual tree for one row of a Syncfusion accommodation list. Each row has a
 * date column, a timeline marker with a connecting line, and a white card holding a custom
 * accommodation view above two tappable actions. LoadDataTemplate puts the row together and calls
 * CreateActionGrid once for each action. CreateActionGrid uses FindReference to search
 * parentValues for a named element, and the tap commands bind to that element. All other bindings
 * carry no Source, so they resolve against the row's own BindingContext, which is the list item.
 */
using SollaRia.ViewModels.ServiceAccommodation.Properties;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceAccommodation.Properties
{
    public partial class AccommodationListPage : ContentPage, AccommodationListViewModel.IHasSfListView
    {
        private sealed partial class AccommodationTemplate
        {
            internal AccommodationListPage root;
            /// <summary>
            /// These elements are searched in array order by FindReference. CreateActionGrid
            /// reaches this array through FindReference, and a foreach over a null array throws, so
            /// it has to be set before a row is built.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Each call creates a new control tree, so every realised row owns its controls. The
            /// five columns are 72 for the date, an 8 gap, 12 for the marker, a 4 gap and a star
            /// column for the card. The fixed widths add up to 96, so a 360-wide row leaves 264 for
            /// the card.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var itemGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(72) },
                        new ColumnDefinition { Width = new GridLength(8) },
                        new ColumnDefinition { Width = new GridLength(12) },
                        new ColumnDefinition { Width = new GridLength(4) },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                // The date column stacks the day in an auto-height row, then an 8-unit spacer,
                // then the time in an 18-unit row. A final 24-unit row stays empty.
                var dateGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = new GridLength(8) },
                        new RowDefinition { Height = new GridLength(18) },
                        new RowDefinition { Height = new GridLength(24) }
                    }
                };
                Grid.SetColumn(dateGrid, 0);

                var dayLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontFamily = "RobotoRegular",
                    FontSize = 14.0,
                    TextColor = Color.FromRgba(26, 26, 26, 255)
                };
                Grid.SetRow(dayLabel, 0);
                // The day and time labels read the same offset property with different formats:
                // "dd MMM" gives text like "05 Mar" and "HH:mm" gives 24-hour text like "14:30".
                // Only the day label's visibility is bound, so an item can hide its day while its
                // time stays shown.
                dayLabel.SetBinding(Label.TextProperty, new Binding { Path = "MVL_DT_DATE_dtoffset", StringFormat = "{0:dd MMM}" });
                dayLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding { Path = "IsDateVisible" });
                dateGrid.Children.Add(dayLabel);

                var timeLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    FontFamily = "RobotoRegular",
                    FontSize = 12.0,
                    TextColor = Color.FromRgba(26, 26, 26, 255),
                    Opacity = 0.54
                };
                // Row 2 is the 18-unit row, which leaves the 8-unit row 1 as a gap under the day.
                Grid.SetRow(timeLabel, 2);
                timeLabel.SetBinding(Label.TextProperty, new Binding { Path = "MVL_DT_DATE_dtoffset", StringFormat = "{0:HH:mm}" });
                dateGrid.Children.Add(timeLabel);

                itemGrid.Children.Add(dateGrid);

                // The timeline column has a 4-unit top offset, a 12-unit row for the marker, an
                // 8-unit gap, and a star row that stretches the line over the rest of the item's
                // height.
                var timelineGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(4) },
                        new RowDefinition { Height = new GridLength(12) },
                        new RowDefinition { Height = new GridLength(8) },
                        new RowDefinition { Height = GridLength.Star }
                    }
                };
                Grid.SetColumn(timelineGrid, 2);

                var statusBorder = new Xamarin.Forms.PancakeView.Border();
                // The outline colour and the fill colour come from two separate item properties.
                // Status is bound straight to a Color property, so its value has to be a Color or
                // something the binding can convert to one.
                statusBorder.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty, new Binding { Path = "BorderColor" });
                statusBorder.SetValue(Xamarin.Forms.PancakeView.Border.ThicknessProperty, 1);

                var statusBox = new BoxView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                statusBox.SetBinding(VisualElement.BackgroundColorProperty, new Binding { Path = "Status" });

                // The marker sits in a 12-wide column and a 12-high row, so a corner radius of 6
                // turns the 12x12 square into a circle.
                var statusView = new Xamarin.Forms.PancakeView.PancakeView
                {
                    CornerRadius = new CornerRadius(6),
                    Border = statusBorder,
                    Content = statusBox
                };
                Grid.SetRow(statusView, 1);
                timelineGrid.Children.Add(statusView);

                // A 1-unit middle column between two equal star columns centres the line. In the
                // 12-wide timeline column each side gets 5.5.
                var lineGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(1) },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                Grid.SetRow(lineGrid, 3);

                // Black at 0.2 opacity gives a faint grey line under the marker.
                var timelineLine = new BoxView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.FromRgba(0, 0, 0, 255),
                    Opacity = 0.2
                };
                Grid.SetColumn(timelineLine, 1);
                lineGrid.Children.Add(timelineLine);

                timelineGrid.Children.Add(lineGrid);
                itemGrid.Children.Add(timelineGrid);

                // Padding is zero so the grey action strip reaches the card's edges.
                var cardFrame = new Frame
                {
                    BackgroundColor = Color.FromRgba(255, 255, 255, 255),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CornerRadius = 20.0f,
                    Padding = new Thickness(0),
                    HasShadow = false
                };
                Grid.SetColumn(cardFrame, 4);

                // The top row sizes to the accommodation view and the bottom row is a fixed
                // 56-unit action strip. The 20-unit side columns inset only the content above.
                var cardGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = new GridLength(56) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(20) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(20) }
                    }
                };

                // No bindings are set on this view, so it works from the BindingContext it
                // inherits from the row.
                var accommodationView = new CustomViews.CustomAccommodationView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(accommodationView, 0);
                Grid.SetColumn(accommodationView, 1);
                cardGrid.Children.Add(accommodationView);

                var actionsGrid = new Grid
                {
                    BackgroundColor = Color.FromRgba(247, 247, 247, 255),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(1) },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                Grid.SetRow(actionsGrid, 1);
                Grid.SetColumn(actionsGrid, 0);
                // Spanning all three columns lets the action strip run the full card width and
                // ignore the 20-unit insets.
                Grid.SetColumnSpan(actionsGrid, 3);

                // The command path starts with BindingContext because the binding source is the
                // named element itself. The path therefore reaches the command on that element's
                // binding context, not on the row item.
                var directionsGrid = CreateActionGrid("ACCOMMODATION_LIST_GET_DIRECTIONS", "marker", "BindingContext.OnTapGetDirectionsCommand");
                Grid.SetColumn(directionsGrid, 0);
                actionsGrid.Children.Add(directionsGrid);

                // The separator fills the 1-unit middle column. Scale 0.65 shrinks it around its
                // centre, so it covers about 65% of the strip height.
                var actionsSeparator = new BoxView
                {
                    Scale = 0.65,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromRgba(189, 189, 189, 255),
                    Opacity = 0.3
                };
                Grid.SetColumn(actionsSeparator, 1);
                actionsGrid.Children.Add(actionsSeparator);

                var moreInfoGrid = CreateActionGrid("ACCOMMODATION_LIST_MORE_INFO", "info", "BindingContext.OnTapMoreInfoCommand");
                Grid.SetColumn(moreInfoGrid, 2);
                actionsGrid.Children.Add(moreInfoGrid);

                cardGrid.Children.Add(actionsGrid);
                cardFrame.Content = cardGrid;
                itemGrid.Children.Add(cardFrame);

                return itemGrid;
            }

            /// <summary>
            /// Each action's columns are 20 padding, a star column for the label, 18 for the icon
            /// and 20 padding. The recognizer is attached to the whole grid, so a tap anywhere in
            /// that cell triggers the command.
            /// </summary>
            private Grid CreateActionGrid(string textKey, string iconSource, string commandPath)
            {
                var actionGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(20) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(18) },
                        new ColumnDefinition { Width = new GridLength(20) }
                    }
                };

                var tapGesture = new TapGestureRecognizer();
                // The command comes from the element found by name, while the parameter path "."
                // resolves against the row's BindingContext. The command therefore receives the
                // tapped item itself.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding
                {
                    Source = FindReference("accommmodationListPage"),
                    Path = commandPath
                });
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Path = "." });
                actionGrid.GestureRecognizers.Add(tapGesture);

                var actionLabel = new Label
                {
                    Text = (string)((IMarkupExtension)new Utils.i18n.TranslateExtension { Text = textKey }).ProvideValue(null),
                    FontFamily = "RobotoRegular",
                    FontSize = 12.0,
                    TextColor = Color.FromRgba(91, 94, 98, 255),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Start
                };
                Grid.SetColumn(actionLabel, 1);
                actionGrid.Children.Add(actionLabel);

                var actionIcon = new FFImageLoading.Forms.CachedImage
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    WidthRequest = 18.0,
                    HeightRequest = 18.0,
                    Aspect = Aspect.AspectFit
                };
                // The icon name is converted with FFImageLoading's own converter, the same way a
                // string source written in markup would be turned into an image source.
                actionIcon.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(iconSource));
                Grid.SetColumn(actionIcon, 2);
                actionGrid.Children.Add(actionIcon);

                return actionGrid;
            }

            /// <summary>
            /// Returns the first match found while walking parentValues in order. Entries that are
            /// not Elements become null through the as-cast and are skipped. If no entry yields a
            /// match, the result is null.
            /// </summary>
            private object FindReference(string name)
            {
                foreach (object parent in parentValues)
                {
                    var found = (parent as Element)?.FindByName(name);
                    if (found != null)
                        return found;
                }
                return null;
            }
        }
    }
}
