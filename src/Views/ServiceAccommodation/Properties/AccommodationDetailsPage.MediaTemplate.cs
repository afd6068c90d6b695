/*
 * Builds the item template for a media list on the accommodation details page, turning each item
 * into a rounded white card with a media area, a title label and a description label. The media
 * area is one grid cell shared by a play icon for video items and a cached image for photo items,
 * chosen by the item's IsVideo and IsPhoto values. Tapping the play icon runs a command from the
 * page's own binding context, passing the tapped item.
 */
using SollaRia.Views.NavBars;
using SollaRia.ViewModels.ServiceAccommodation.Properties;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceAccommodation.Properties
{
    public partial class AccommodationDetailsPage : ContentPage
    {

        private DataTemplate LoadDataTemplate()
        {
            // The factory runs once for each view the template creates, so every item gets its own
            // controls.
            return new DataTemplate(() =>
            {
                // Rows 1 and 3 are fixed 8-unit gaps between the media, title and description
                // rows. Columns 0 and 2 are 16-unit side margins, so all content sits in column 1.
                Grid grid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = new GridLength(8) },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = new GridLength(8) },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(16) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(16) }
                    }
                };

                FFImageLoading.Svg.Forms.SvgCachedImage svgImg = new FFImageLoading.Svg.Forms.SvgCachedImage
                {
                    BackgroundColor = Color.Black,
                    Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://SollaRia.Resources.play.svg"),
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 70,
                    VerticalOptions = LayoutOptions.Center
                };
                // The icon and the photo share row 0, column 1, so the bound visibility flags
                // decide which one shows.
                Grid.SetColumn(svgImg, 1);
                Grid.SetRow(svgImg, 0);
                svgImg.SetBinding(VisualElement.IsVisibleProperty, "IsVideo");

                TapGestureRecognizer tapVideo = new TapGestureRecognizer();
                // The source is the page, not the item, so the command path is resolved against
                // the page's binding context.
                tapVideo.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTapVideoCommand", source: this));
                // The "." path passes the item's own binding context, which is the tapped media
                // item, as the command parameter.
                tapVideo.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                svgImg.GestureRecognizers.Add(tapVideo);


                FFImageLoading.Forms.CachedImage img = new FFImageLoading.Forms.CachedImage
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 192
                };
                Grid.SetColumn(img, 1);
                Grid.SetRow(img, 0);
                img.SetBinding(VisualElement.IsVisibleProperty, "IsPhoto");
                img.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "VLC_CH_IMAGE");

                Label lblTitre = new Label
                {
                    FontFamily = "RobotoRegular",
                    FontSize = 16.0,
                    TextColor = Color.FromRgba(0.35686275362968445, 0.3686274588108063, 0.3843137323856354, 1.0)
                };
                Grid.SetColumn(lblTitre, 1);
                Grid.SetRow(lblTitre, 2);
                lblTitre.SetBinding(Label.TextProperty, "VLC_CH_TITRE");

                Label lblDesc = new Label
                {
                    FontFamily = "RobotoRegular",
                    FontSize = 13.0,
                    Opacity = 0.87,
                    TextColor = Color.FromRgba(0.10196078568696976, 0.10196078568696976, 0.10196078568696976, 1.0)
                };
                Grid.SetColumn(lblDesc, 1);
                Grid.SetRow(lblDesc, 4);
                lblDesc.SetBinding(Label.TextProperty, "VLC_CH_TXT");

                grid.Children.Add(svgImg);
                // The photo is added after the icon, so it draws on top if both flags are true.
                grid.Children.Add(img);
                grid.Children.Add(lblTitre);
                grid.Children.Add(lblDesc);

                // Zero padding together with IsClippedToBounds lets the image reach the card edges
                // while being cut to the 20-unit rounded corners.
                return new Frame
                {
                    BackgroundColor = Color.FromRgba(1.0, 1.0, 1.0, 1.0),
                    CornerRadius = 20,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    IsClippedToBounds = true,
                    Content = grid
                };
            });
        }

    }
}
