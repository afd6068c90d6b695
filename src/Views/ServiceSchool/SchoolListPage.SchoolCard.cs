/*
 * Builds the view shown for each school in the list: a date column, a round status marker over a
 * faint vertical line, and a white rounded card with the name, address and a two-action bar.
 * Initialize gives the list view's ItemTemplate a factory, so the view tree is built only when the
 * list asks for an item view. Every text, colour and visibility binding without an explicit source
 * resolves against that item. The two action taps instead read commands from the BindingContext of
 * this.schoolListPage and pass the tapped item as parameter.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using SollaRia.Utils.i18n;
using SollaRia.ViewModels.ServiceSchool;
using Syncfusion.ListView.XForms;
using PancakeView = Xamarin.Forms.PancakeView.PancakeView;
using Border = Xamarin.Forms.PancakeView.Border;
using Label = Xamarin.Forms.Label;
using CachedImage = FFImageLoading.Forms.CachedImage;
using Grid = Xamarin.Forms.Grid;
using CornerRadius = Xamarin.Forms.CornerRadius;

namespace SollaRia.Views
{
    /// <summary>
    /// Xaml Cs Page for the SchoolListPage
    /// </summary>
    public partial class SchoolListPage : ContentPage, SchoolListViewModel.IHasSfListView
    {
        // Builds the card shown for each school of the list.
        private void Initialize()
        {
            // The lambda runs each time the list needs a new item view, not once here, so every
            // card gets its own controls and bindings. The string binding paths below resolve
            // against the BindingContext that each card receives from the list.
            this.schoolSfListView.ItemTemplate = new DataTemplate(() =>
            {
                // Five columns from left to right: 72 for the date, an 8 gap, 12 for the status
                // marker, a 4 gap, and the rest for the card. There is one implicit row, so all
                // parts share the height of the tallest part, the card.
                var mainGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength (72)},
                        new ColumnDefinition { Width = new GridLength (8)},
                        new ColumnDefinition { Width = new GridLength (12)},
                        new ColumnDefinition { Width = new GridLength (4)},
                        new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star)},
                    }
                };

                // Start date and time
                var dateGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(8) },
                        new RowDefinition { Height = new GridLength(18) },
                        new RowDefinition { Height = new GridLength(24) }
                    }
                };

                // TailTruncation keeps the day on one line and cuts it with an ellipsis if it is
                // wider than the 72-wide column.
                var dayLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontFamily = "RobotoRegular",
                    FontSize = 14,
                    TextColor = Color.FromHex("#1A1A1A"),
                };
                // Shows the day and abbreviated month of the start value. A start of 5 March at
                // 14:30 gives "05 Mar", with the month text following the current culture. The
                // time label below renders "14:30" from the same value with the 24-hour HH
                // pattern.
                dayLabel.SetBinding(Label.TextProperty, "FIT_DT_DEBUT_dtoffset", stringFormat: "{0:dd MMM}");
                // Only the day is tied to the item's IsDateVisible. The time label keeps its own
                // visibility, so the time always shows.
                dayLabel.SetBinding(VisualElement.IsVisibleProperty, "IsDateVisible");
                dateGrid.Children.Add(dayLabel, 0, 0);

                // End alignment pushes the time to the right edge of the 72-wide column, and the
                // 0.54 opacity dims it against the day text.
                var timeLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    FontFamily = "RobotoRegular",
                    FontSize = 12,
                    TextColor = Color.FromHex("#1A1A1A"),
                    Opacity = 0.54,
                };
                timeLabel.SetBinding(Label.TextProperty, "FIT_DT_DEBUT_dtoffset", stringFormat: "{0:HH:mm}");
                // Row 2 is the 18-high row below the 8 gap. Row 3 adds 24 of empty space under the
                // time.
                dateGrid.Children.Add(timeLabel, 0, 2);

                // Column 0 is the 72-wide date column of the outer grid.
                mainGrid.Children.Add(dateGrid, 0, 0);

                // Status marker and timeline
                var statusGrid = new Grid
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
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                    }
                };

                var statusBorder = new Border
                {
                    Thickness = 1
                };
                // The border colour comes from the BorderColor path, and the thickness stays fixed
                // at 1.
                statusBorder.SetBinding(Border.ColorProperty, "BorderColor");

                var statusBox = new BoxView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                // The marker's fill is bound to the Status path, so the colour of the circle
                // changes from item to item.
                statusBox.SetBinding(VisualElement.BackgroundColorProperty, "Status");

                // A corner radius of 6 on a 12-wide, 12-high cell, which is half its side, rounds
                // the marker into a circle.
                var statusView = new PancakeView
                {
                    CornerRadius = new CornerRadius(6),
                    Border = statusBorder,
                    Content = statusBox
                };
                // Row 1 is the 12-high row. The 4-high row above it moves the circle down from the
                // top of the item.
                statusGrid.Children.Add(statusView, 0, 1);

                // The columns Star, 1 and Star centre a 1-wide column. A BoxView placed in the
                // middle column therefore draws a thin vertical line down the middle of the status
                // column.
                var lineGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    }
                };
                // Black at 0.2 opacity gives a faint line, and vertical FillAndExpand lets it fill
                // the whole height of its row.
                lineGrid.Children.Add(new BoxView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.FromRgb(0, 0, 0),
                    Opacity = 0.2
                }, 1, 0);
                // Row 3 is the Star row below the circle and its 8 gap, so the line starts under
                // the marker and takes all the height that is left.
                statusGrid.Children.Add(lineGrid, 0, 3);

                // Column 2 is the 12-wide marker column between the two gaps.
                mainGrid.Children.Add(statusGrid, 2, 0);

                // School card
                var cardGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(16) },
                        new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(8) },
                        new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1) },
                        new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(20) },
                        new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(16) },
                        new RowDefinition { Height = new GridLength(56) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength (20)},
                        new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star)},
                        new ColumnDefinition { Width = new GridLength (20)},
                    }
                };

                var nameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    FontFamily = "RobotoRegular",
                    FontSize = 13,
                    TextColor = Color.FromHex("#1A1A1A"),
                    Opacity = 0.87,
                };
                // The school name goes in the Auto row 1, between the two 20-wide side columns and
                // below the 16-high top padding row.
                nameLabel.SetBinding(Label.TextProperty, "TCIN_CH_NOM");
                cardGrid.Children.Add(nameLabel, 1, 1);

                // The caption is localised once, when the factory builds this card, rather than
                // bound. Its text is fixed for the life of the card.
                var addressTitleLabel = new Label
                {
                    Text = LanguageManager.SharedInstance().Localize("ACCOMMODATION_LIST_ADDRESS", null),
                    FontFamily = "RobotoRegular",
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    TextColor = Color.FromHex("#1A1A1A"),
                    Opacity = 0.54,
                };
                // Row 3 holds the caption, and row 4 is a 1-high spacer before the address in row
                // 5.
                cardGrid.Children.Add(addressTitleLabel, 1, 3);

                var addressLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    FontFamily = "RobotoRegular",
                    FontSize = 13,
                    TextColor = Color.FromHex("#1A1A1A"),
                    Opacity = 0.87,
                };
                addressLabel.SetBinding(Label.TextProperty, "CIN_CH_ADRESSE1");
                cardGrid.Children.Add(addressLabel, 1, 5);

                // Postal code and city are joined in one label as spans with a literal space
                // between them. A code of 12345 and a city value of Lyon show as "12345 Lyon".
                var postalCodeSpan = new Span
                {
                    FontFamily = "RobotoRegular",
                    FontSize = 13,
                };
                postalCodeSpan.SetBinding(Span.TextProperty, "CIN_CH_CP");
                var citySpan = new Span();
                citySpan.SetBinding(Span.TextProperty, "CIN_CH_VILLE");

                var cityLabel = new Label
                {
                    FontFamily = "RobotoRegular",
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    FontSize = 13,
                    TextColor = Color.FromHex("#1A1A1A"),
                    Opacity = 0.87,
                    FormattedText = new FormattedString
                    {
                        Spans =
                        {
                            postalCodeSpan,
                            new Span { Text = " " },
                            citySpan
                        }
                    }
                };
                // Row 6 has a fixed height of 20 rather than Auto, so this line gets that height
                // whatever its text.
                cardGrid.Children.Add(cityLabel, 1, 6);

                var extraGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1) },
                        new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) },
                        new ColumnDefinition { Width = new GridLength(10) },
                        new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) },
                        new ColumnDefinition { Width = new GridLength(35) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    }
                };
                cardGrid.Children.Add(extraGrid, 1, 7);

                // Action bar
                var actionsGrid = new Grid
                {
                    BackgroundColor = Color.FromHex("#F7F7F7"),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    }
                };

                // The command is looked up on the BindingContext of this.schoolListPage and not on
                // the card's own BindingContext. The parameter path "." passes the card's own
                // BindingContext, so one command serves every card. this.schoolListPage is read
                // when the factory runs, not when Initialize runs.
                var directionsTap = new TapGestureRecognizer();
                directionsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTapGetDirectionsCommand", source: this.schoolListPage));
                directionsTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                // Columns: 20 of padding, the label, 18 for the icon, and 20 of padding. The
                // recognizer sits on the whole grid, so a tap on the label, the icon or the
                // padding runs the command.
                var directionsGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    GestureRecognizers =
                    {
                        directionsTap
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength (20)},
                        new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star)},
                        new ColumnDefinition { Width = new GridLength (18)},
                        new ColumnDefinition { Width = new GridLength (20)},
                    }
                };
                // Start alignment keeps the localised caption on the left of the Star column, away
                // from the icon.
                directionsGrid.Children.Add(new Label
                {
                    Text = LanguageManager.SharedInstance().Localize("ACCOMMODATION_LIST_GET_DIRECTIONS", null),
                    FontFamily = "RobotoRegular",
                    FontSize = 12,
                    TextColor = Color.FromHex("#5B5E62"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Start,
                }, 1, 0);
                // The image is loaded by the name "marker", and the 18 by 18 size request matches
                // the 18-wide column.
                directionsGrid.Children.Add(new CachedImage
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    WidthRequest = 18,
                    HeightRequest = 18,
                    Aspect = Aspect.AspectFit,
                    Source = "marker"
                }, 2, 0);
                // This is the left half of the action bar. The columns Star, 1 and Star give the
                // two actions equal width on either side of a 1-wide divider.
                actionsGrid.Children.Add(directionsGrid, 0, 0);

                // A Scale of 0.65 shrinks the divider around its centre, so it draws shorter than
                // the 56-high bar and leaves a gap at the top and bottom.
                actionsGrid.Children.Add(new BoxView
                {
                    Scale = 0.65,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromHex("#BDBDBD"),
                    Opacity = 0.3
                }, 1, 0);

                // Same wiring as the directions tap but with OnTapSchoolInfoCommand, again passing
                // the card's BindingContext as the parameter.
                var infoTap = new TapGestureRecognizer();
                infoTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTapSchoolInfoCommand", source: this.schoolListPage));
                infoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var infoGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    GestureRecognizers =
                    {
                        infoTap
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength (20)},
                        new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star)},
                        new ColumnDefinition { Width = new GridLength (18)},
                        new ColumnDefinition { Width = new GridLength (20)},
                    }
                };
                infoGrid.Children.Add(new Label
                {
                    Text = LanguageManager.SharedInstance().Localize("ACCOMMODATION_LIST_MORE_INFO", null),
                    FontFamily = "RobotoRegular",
                    FontSize = 12,
                    TextColor = Color.FromHex("#5B5E62"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Start,
                }, 1, 0);
                // The info action uses the same 18 by 18 icon slot, loaded by the name "info".
                infoGrid.Children.Add(new CachedImage
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    WidthRequest = 18,
                    HeightRequest = 18,
                    Aspect = Aspect.AspectFit,
                    Source = "info"
                }, 2, 0);
                // This is the right half of the bar, in column 2 after the divider.
                actionsGrid.Children.Add(infoGrid, 2, 0);

                // This overload takes left, right, top and bottom, with exclusive ends. Columns 0
                // to 3 span all three columns, including both 20-wide margins. Rows 9 to 10 put
                // the bar in the last, 56-high row, so the bar reaches both side edges of the
                // card.
                cardGrid.Children.Add(actionsGrid, 0, 3, 9, 10);

                // Padding 0 lets the grid reach the frame's edge, so the side margins come only
                // from the 20-wide columns of cardGrid. The 20 corner radius rounds the card, and
                // the shadow is turned off.
                var frame = new Frame
                {
                    BackgroundColor = Color.FromHex("#ffffff"),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CornerRadius = 20,
                    Padding = 0,
                    Content = cardGrid,
                    HasShadow = false
                };
                // Column 4 is the Star column. The card takes all the width left after the 96
                // units of the date, gap, marker and gap columns (72 + 8 + 12 + 4).
                mainGrid.Children.Add(frame, 4, 0);

                // The outer grid is the root view that the list shows for the item.
                return mainGrid;
            });
        }
    }
}
