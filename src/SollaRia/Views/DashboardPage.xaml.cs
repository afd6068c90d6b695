/*
 * Builds the dashboard view tree in code: a fixed top nav bar above a scroll view holding a
 * rounded header (route, date, countries, cities), a body with to-dos, a quality survey row and a
 * two-column services grid. Text, visibility, heights and tap commands all come from bindings, so
 * the binding context supplies data and behaviour. The files dropdown sits in the body's grid row
 * and covers it while visible.
 */
using Acr.UserDialogs;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using SollaRia.Utils.i18n;
using SollaRia.ViewModels;
using PanCardView;
using PanCardView.Extensions;
using Xamarin.Forms.PancakeView;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    public partial class DashboardPage : ContentPage
    {
        /// <summary>
        /// Assigned in InitializeComponent, so it holds the most recently built page.
        /// </summary>
        public static DashboardPage dashboardPage;
        /// <summary>
        /// Replaced each time a page is built.
        /// </summary>
        public static NavBars.TopNavBar topNavBar;

        private void InitializeComponent()
        {
            var darkTextColor = Color.FromHex("#1A1A1A");
            var greyTextColor = Color.FromHex("#5B5E62");
            var lightBackgroundColor = Color.FromHex("#F2F2F2");

            dashboardPage = this;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Shell.SetNavBarIsVisible(this, false);
            BackgroundColor = lightBackgroundColor;

            var routeGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 9 },
                    new ColumnDefinition { Width = 9 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 12 },
                    new ColumnDefinition { Width = 21 },
                    new ColumnDefinition { Width = 12 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 9 },
                    new ColumnDefinition { Width = 9 }
                }
            };
            routeGrid.Children.Add(CreateIcon("ellipse", 11), 0, 0);
            routeGrid.Children.Add(CreateDashedLine(greyTextColor), 2, 0);
            routeGrid.Children.Add(CreateIcon("plane", 15), 4, 0);
            routeGrid.Children.Add(CreateDashedLine(greyTextColor), 6, 0);
            routeGrid.Children.Add(CreateIcon("ellipse", 11), 8, 0);

            var dateLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 13,
                TextColor = darkTextColor,
                Opacity = 0.57
            };
            dateLabel.SetBinding(Label.TextProperty, new Binding("FileData.FileDate", stringFormat: "{0:dd/MM/yyyy}"));

            var dateGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(100, 0, 0, 0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
            };
            dateGrid.Children.Add(dateLabel, 0, 0);

            var departureCountryLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 30,
                TextColor = darkTextColor,
                FontAttributes = FontAttributes.Bold
            };
            departureCountryLabel.SetBinding(Label.TextProperty, "FileData.PaysDepart");

            var arrivalCountryLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 30,
                TextColor = darkTextColor,
                FontAttributes = FontAttributes.Bold
            };
            arrivalCountryLabel.SetBinding(Label.TextProperty, "FileData.PaysArrive");

            var countriesGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            countriesGrid.Children.Add(departureCountryLabel, 0, 0);
            countriesGrid.Children.Add(arrivalCountryLabel, 1, 0);

            var departureCityLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 13,
                TextColor = darkTextColor,
                Opacity = 0.57
            };
            departureCityLabel.SetBinding(Label.TextProperty, "FileData.FAMS_CH_VILLE_DEPART");

            var destinationCityLabel = new Label
            {
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 13,
                TextColor = darkTextColor,
                Opacity = 0.57
            };
            destinationCityLabel.SetBinding(Label.TextProperty, "FileData.FAMS_CH_VILLE_DESTINATION");

            var citiesGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            citiesGrid.Children.Add(departureCityLabel, 0, 0);
            citiesGrid.Children.Add(destinationCityLabel, 1, 0);

            var fileInfoGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 16 },
                    new RowDefinition { Height = 15 },
                    new RowDefinition { Height = 37 },
                    new RowDefinition { Height = 27 }
                }
            };
            fileInfoGrid.Children.Add(routeGrid, 0, 0);
            fileInfoGrid.Children.Add(dateGrid, 0, 1);
            fileInfoGrid.Children.Add(countriesGrid, 0, 2);
            fileInfoGrid.Children.Add(citiesGrid, 0, 3);

            var dropDownIcon = new CachedImage
            {
                HeightRequest = 9,
                WidthRequest = 13,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit
            };
            dropDownIcon.SetBinding(CachedImage.SourceProperty, "DropDownIcon");

            var dropDownFrame = new Frame
            {
                BackgroundColor = lightBackgroundColor,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 46,
                WidthRequest = 46,
                CornerRadius = 20,
                Padding = new Thickness(0),
                HasShadow = false,
                Content = dropDownIcon
            };
            var dropDownTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            dropDownTap.SetBinding(TapGestureRecognizer.CommandProperty, "OnTapDropDownCommand");
            dropDownFrame.GestureRecognizers.Add(dropDownTap);

            var headerGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 4 },
                    new RowDefinition { Height = 78 },
                    new RowDefinition { Height = 21 }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 21 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 27 },
                    new ColumnDefinition { Width = 46 },
                    new ColumnDefinition { Width = 18 }
                }
            };
            headerGrid.Children.Add(fileInfoGrid, 1, 1);
            headerGrid.Children.Add(dropDownFrame, 3, 1);

            var headerView = new PancakeView
            {
                BackgroundColor = Color.White,
                CornerRadius = new CornerRadius(0, 0, 20, 20),
                Content = headerGrid
            };

            var toDoTitleLabel = new Label
            {
                Text = Translate("DASHBOARD_TO_DO"),
                FontFamily = "RobotoMedium",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 18,
                TextColor = darkTextColor,
                FontAttributes = FontAttributes.Bold
            };

            var seeAllLabel = new Label
            {
                Text = Translate("DASHBOARD_SEE_ALL"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = darkTextColor,
                FontSize = 16
            };
            var seeAllTap = new TapGestureRecognizer();
            seeAllTap.SetBinding(TapGestureRecognizer.CommandProperty, "OnTapToDosSeeAllCommand");
            seeAllLabel.GestureRecognizers.Add(seeAllTap);

            var toDoTitleGrid = new Grid
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            toDoTitleGrid.Children.Add(toDoTitleLabel, 0, 0);
            toDoTitleGrid.Children.Add(seeAllLabel, 1, 0);

            var toDosList = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 15 },
                ItemTemplate = CreateMenuItemTemplate()
            };
            toDosList.SetBinding(ItemsView.ItemsSourceProperty, "AllToDos");

            var toDosGrid = new Grid
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            toDosGrid.SetBinding(VisualElement.HeightRequestProperty, "AllToDosHeight");
            toDosGrid.Children.Add(toDosList);

            var qualitySurveyLabel = new Label
            {
                Text = Translate("ACCOMMODATION_DETAILS_QUALITY_SURVEY"),
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                TextColor = greyTextColor,
                Opacity = 0.87
            };

            var qualitySurveyArrow = new CachedImage
            {
                HeightRequest = 14,
                WidthRequest = 17,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                Source = "right_arrow"
            };

            var qualitySurveyContent = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 16 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 16 }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 20 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 15 },
                    new ColumnDefinition { Width = 20 },
                    new ColumnDefinition { Width = 20 }
                }
            };
            qualitySurveyContent.Children.Add(qualitySurveyLabel, 1, 1);
            qualitySurveyContent.Children.Add(qualitySurveyArrow, 3, 1);

            var qualitySurveyGrid = new Grid
            {
                Margin = new Thickness(0, 1, 0, 10),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0)
            };
            qualitySurveyGrid.SetBinding(VisualElement.IsVisibleProperty, "FileData.HasQQ");
            var qualitySurveyTap = new TapGestureRecognizer();
            qualitySurveyTap.SetBinding(TapGestureRecognizer.CommandProperty, "OnTapQualitySurveyCommand");
            qualitySurveyGrid.GestureRecognizers.Add(qualitySurveyTap);
            qualitySurveyGrid.Children.Add(qualitySurveyContent);

            var servicesTitleLabel = new Label
            {
                TextTransform = TextTransform.Uppercase,
                Text = Translate("DASHBOARD_SERVICES"),
                FontFamily = "RobotoMedium",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 13,
                TextColor = darkTextColor,
                FontAttributes = FontAttributes.Bold
            };

            var servicesList = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    Span = 2,
                    HorizontalItemSpacing = 10,
                    VerticalItemSpacing = 10
                },
                ItemTemplate = CreateServiceTemplate()
            };
            servicesList.SetBinding(VisualElement.HeightRequestProperty, new Binding("ServicesListHeight", BindingMode.TwoWay));
            servicesList.SetBinding(ItemsView.ItemsSourceProperty, "AllServices");

            var bodyGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 8 },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 20 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 20 }
                }
            };
            bodyGrid.Children.Add(toDoTitleGrid, 1, 0);
            bodyGrid.Children.Add(toDosGrid, 1, 2);
            bodyGrid.Children.Add(qualitySurveyGrid, 0, 3, 0, 1);
            bodyGrid.Children.Add(servicesTitleLabel, 1, 2);
            bodyGrid.Children.Add(servicesList, 1, 4);

            var filesList = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    Span = 1,
                    VerticalItemSpacing = 13
                },
                ItemTemplate = new DataTemplate(CreateFileItemView)
            };
            filesList.SetBinding(ItemsView.ItemsSourceProperty, "AllFiles");

            var filesDropDownGrid = new Grid
            {
                BackgroundColor = Color.FromHex("#DEDFE0"),
                IsClippedToBounds = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 11 },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 25 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 20 }
                }
            };
            filesDropDownGrid.SetBinding(VisualElement.IsVisibleProperty, "IsDropdownCountryVisible");
            filesDropDownGrid.Children.Add(filesList, 1, 1);

            var contentGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 98 },
                    new RowDefinition { Height = 8 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            contentGrid.Children.Add(headerView, 0, 0);
            contentGrid.Children.Add(bodyGrid, 0, 2);
            contentGrid.Children.Add(filesDropDownGrid, 0, 2);

            var scrollView = new ScrollView
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = contentGrid
            };

            topNavBar = new NavBars.TopNavBar
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var rootGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 60 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            rootGrid.Children.Add(topNavBar, 0, 0);
            rootGrid.Children.Add(scrollView, 0, 1);

            Content = rootGrid;
        }

        private static string Translate(string key)
        {
            // Runs the translate markup extension directly, with no service provider, and casts
            // its result to a string.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static CachedImage CreateIcon(string source, double size)
        {
            return new CachedImage
            {
                HeightRequest = size,
                WidthRequest = size,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit,
                Source = source
            };
        }

        private static PancakeView CreateDashedLine(Color color)
        {
            // A one-unit-high view whose only visible part is its border, drawn with an equal
            // three-unit dash and gap.
            return new PancakeView
            {
                HeightRequest = 1,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                Opacity = 0.54,
                Border = new Border
                {
                    Color = color,
                    DashPattern = (DashPattern)new DashPatternTypeConverter().ConvertFromInvariantString("3, 3"),
                    Thickness = 1
                }
            };
        }
    }
}
