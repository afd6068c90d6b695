/*
 * Builds, in code, the layout shown for each room group in the moves list. The layout is a
 * three-row grid. The top row holds a circular icon and a bold "Title (Currency)" heading. The
 * middle row holds a nested multi-select list of the group's rooms. The bottom 30-unit row gets no
 * child here. Every value is bound by path against the group item's binding context, so the
 * template works with whatever object the outer list assigns.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using SollaRia.ViewModels;
using Acr.UserDialogs;
using SollaRia.Services;
using Syncfusion.ListView.XForms;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;

namespace SollaRia.Views.ServiceMove
{
    public partial class MovesListPage : ContentPage, MovesListViewModel.IHasSfListView
    {
        /// <summary>
        /// Returns a new grid each call, so it can serve as a data template factory for the outer
        /// list.
        /// </summary>
        private Grid LoadRoomGroupTemplate()
        {
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            // A fixed 45-unit header, a star row that takes the remaining height for the rooms
            // list, and a fixed 30-unit footer.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            // The columns are 35 units for the icon, a 6-unit gap, and a star column for the
            // title.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var icon = new SvgCachedImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 25,
                HeightRequest = 25,
                Aspect = Aspect.AspectFit
            };
            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 0);
            // The binding path is resolved against the group item, so the SVG source comes from
            // its TPI_CH_IMAGESVG value.
            icon.SetBinding(CachedImage.SourceProperty, "TPI_CH_IMAGESVG");

            // A corner radius of 100 is far above half the 35-unit size, so the frame renders as a
            // circle and clipping keeps the icon inside it.
            var iconFrame = new Frame
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 100,
                IsClippedToBounds = true,
                HeightRequest = 35,
                WidthRequest = 35,
                BorderColor = Color.Red,
                BackgroundColor = Color.White,
                Content = icon
            };
            Grid.SetRow(iconFrame, 0);
            Grid.SetColumn(iconFrame, 0);
            grid.Children.Add(iconFrame);

            var titleSpan = new Span();
            titleSpan.SetBinding(Span.TextProperty, "Title");
            var currencySpan = new Span();
            currencySpan.SetBinding(Span.TextProperty, "Currency");

            // Literal spans wrap the bound values; for example, Title "Kitchen" and Currency "EUR"
            // display as "Kitchen (EUR)".
            var formattedTitle = new FormattedString();
            formattedTitle.Spans.Add(titleSpan);
            formattedTitle.Spans.Add(new Span { Text = " " });
            formattedTitle.Spans.Add(new Span { Text = "(" });
            formattedTitle.Spans.Add(currencySpan);
            formattedTitle.Spans.Add(new Span { Text = ")" });

            var titleLabel = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "RobotoBold",
                FontSize = 15.0,
                TextColor = Color.FromHex("#1A1A1A"),
                FormattedText = formattedTitle
            };
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 2);
            grid.Children.Add(titleLabel);

            // Each room row is created through RoomItemTemplate's LoadDataTemplate, and several
            // rooms can be selected at once.
            var roomsListView = new SfListView
            {
                ItemSize = 56,
                ItemsSourceChangeCachingStrategy = ItemsSourceChangeCachingStrategy.RecycleItems,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                AutoFitMode = AutoFitMode.DynamicHeight,
                Orientation = Syncfusion.ListView.XForms.Orientation.Vertical,
                ItemSpacing = new Thickness(8),
                IsScrollBarVisible = false,
                ItemTemplate = new DataTemplate(new RoomGroupTemplate.RoomItemTemplate().LoadDataTemplate)
            };
            Grid.SetRow(roomsListView, 1);
            Grid.SetColumn(roomsListView, 0);
            // Spanning all three columns lets the rooms use the full width under the header.
            Grid.SetColumnSpan(roomsListView, 3);
            roomsListView.SetBinding(SfListView.ItemsSourceProperty, "RoomItems", BindingMode.TwoWay);
            // The list's height request comes from the item's HeightOfFileRoomItem property rather
            // than from the star row alone.
            roomsListView.SetBinding(VisualElement.HeightRequestProperty, "HeightOfFileRoomItem", BindingMode.TwoWay);
            grid.Children.Add(roomsListView);

            return grid;
        }
    }
}
