/*
 * Builds in code the visual tree for one departure row: a date and time column on the left, a
 * round status marker above a thin vertical line in the middle, and a rounded card on the right
 * holding a name, an icon and a title. Every changing value comes from a binding path resolved
 * against the row's binding context, so the tree holds no data of its own. The method is static,
 * shares no state and returns a freshly built grid on each call. Layout relies on nested grids
 * with fixed pixel rows and columns rather than on margins.
 */
using FFImageLoading.Forms;
using SollaRia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    public partial class DepartureListPage : ContentPage
    {
        /// <summary>
        /// Each call creates new controls, so any item template or list that calls it gets an
        /// independent tree per row.
        /// </summary>
        private static View LoadDepartureItemTemplate()
        {
            var grid0 = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            // Columns 0 to 3 take a fixed 52 + 8 + 12 + 8 = 80 units, and the card in column 4
            // gets whatever width remains; columns 1 and 3 stay empty as gaps.
            grid0.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(52, GridUnitType.Absolute) });
            grid0.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Absolute) });
            grid0.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Absolute) });
            grid0.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Absolute) });
            grid0.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // date and time column
            var grid1 = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            Grid.SetColumn(grid1, 0);
            grid1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Row 0 sizes to the date label, while row 1 reserves a fixed 24 units for the time
            // whether or not it is visible.
            grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(24, GridUnitType.Absolute) });

            var datelabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(0, 0, 0, 8),
                FontFamily = "RobotoRegular",
                FontSize = 14,
                TextColor = Color.FromRgb(26, 26, 26)
            };
            Grid.SetRow(datelabel, 0);
            // The format uses the current culture's abbreviated month name, so the date text
            // varies by locale.
            datelabel.SetBinding(Label.TextProperty, new Binding("Dt", stringFormat: "{0:dd MMM}"));
            // The date's visibility follows IsOn and the time's follows IsOff; nothing here keeps
            // the two exclusive, so both, one or neither can show.
            datelabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOn"));
            // Amount feeds opacity directly with no converter, so it must already be a number on
            // the 0 to 1 opacity scale.
            datelabel.SetBinding(VisualElement.OpacityProperty, new Binding("Amount"));
            grid1.Children.Add(datelabel);

            var timelabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontFamily = "RobotoRegular",
                FontSize = 13,
                TextColor = Color.FromRgb(26, 26, 26),
                Opacity = 0.54
            };
            Grid.SetRow(timelabel, 1);
            // HH is the 24-hour clock, so a value at 2:07 in the afternoon renders as 14:07.
            timelabel.SetBinding(Label.TextProperty, new Binding("Dt", stringFormat: "{0:HH:mm}"));
            timelabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOff"));
            grid1.Children.Add(timelabel);

            grid0.Children.Add(grid1);

            // status marker and vertical separator
            var grid2 = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            Grid.SetColumn(grid2, 2);
            // The rows are a 4-unit gap, a 12-unit marker, an 8-unit gap and a star row that
            // stretches the separator through the rest of the row height.
            grid2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4, GridUnitType.Absolute) });
            grid2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(12, GridUnitType.Absolute) });
            grid2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8, GridUnitType.Absolute) });
            grid2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var statusBorder = new Xamarin.Forms.PancakeView.Border { Thickness = 1 };
            statusBorder.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty, new Binding("BorderColor"));

            var statusBox = new BoxView();
            // Status is bound straight to a colour property with no converter, so the item must
            // expose it as a Color.
            statusBox.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Status"));

            // In a 12 by 12 cell, a corner radius of 6 turns the bordered marker into a circle.
            var topbattery = new Xamarin.Forms.PancakeView.PancakeView
            {
                CornerRadius = 6,
                Border = statusBorder,
                Content = statusBox
            };
            Grid.SetRow(topbattery, 1);
            grid2.Children.Add(topbattery);

            var separatorGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            Grid.SetRow(separatorGrid, 3);
            // Two equal star columns around a 1-unit column centre the line in the 12-unit cell,
            // leaving 5.5 units on each side.
            separatorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            separatorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });
            separatorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var vSepar = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Black,
                Opacity = 0.2
            };
            Grid.SetColumn(vSepar, 1);
            separatorGrid.Children.Add(vSepar);

            grid2.Children.Add(separatorGrid);
            grid0.Children.Add(grid2);

            // card
            var frame = new Frame
            {
                CornerRadius = 20.0f,
                Padding = new Thickness(0),
                HasShadow = false
            };
            Grid.SetColumn(frame, 4);
            frame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BgColor"));

            var grid3 = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            // Rows are 16 top inset, name, 8 gap, title, 16 bottom inset.
            grid3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(16, GridUnitType.Absolute) });
            grid3.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8, GridUnitType.Absolute) });
            grid3.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(16, GridUnitType.Absolute) });

            // Columns are 16 left inset, star text column, 16 gap, a 20-unit icon column and 16
            // right inset.
            grid3.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16, GridUnitType.Absolute) });
            grid3.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid3.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16, GridUnitType.Absolute) });
            grid3.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Absolute) });
            grid3.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16, GridUnitType.Absolute) });

            var authorlabel = new Label
            {
                FontFamily = "RobotoMedium",
                FontSize = 18
            };
            Grid.SetRow(authorlabel, 1);
            Grid.SetColumn(authorlabel, 1);
            authorlabel.SetBinding(Label.TextProperty, new Binding("FirstName"));
            // Name and title share the TextColor binding so they change colour together with the
            // card's BgColor.
            authorlabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
            grid3.Children.Add(authorlabel);

            var usrImg = new CachedImage
            {
                HeightRequest = 20.0,
                VerticalOptions = LayoutOptions.Start,
                Aspect = Aspect.AspectFit
            };
            Grid.SetRow(usrImg, 1);
            Grid.SetColumn(usrImg, 3);
            usrImg.SetBinding(CachedImage.SourceProperty, new Binding("IconSource"));
            grid3.Children.Add(usrImg);

            var textlabel = new Label
            {
                FontFamily = "RobotoRegular",
                FontSize = 13
            };
            Grid.SetRow(textlabel, 3);
            // The title sits only in the star column, so long text wraps before the icon column.
            Grid.SetColumn(textlabel, 1);
            textlabel.SetBinding(Label.TextProperty, new Binding("Title"));
            textlabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
            grid3.Children.Add(textlabel);

            frame.Content = grid3;
            grid0.Children.Add(frame);

            // The caller must set the binding context on this root grid or its parent for the
            // bindings to resolve.
            return grid0;
        }
    }
}
