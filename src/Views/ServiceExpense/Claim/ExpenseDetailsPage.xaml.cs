/*
 * Builds the expense details page and provides a data template for its image items. Each generated
 * item shows a rounded thumbnail bound to the item's ImagePath, with a small bin button
 * overlapping its lower-right corner. The button's visibility and tap command come from the
 * BindingContext of ExpenseDetails, not from the item, and the tapped item itself is passed to
 * that command as its parameter.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using SollaRia.CustomRenderers;
using SollaRia.Models;
using SollaRia.Utils.i18n;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Acr.UserDialogs;
using Plugin.DeviceInfo;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceExpense.Claim
{
    public partial class ExpenseDetailsPage : ContentPage
    {
        public ExpenseDetailsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A fresh Grid and child views are built each time the template creates an item, so items
        /// share no view instances.
        /// </summary>
        private DataTemplate CreateImageItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // The grid is a 3x3 layout: a star row over 15 and 10, and a 150 column beside 15
                // and 10. The image fills rows 0–1 and columns 0–1, while the button takes rows
                // 1–2 and columns 1–2, so it covers the image's last 15 units and extends 10
                // beyond it.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });

                var imageFrame = new Frame
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    CornerRadius = 15,
                    IsClippedToBounds = true,
                    BorderColor = Color.Black
                };
                Grid.SetRow(imageFrame, 0);
                Grid.SetRowSpan(imageFrame, 2);
                Grid.SetColumn(imageFrame, 0);
                Grid.SetColumnSpan(imageFrame, 2);

                var image = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // One-way binding on the item's own BindingContext, so changing ImagePath on an
                // item refreshes its thumbnail.
                image.SetBinding(CachedImage.SourceProperty, new Binding("ImagePath", BindingMode.OneWay));
                imageFrame.Content = image;
                grid.Children.Add(imageFrame);

                // With a size of 23 and a corner radius of 12 (just over half of 23), the frame
                // renders as a circle.
                var removeFrame = new Frame
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 23,
                    WidthRequest = 23,
                    CornerRadius = 12,
                    HasShadow = false,
                    BorderColor = Color.FromRgb(230, 230, 232),
                    Padding = new Thickness(3),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start
                };
                // Inside the template the BindingContext is the image item, so the page-level flag
                // is reached through ExpenseDetails's BindingContext instead.
                removeFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.CanEditData", source: ExpenseDetails));
                Grid.SetRow(removeFrame, 1);
                Grid.SetRowSpan(removeFrame, 2);
                Grid.SetColumn(removeFrame, 1);
                Grid.SetColumnSpan(removeFrame, 2);

                var removeTap = new TapGestureRecognizer();
                removeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RemoveImageCommand", source: ExpenseDetails));
                // The "." path passes the whole item, letting RemoveImageCommand tell which image
                // was tapped.
                removeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                removeFrame.GestureRecognizers.Add(removeTap);

                var binImage = new CachedImage
                {
                    Source = "bin",
                    HeightRequest = 20,
                    WidthRequest = 20,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit
                };
                removeFrame.Content = binImage;
                grid.Children.Add(removeFrame);

                return grid;
            });
        }
    }
}
