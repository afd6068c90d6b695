/*
 * Builds the page's visual tree in code: a root grid stacks a top navigation bar, a thin separator
 * and a three-tab view, and only the first tab gets real content. That overview tab is a grid of a
 * filter row, a horizontal services strip, a status legend and a vertical departures list. Its
 * commands, item sources and visibility flags are bound by string path, so they resolve against
 * whatever BindingContext the page carries. The static helpers set each child's Grid row or column
 * before the parent grid adds it, so placement depends on those calls.
 */
using FFImageLoading.Forms;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Utils.i18n;
using SollaRia.ViewModels;
using SollaRia.Views.NavBars;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    public partial class DepartureListPage : ContentPage
    {
        /// <summary>
        /// Shared colours keep the page, overview grid, empty tabs and services frame on the same
        /// background and the tab indicator in the same accent.
        /// </summary>
        private static readonly Color PageBackgroundColor = Color.FromHex("#F2F2F2");
        private static readonly Color SeparatorColor = Color.FromHex("#BDBDBD");
        private static readonly Color AccentColor = Color.FromHex("#E94041");
        private static readonly Color TabTitleColor = Color.FromHex("#BABABA");
        private static readonly Color LabelTextColor = Color.FromHex("#5B5E62");

        /// <summary>
        /// Holds the page itself; it is also registered by this name in the page's name scope so
        /// name lookups find the page.
        /// </summary>
        private DepartureListPage immigrationListPage;
        private TopNavBar topNavBar;

        /// <summary>
        /// The fourth root row of 16 units gets no child and only leaves a gap at the bottom. The
        /// star row gives the tab view all height left after the 60-unit bar and the 1-unit
        /// separator.
        /// </summary>
        private void InitializeComponent()
        {
            immigrationListPage = this;
            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("immigrationListPage", this);

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Shell.SetNavBarIsVisible(this, false);
            BackgroundColor = PageBackgroundColor;

            topNavBar = new TopNavBar();
            Grid.SetRow(topNavBar, 0);

            var separator = CreateSeparator();
            Grid.SetRow(separator, 1);

            var tabView = new SfTabView
            {
                EnableSwiping = false,
                BackgroundColor = Color.White,
                VisibleHeaderCount = 3,
                SelectionIndicatorSettings = new SelectionIndicatorSettings
                {
                    Color = AccentColor,
                    StrokeThickness = 5
                }
            };
            Grid.SetRow(tabView, 2);
            tabView.Items.Add(CreateTabItem("DEPARTURE_LIST_OVERVIEW", CreateOverviewContent()));
            tabView.Items.Add(CreateTabItem("IMMIGRATION_LIST_CHECKLIST", CreateEmptyContent()));
            tabView.Items.Add(CreateTabItem("IMMIGRATION_LIST_MEDIA", CreateEmptyContent()));

            var rootGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 60 },
                    new RowDefinition { Height = 1 },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = 16 }
                }
            };
            rootGrid.Children.Add(topNavBar);
            rootGrid.Children.Add(separator);
            rootGrid.Children.Add(tabView);

            Content = rootGrid;
        }

        /// <summary>
        /// Lays out a 7-row by 3-column grid in which the two 20-unit outer columns act as side
        /// margins. Rows run: filter (auto), separator (1), services (auto), gap (16), legend (24),
        /// gap (16), departures (star).
        /// </summary>
        private View CreateOverviewContent()
        {
            var filterTap = new TapGestureRecognizer();
            // The recognizer sits on the whole filter grid, so a tap anywhere in it, padding
            // included, runs the bound command.
            filterTap.SetBinding(TapGestureRecognizer.CommandProperty, "OnTapFilterCommand");

            var filterLabel = new Label
            {
                Text = Translate("DEPARTURE_LIST_FILTER"),
                TextTransform = TextTransform.Uppercase,
                FontFamily = "RobotoRegular",
                FontSize = 10,
                TextColor = LabelTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(filterLabel, 0);

            // The label takes the star column, column 1 is a fixed 16-unit gap, and column 2 is 20
            // units wide for the icons.
            var filterGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(0, 12),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 16 },
                    new ColumnDefinition { Width = 20 }
                }
            };
            Grid.SetRow(filterGrid, 0);
            Grid.SetColumn(filterGrid, 1);
            filterGrid.GestureRecognizers.Add(filterTap);
            filterGrid.Children.Add(filterLabel);
            // Both icons share column 2 and overlap. Their separate visibility flags decide which
            // one shows, and if both flags are true both are drawn on top of each other.
            filterGrid.Children.Add(CreateFilterIcon("filter", "IsFilterIconVisible"));
            filterGrid.Children.Add(CreateFilterIcon("close", "IsCloseIconVisible"));

            // Gets no height of its own and takes the 1-unit row it is placed in.
            var filterSeparator = CreateSeparator();
            Grid.SetRow(filterSeparator, 1);
            Grid.SetColumn(filterSeparator, 1);

            var servicesView = new CollectionView
            {
                HeightRequest = 120,
                SelectionMode = Xamarin.Forms.SelectionMode.None,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 12 },
                ItemTemplate = new DataTemplate(LoadServiceItemTemplate)
            };
            // Item views come from LoadServiceItemTemplate, and the strip's height is fixed at 120
            // whatever the templates request.
            servicesView.SetBinding(ItemsView.ItemsSourceProperty, "AllServices");

            // With 16 units on the left and none on the right, the horizontal strip runs to the
            // frame's right edge.
            var servicesFrame = new Frame
            {
                BackgroundColor = PageBackgroundColor,
                Padding = new Thickness(16, 16, 0, 16),
                HasShadow = Device.RuntimePlatform == Device.Android,
                Content = servicesView
            };
            // Bound to the same flag as the close icon, so the services strip shows exactly when
            // the close icon does. Spanning all three columns lets it ignore the side margins.
            servicesFrame.SetBinding(VisualElement.IsVisibleProperty, "IsCloseIconVisible");
            Grid.SetRow(servicesFrame, 2);
            Grid.SetColumn(servicesFrame, 0);
            Grid.SetColumnSpan(servicesFrame, 3);

            // The star columns at both ends split the spare width evenly, which centres the two
            // icon-label pairs. Icons sit in columns 1 and 5 with 20-unit widths, labels in the
            // auto columns 3 and 7, separated by 8-unit gaps and a 32-unit gap between pairs.
            var legendGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 20 },
                    new ColumnDefinition { Width = 8 },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = 32 },
                    new ColumnDefinition { Width = 20 },
                    new ColumnDefinition { Width = 8 },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(legendGrid, 4);
            Grid.SetColumn(legendGrid, 1);
            legendGrid.Children.Add(CreateLegendIcon("completed", 1));
            legendGrid.Children.Add(CreateLegendLabel("DEPARTURE_LIST_COMPLETED", 3));
            legendGrid.Children.Add(CreateLegendIcon("pending", 5));
            legendGrid.Children.Add(CreateLegendLabel("DEPARTURE_LIST_SCHEDULED", 7));

            var departuresView = new CollectionView
            {
                SelectionMode = Xamarin.Forms.SelectionMode.None,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 20 },
                ItemTemplate = new DataTemplate(LoadDepartureItemTemplate)
            };
            departuresView.SetBinding(ItemsView.ItemsSourceProperty, "AllDepartures");
            // Row 6 is the only star row, so the departures list gets whatever height the rows
            // above leave.
            Grid.SetRow(departuresView, 6);
            Grid.SetColumn(departuresView, 1);

            var overviewGrid = new Grid
            {
                BackgroundColor = PageBackgroundColor,
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 1 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 16 },
                    new RowDefinition { Height = 24 },
                    new RowDefinition { Height = 16 },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 20 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 20 }
                }
            };
            overviewGrid.Children.Add(filterGrid);
            overviewGrid.Children.Add(filterSeparator);
            overviewGrid.Children.Add(servicesFrame);
            overviewGrid.Children.Add(legendGrid);
            overviewGrid.Children.Add(departuresView);

            return overviewGrid;
        }

        /// <summary>
        /// Plain background grid used as the content of the checklist and media tabs.
        /// </summary>
        private static View CreateEmptyContent()
        {
            return new Grid
            {
                BackgroundColor = PageBackgroundColor,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
        }

        /// <summary>
        /// Each tab's title is resolved once, when the tab is built, through Translate.
        /// </summary>
        private static SfTabItem CreateTabItem(string titleKey, View content)
        {
            return new SfTabItem
            {
                TitleFontFamily = "RobotoRegular",
                TitleFontSize = 10,
                TitleFontColor = TabTitleColor,
                Title = Translate(titleKey),
                SelectionColor = AccentColor,
                Content = content
            };
        }

        /// <summary>
        /// Sets no size, so its thickness comes from the 1-unit grid row it is placed in. The 0.3
        /// opacity softens the grey.
        /// </summary>
        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                BackgroundColor = SeparatorColor,
                Opacity = 0.3
            };
        }

        /// <summary>
        /// Always places the icon in column 2 of the filter grid. The visibility path is bound
        /// against the inherited BindingContext.
        /// </summary>
        private static CachedImage CreateFilterIcon(string source, string visibilityPath)
        {
            var icon = new CachedImage
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 20,
                Aspect = Aspect.AspectFit,
                Source = source
            };
            icon.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            Grid.SetColumn(icon, 2);
            return icon;
        }

        /// <summary>
        /// The caller picks the legend grid column, which must be one of the 20-unit icon columns
        /// for the 20x20 size to fit.
        /// </summary>
        private static CachedImage CreateLegendIcon(string source, int column)
        {
            var icon = new CachedImage
            {
                HeightRequest = 20,
                WidthRequest = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit,
                Source = source
            };
            Grid.SetColumn(icon, column);
            return icon;
        }

        /// <summary>
        /// Text is translated once and drawn uppercase at reduced opacity.
        /// </summary>
        private static Label CreateLegendLabel(string textKey, int column)
        {
            var label = new Label
            {
                Text = Translate(textKey),
                TextTransform = TextTransform.Uppercase,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "RobotoRegular",
                FontSize = 10,
                TextColor = LabelTextColor,
                Opacity = 0.54
            };
            Grid.SetColumn(label, column);
            return label;
        }

        private static string Translate(string key)
        {
            // Calls the XAML translate extension from code, passing null as its service provider.
            // The object result is cast to string, so any other type would throw
            // InvalidCastException.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
