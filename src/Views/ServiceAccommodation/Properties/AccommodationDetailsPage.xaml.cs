/*
 * Builds the accommodation details page in code, with a top nav bar, a thin separator and a
 * two-tab view that fills the rest of the screen. InitializeComponent assembles the root grid and
 * calls CreateOverviewTab and CreateMediaTab. The overview tab nests a white card whose figures
 * row and actions bar come from CreateFiguresGrid and CreateActionsGrid. The static helpers shared
 * by all of these make styled labels, translate resource keys and turn strings into image sources.
 * Displayed values, visibility flags and tap commands come from bindings such as
 * "Accommodation.FirstImg", "AllMedias" and "OnTapMoreInfoCommand", which resolve against the
 * page's binding context.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using SollaRia.Utils.i18n;
using SollaRia.Views.NavBars;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceAccommodation.Properties
{
    public partial class AccommodationDetailsPage : ContentPage
    {
        /// <summary>
        /// Font family used by the tab titles, header and value labels, the postcode span and the
        /// action titles.
        /// </summary>
        private const string FontFamilyName = "RobotoRegular";

        /// <summary>
        /// Grey used behind the page, the overview scroll content and the media grid, so the white
        /// tab strip and card stand out against it.
        /// </summary>
        private static readonly Color PageBackgroundColor = Color.FromRgb(242, 242, 242);
        /// <summary>
        /// Line colour, always drawn at opacity 0.3, for the separator under the nav bar and the
        /// divider between the two actions.
        /// </summary>
        private static readonly Color SeparatorColor = Color.FromRgb(189, 189, 189);
        /// <summary>
        /// Accent colour for the tab selection indicator and the selected tab title.
        /// </summary>
        private static readonly Color AccentColor = Color.FromRgb(233, 64, 65);
        private static readonly Color TabTitleColor = Color.FromRgb(186, 186, 186);
        private static readonly Color TextDarkColor = Color.FromRgb(26, 26, 26);
        /// <summary>
        /// Smaller grey colour for the "m2" and currency unit spans that follow the area and price
        /// values.
        /// </summary>
        private static readonly Color UnitColor = Color.FromRgb(125, 127, 130);
        private static readonly Color ActionTextColor = Color.FromRgb(91, 94, 98);

        /// <summary>
        /// Reference to the page itself, used as the explicit source of the video tap binding in
        /// CreateOverviewTab.
        /// </summary>
        private AccommodationDetailsPage accommodationDetailsPage;
        private TopNavBar topNavBar;

        /// <summary>
        /// Creates the whole visual tree and assigns it to Content. The self-reference is set first
        /// because CreateOverviewTab uses it as a binding source; if it were assigned after the tab
        /// calls, that binding would have a null source. The root rows are 60 for the nav bar, 1
        /// for the separator, star for the tabs and a 16-high gap at the bottom. The Shell
        /// navigation bar is hidden so that only the TopNavBar in row 0 shows, and swiping is off,
        /// so tabs change only when their headers are tapped.
        /// </summary>
        private void InitializeComponent()
        {
            accommodationDetailsPage = this;

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetValue(Shell.NavBarIsVisibleProperty, false);
            BackgroundColor = PageBackgroundColor;

            var rootGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = 1 });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = 16 });

            topNavBar = new TopNavBar
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(topNavBar, 0);
            rootGrid.Children.Add(topNavBar);

            var topSeparator = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = SeparatorColor,
                Opacity = 0.3
            };
            Grid.SetRow(topSeparator, 1);
            rootGrid.Children.Add(topSeparator);

            var tabView = new SfTabView
            {
                BackgroundColor = Color.White,
                VisibleHeaderCount = 3,
                EnableSwiping = false,
                SelectionIndicatorSettings = new SelectionIndicatorSettings
                {
                    Color = AccentColor,
                    StrokeThickness = 5
                }
            };
            Grid.SetRow(tabView, 2);

            tabView.Items.Add(CreateOverviewTab());
            tabView.Items.Add(CreateMediaTab());

            rootGrid.Children.Add(tabView);
            Content = rootGrid;
        }

        /// <summary>
        /// Builds the overview tab as a scroll view that holds outerGrid. outerGrid has 20-wide
        /// side margins and places the white card in row 1, column 1. The card's detailsGrid
        /// carries the media preview, the address, the city, the figures and the actions bar, and
        /// each child's row index must match the row definitions added below.
        /// </summary>
        private SfTabItem CreateOverviewTab()
        {
            var overviewTab = new SfTabItem
            {
                TitleFontFamily = FontFamilyName,
                TitleFontSize = 10.0,
                TitleFontColor = TabTitleColor,
                Title = Translate("ACCOMMODATION_DETAILS_OVERVIEW"),
                SelectionColor = AccentColor
            };

            // The scroll view lets the card grow taller than the tab area, and its scroll bars are
            // hidden in both directions.
            var scrollView = new ScrollView
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };

            var outerGrid = new Grid
            {
                BackgroundColor = PageBackgroundColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            outerGrid.RowDefinitions.Add(new RowDefinition { Height = 24 });
            outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            outerGrid.RowDefinitions.Add(new RowDefinition { Height = 20 });
            outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            outerGrid.RowDefinitions.Add(new RowDefinition { Height = 16 });
            outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });
            outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });

            // With zero padding, the detailsGrid rows and columns alone set the inner spacing. The
            // shadow is turned on only when the runtime platform is Android.
            var frame = new Frame
            {
                BackgroundColor = Color.White,
                CornerRadius = 20f,
                Padding = new Thickness(0),
                HasShadow = Device.RuntimePlatform == Device.Android
            };
            Grid.SetRow(frame, 1);
            Grid.SetColumn(frame, 1);

            var detailsGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            // Row map: 0 is top padding, 1 is the 180-high media cell, 3 is the address header, 5
            // is the address, 7 is the postcode and city, 9 is the figures grid and 11 is the
            // 56-high actions bar. The rows between them are fixed gaps of 16, 1 or 20.
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = 20 });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = 180 });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = 16 });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = 1 });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = 1 });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = 20 });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = 16 });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = 56 });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });

            // PancakeView gives the 180-high media cell 10-radius rounded corners around the
            // image.
            var imageContainer = new PancakeView
            {
                CornerRadius = new CornerRadius(10)
            };
            Grid.SetRow(imageContainer, 1);
            Grid.SetColumn(imageContainer, 1);
            var firstImage = new CachedImage
            {
                Aspect = Aspect.AspectFit
            };
            // Both whether the first image shows and what it shows come from the accommodation, so
            // the cell can be empty when the flag is false.
            firstImage.SetBinding(IsVisibleProperty, "Accommodation.IsFirstImageVisible");
            firstImage.SetBinding(CachedImage.SourceProperty, "Accommodation.FirstImg");
            imageContainer.Content = firstImage;
            detailsGrid.Children.Add(imageContainer);

            // The play icon shares row 1, column 1 with the image and is added after it, so it is
            // drawn on top. Its visibility is bound to its own flag, independent of the image's
            // flag.
            var playImage = new SvgCachedImage
            {
                BackgroundColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 70,
                Aspect = Aspect.AspectFit,
                Source = ImageFrom("resource://SollaRia.Resources.play.svg")
            };
            playImage.SetBinding(IsVisibleProperty, "Accommodation.IsFirstVideoVisible");
            Grid.SetRow(playImage, 1);
            Grid.SetColumn(playImage, 1);
            var videoTap = new TapGestureRecognizer();
            // The command is looked up through the page ("BindingContext.OnTapVideoCommand" with
            // the page as source). The parameter, Accommodation.FirstVideo, resolves through the
            // play image's inherited context, so the tap passes that video to the page-level
            // command.
            videoTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTapVideoCommand", source: accommodationDetailsPage));
            videoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Accommodation.FirstVideo");
            playImage.GestureRecognizers.Add(videoTap);
            detailsGrid.Children.Add(playImage);

            // The header goes in row 3 and the bound address value in row 5, separated by the
            // 1-high row 4.
            var addressHeader = CreateHeaderLabel("ACCOMMODATION_DETAILS_ADDRESS");
            Grid.SetRow(addressHeader, 3);
            Grid.SetColumn(addressHeader, 1);
            detailsGrid.Children.Add(addressHeader);

            var addressLabel = CreateValueLabel();
            addressLabel.SetBinding(Label.TextProperty, "Accommodation.MVL_CH_ADRESSE1");
            Grid.SetRow(addressLabel, 5);
            Grid.SetColumn(addressLabel, 1);
            detailsGrid.Children.Add(addressLabel);

            var cityLabel = CreateValueLabel();
            Grid.SetRow(cityLabel, 7);
            Grid.SetColumn(cityLabel, 1);
            // The city line is a formatted string of postcode span, literal space and city span,
            // so a postcode "75001" and a city "Paris" display as "75001 Paris" in a single label.
            var postCodeSpan = new Span
            {
                FontFamily = FontFamilyName,
                FontSize = 16.0
            };
            postCodeSpan.SetBinding(Span.TextProperty, "Accommodation.MVL_CH_CP");
            var citySpan = new Span();
            citySpan.SetBinding(Span.TextProperty, "Accommodation.MVL_CH_VILLE");
            var cityText = new FormattedString();
            cityText.Spans.Add(postCodeSpan);
            cityText.Spans.Add(new Span { Text = " " });
            cityText.Spans.Add(citySpan);
            cityLabel.FormattedText = cityText;
            detailsGrid.Children.Add(cityLabel);

            // Both helper grids set their own row (9 and 11) and column before returning, so the
            // order in which they are added does not affect where they appear.
            detailsGrid.Children.Add(CreateFiguresGrid());
            detailsGrid.Children.Add(CreateActionsGrid());

            frame.Content = detailsGrid;
            outerGrid.Children.Add(frame);
            scrollView.Content = outerGrid;
            overviewTab.Content = scrollView;
            return overviewTab;
        }

        /// <summary>
        /// Lays out three figures in Auto columns 0, 2 and 4, split by 20-wide spacer columns 1 and
        /// 3. Headers sit in row 0, values in row 2, and a 1-high row 1 lies between them. Each
        /// Auto column takes the width of its wider header or value.
        /// </summary>
        private Grid CreateFiguresGrid()
        {
            var figuresGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetRow(figuresGrid, 9);
            Grid.SetColumn(figuresGrid, 1);
            figuresGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            figuresGrid.RowDefinitions.Add(new RowDefinition { Height = 1 });
            figuresGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            figuresGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            figuresGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });
            figuresGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            figuresGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });
            figuresGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var roomsHeader = CreateHeaderLabel("ACCOMMODATION_DETAILS_ROOMS");
            Grid.SetRow(roomsHeader, 0);
            Grid.SetColumn(roomsHeader, 0);
            figuresGrid.Children.Add(roomsHeader);

            var areaHeader = CreateHeaderLabel("ACCOMMODATION_DETAILS_AREA");
            Grid.SetRow(areaHeader, 0);
            Grid.SetColumn(areaHeader, 2);
            figuresGrid.Children.Add(areaHeader);

            var priceHeader = CreateHeaderLabel("ACCOMMODATION_DETAILS_PRICE");
            Grid.SetRow(priceHeader, 0);
            Grid.SetColumn(priceHeader, 4);
            figuresGrid.Children.Add(priceHeader);

            var roomsLabel = CreateValueLabel();
            // The room count is bound straight to Text, with no unit after it, unlike area and
            // price.
            roomsLabel.SetBinding(Label.TextProperty, "Accommodation.MVL_CH_NBCHAMBRE");
            Grid.SetRow(roomsLabel, 2);
            Grid.SetColumn(roomsLabel, 0);
            figuresGrid.Children.Add(roomsLabel);

            // The area reads value, space, then "m2" in the smaller grey unit style, so a surface
            // of "45" shows as "45 m2".
            var areaLabel = CreateValueLabel();
            Grid.SetRow(areaLabel, 2);
            Grid.SetColumn(areaLabel, 2);
            var areaSpan = new Span();
            areaSpan.SetBinding(Span.TextProperty, "Accommodation.MVL_CH_SURFACE");
            var areaText = new FormattedString();
            areaText.Spans.Add(areaSpan);
            areaText.Spans.Add(new Span { Text = " " });
            areaText.Spans.Add(new Span
            {
                FontSize = 12.0,
                TextColor = UnitColor,
                Text = "m2"
            });
            areaLabel.FormattedText = areaText;
            figuresGrid.Children.Add(areaLabel);

            var priceLabel = CreateValueLabel();
            Grid.SetRow(priceLabel, 2);
            Grid.SetColumn(priceLabel, 4);
            // The price follows the same pattern as the area, but its unit is bound: a price "850"
            // with currency "EUR" shows as "850 EUR".
            var priceSpan = new Span();
            priceSpan.SetBinding(Span.TextProperty, "Accommodation.Prix");
            var currencySpan = new Span
            {
                FontSize = 12.0,
                TextColor = UnitColor
            };
            currencySpan.SetBinding(Span.TextProperty, "Accommodation.DEV_CH_DEVISE");
            var priceText = new FormattedString();
            priceText.Spans.Add(priceSpan);
            priceText.Spans.Add(new Span { Text = " " });
            priceText.Spans.Add(currencySpan);
            priceLabel.FormattedText = priceText;
            figuresGrid.Children.Add(priceLabel);

            return figuresGrid;
        }

        /// <summary>
        /// Builds the actions bar for detailsGrid row 11. It starts at column 0 and spans all 3
        /// columns, so it reaches the card's edges past the 20-wide margins. Its columns are star,
        /// 1 and star, which gives two equal halves around a 1-wide divider.
        /// </summary>
        private Grid CreateActionsGrid()
        {
            var actionsGrid = new Grid
            {
                BackgroundColor = Color.FromRgb(247, 247, 247),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetRow(actionsGrid, 11);
            Grid.SetColumn(actionsGrid, 0);
            Grid.SetColumnSpan(actionsGrid, 3);
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var directionsAction = CreateActionGrid("OnTapGetDirectionsCommand", "ACCOMMODATION_DETAILS_GET_DIRECTIONS", "marker");
            Grid.SetColumn(directionsAction, 0);
            actionsGrid.Children.Add(directionsAction);

            // Scale 0.65 shrinks the divider around its centre in both directions, so in the
            // 56-high bar it appears about 36 high rather than touching the top and bottom edges.
            var actionsSeparator = new BoxView
            {
                Scale = 0.65,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = SeparatorColor,
                Opacity = 0.3
            };
            Grid.SetColumn(actionsSeparator, 1);
            actionsGrid.Children.Add(actionsSeparator);

            var moreInfoAction = CreateActionGrid("OnTapMoreInfoCommand", "ACCOMMODATION_DETAILS_MORE_INFO", "info");
            Grid.SetColumn(moreInfoAction, 2);
            actionsGrid.Children.Add(moreInfoAction);

            return actionsGrid;
        }

        /// <summary>
        /// Builds one tappable action cell. The recognizer sits on the whole grid, so a tap on the
        /// padding, title or icon all trigger it. Its command binding uses commandPath against the
        /// grid's inherited binding context, with no explicit source and no parameter. The columns
        /// are a 20 margin, the star-width title, an 18-wide icon and a 20 margin.
        /// </summary>
        private Grid CreateActionGrid(string commandPath, string titleKey, string iconSource)
        {
            var actionGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            actionGrid.GestureRecognizers.Add(tap);
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 18 });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });

            // The title text is translated once, here, from titleKey.
            var title = new Label
            {
                Text = Translate(titleKey),
                FontFamily = FontFamilyName,
                FontSize = 12.0,
                TextColor = ActionTextColor,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(title, 1);
            actionGrid.Children.Add(title);

            // iconSource goes straight to ImageFrom, so plain names such as "marker" and "info"
            // are read by FFImageLoading's converter.
            var icon = new CachedImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 18,
                HeightRequest = 18,
                Aspect = Aspect.AspectFit,
                Source = ImageFrom(iconSource)
            };
            Grid.SetColumn(icon, 2);
            actionGrid.Children.Add(icon);

            return actionGrid;
        }

        /// <summary>
        /// Builds the media tab. The tab item's IsVisible is bound to IsMediaTabVisible, and its
        /// content is a list of AllMedias inside a grid with 20-wide side margins and a 16-high top
        /// gap.
        /// </summary>
        private SfTabItem CreateMediaTab()
        {
            var mediaTab = new SfTabItem
            {
                TitleFontFamily = FontFamilyName,
                TitleFontSize = 10.0,
                TitleFontColor = TabTitleColor,
                Title = Translate("ACCOMMODATION_DETAILS_MEDIA"),
                SelectionColor = AccentColor
            };
            mediaTab.SetBinding(SfTabItem.IsVisibleProperty, "IsMediaTabVisible");

            var mediaGrid = new Grid
            {
                BackgroundColor = PageBackgroundColor,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            mediaGrid.RowDefinitions.Add(new RowDefinition { Height = 16 });
            mediaGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mediaGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });
            mediaGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            mediaGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });

            // AutoFitMode.Height sizes each item from its content. When the collection changes,
            // all cached item templates are dropped, and several items can be selected at once.
            // Item views come from LoadDataTemplate.
            var mediaList = new SfListView
            {
                AutoFitMode = AutoFitMode.Height,
                ItemSpacing = new Thickness(8),
                ItemsSourceChangeCachingStrategy = ItemsSourceChangeCachingStrategy.RemoveAllDataTemplatesOnCollectionChanged,
                Orientation = Syncfusion.ListView.XForms.Orientation.Vertical,
                IsScrollBarVisible = false,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                ItemTemplate = LoadDataTemplate()
            };
            // Only ItemsSource is bound here; each item's look comes from the template set above.
            mediaList.SetBinding(SfListView.ItemsSourceProperty, "AllMedias");
            Grid.SetRow(mediaList, 1);
            Grid.SetColumn(mediaList, 1);
            mediaGrid.Children.Add(mediaList);

            mediaTab.Content = mediaGrid;
            return mediaTab;
        }

        /// <summary>
        /// Caption style for the address and figure headers: translated text, 12 point, dark colour
        /// at opacity 0.54, vertically centred in its cell.
        /// </summary>
        private static Label CreateHeaderLabel(string textKey)
        {
            return new Label
            {
                Text = Translate(textKey),
                FontFamily = FontFamilyName,
                FontSize = 12.0,
                TextColor = TextDarkColor,
                Opacity = 0.54,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
        }

        /// <summary>
        /// Value style, 16 point at opacity 0.87 and top-aligned. The label carries no text of its
        /// own, so each caller either binds Text or sets FormattedText.
        /// </summary>
        private static Label CreateValueLabel()
        {
            return new Label
            {
                FontFamily = FontFamilyName,
                FontSize = 16.0,
                TextColor = TextDarkColor,
                Opacity = 0.87,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start
            };
        }

        private static ImageSource ImageFrom(string source)
        {
            return (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(source);
        }

        private static string Translate(string key)
        {
            // Runs TranslateExtension directly with a null service provider and casts its result
            // to string. Each label gets a fixed string when the page is built, so these texts do
            // not change afterwards.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
