/*
 * Builds the card shown for each accommodation row in code: a rounded white frame holding a
 * CustomAccommodationView above a grey bar with two tappable actions.
 * CreateAccommodationItemTemplate returns a DataTemplate whose factory builds new grids and
 * gesture recognizers each time content is created. CreateItemAction builds each action cell and
 * binds its tap command through the page member accommmodationListPage, passing the item as the
 * parameter. PreselectedAccommodationTemplate wraps the same factory so that a holder of the page
 * can produce one card's content directly.
 */
using Syncfusion.ListView.XForms;
using SollaRia.Utils;
using Xamarin.Essentials;
using SollaRia.ViewModels.ServiceAccommodation.Properties;
using Xamarin.Forms;

using SollaRia.ViewModels;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms.Xaml;
using Plugin.FirebasePushNotification;
using SollaRia.Views.CustomViews;
using SollaRia.ViewModels.ServiceAccommodation.Properties;
using FFImageLoading.Forms;
using SollaRia.Utils.i18n;

namespace SollaRia.Views.ServiceAccommodation.Properties
{
    public partial class AccommodationListPage : ContentPage, AccommodationListViewModel.IHasSfListView
    {
        /// <summary>
        /// Holds a page reference so template content can be created from outside the page. root
        /// must be assigned before LoadDataTemplate is called, or the call throws
        /// NullReferenceException.
        /// </summary>
        private sealed class PreselectedAccommodationTemplate
        {
            internal AccommodationListPage root;
            internal object[] parentValues;

            /// <summary>
            /// Builds a new DataTemplate on every call and immediately creates its content,
            /// returning the Frame that the factory produces.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateAccommodationItemTemplate().CreateContent();
        }

        private DataTemplate CreateAccommodationItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var contentGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0
                };
                // Row 0 sizes to the accommodation view and row 1 is fixed at 56 for the action
                // bar. Columns 0 and 2 are 20-wide gutters around the starred middle column.
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(56) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });

                var accommodationView = new CustomAccommodationView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(accommodationView, 0);
                Grid.SetColumn(accommodationView, 1);
                contentGrid.Children.Add(accommodationView);

                var actionsGrid = new Grid
                {
                    BackgroundColor = Color.FromHex("#F7F7F7"),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0
                };
                // Spanning all three columns lets the grey bar run edge to edge, while the view
                // above stays inset by the 20-wide gutters.
                Grid.SetRow(actionsGrid, 1);
                Grid.SetColumn(actionsGrid, 0);
                Grid.SetColumnSpan(actionsGrid, 3);
                // Two equal star columns split the remaining width, with a 1-wide column between
                // them for the separator. The two action cells go in columns 0 and 2.
                actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                actionsGrid.Children.Add(CreateItemAction("BindingContext.OnTapGetDirectionsCommand", "ACCOMMODATION_LIST_GET_DIRECTIONS", "marker", 0));

                // Scale 0.65 shrinks the 1-wide, 56-high line about its centre to roughly 36 high,
                // leaving gaps at the top and bottom of the bar.
                var separator = new BoxView
                {
                    Scale = 0.65,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromHex("#BDBDBD"),
                    Opacity = 0.3
                };
                Grid.SetColumn(separator, 1);
                actionsGrid.Children.Add(separator);

                actionsGrid.Children.Add(CreateItemAction("BindingContext.OnTapMoreInfoCommand", "ACCOMMODATION_LIST_MORE_INFO", "info", 2));

                contentGrid.Children.Add(actionsGrid);

                // Zero padding lets the content grid reach the frame's edges, and the corner
                // radius of 20 rounds the card.
                return new Frame
                {
                    BackgroundColor = Color.White,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CornerRadius = 20,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    Content = contentGrid
                };
            });
        }

        private Grid CreateItemAction(string commandPath, string textKey, string imageName, int column)
        {
            var actionGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetColumn(actionGrid, column);

            var tapGesture = new TapGestureRecognizer();
            // The command path is resolved on accommmodationListPage rather than on the item. This
            // lets both actions reach commands on that object's BindingContext even though the
            // cell's own context is the list item.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: this.accommmodationListPage));
            // Binding to "." passes the cell's binding context, which is the list item, as the
            // command parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            actionGrid.GestureRecognizers.Add(tapGesture);

            // The columns are 20-wide padding, a starred label, an 18-wide column that matches the
            // icon's size, and 20-wide padding.
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(18) });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });

            var label = new Label
            {
                Text = (string)((IMarkupExtension)new TranslateExtension { Text = textKey }).ProvideValue(null),
                FontFamily = "RobotoRegular",
                FontSize = 12.0,
                TextColor = Color.FromHex("#5B5E62"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(label, 1);
            actionGrid.Children.Add(label);

            var icon = new CachedImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 18,
                HeightRequest = 18,
                Aspect = Aspect.AspectFit,
                Source = Xamarin.Forms.ImageSource.FromFile(imageName)
            };
            Grid.SetColumn(icon, 2);
            actionGrid.Children.Add(icon);

            return actionGrid;
        }
    }
}
