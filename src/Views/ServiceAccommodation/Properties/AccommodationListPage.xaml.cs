/*
 * Builds this accommodation list page entirely in code and wires its controls to the binding
 * context by property-path bindings. A root grid stacks a 60-unit nav bar row, a 1-unit separator
 * and a tab view that fills the rest. A dark selection header shares row 0 with the nav bar and
 * shows only when `NumIsSelectedAccommodationVisible` is true. The tab view holds three tabs: a
 * hidden selection tab, a scheduled tab and a checklist tab whose visibility is bound. The first
 * two tabs use the same grid shape, with a services title, a horizontal services list and a
 * vertical accommodation collection built by the static helpers below.
 */
using SollaRia.Utils.i18n;
using SollaRia.ViewModels;
using SollaRia.ViewModels.ServiceAccommodation.Properties;
using SollaRia.Views.CustomViews;
using SollaRia.Views.NavBars;
using FFImageLoading.Forms;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceAccommodation.Properties
{
    public partial class AccommodationListPage : ContentPage, AccommodationListViewModel.IHasSfListView
    {
        /// <summary>
        /// Assigned `this` in `InitializeComponent` and registered under the same spelling.
        /// </summary>
        private AccommodationListPage accommmodationListPage;
        private TopNavBar topNavBar;
        private SfTabView sfTabViewAccommodation;
        private SfListView ServicesListSelection;
        private SfListView ServicesListV;
        private CustomChecklistCollectionView customServiceView;

        /// <summary>
        /// Each template loader's `parentValues` array contains the `DataTemplate` it feeds, so it
        /// can only be filled after that template exists. The selection header is added after the
        /// nav bar in the same row, so when visible it draws over it.
        /// </summary>
        private void InitializeComponent()
        {
            var rootGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(60) },
                    new RowDefinition { Height = new GridLength(1) },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            topNavBar = new TopNavBar
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            sfTabViewAccommodation = new SfTabView();
            ServicesListSelection = new SfListView();
            ServicesListV = new SfListView();
            customServiceView = new CustomChecklistCollectionView();
            accommmodationListPage = this;

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            RegisterName(nameScope, "accommmodationListPage", this);
            RegisterName(nameScope, "topNavBar", topNavBar);
            RegisterName(nameScope, "sfTabViewAccommodation", sfTabViewAccommodation);
            RegisterName(nameScope, "ServicesListSelection", ServicesListSelection);
            RegisterName(nameScope, "ServicesListV", ServicesListV);
            RegisterName(nameScope, "customServiceView", customServiceView);

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Shell.SetNavBarIsVisible(this, false);
            BackgroundColor = Color.FromHex("#F2F2F2");

            Grid.SetRow(topNavBar, 0);
            rootGrid.Children.Add(topNavBar);

            // Header shown while accommodations are selected
            var selectionHeader = new Grid
            {
                BackgroundColor = Color.FromHex("#1A1A1A"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(45) },
                    new ColumnDefinition { Width = new GridLength(20) },
                    new ColumnDefinition { Width = new GridLength(16) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(20) }
                }
            };
            Grid.SetRow(selectionHeader, 0);
            selectionHeader.SetBinding(IsVisibleProperty, "NumIsSelectedAccommodationVisible");

            var closeLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetColumn(closeLayout, 1);
            var closeTap = new TapGestureRecognizer();
            closeTap.SetBinding(TapGestureRecognizer.CommandProperty, "OnTapCloseNumSelectedAccommodationCommand");
            closeLayout.GestureRecognizers.Add(closeTap);
            closeLayout.Children.Add(new CachedImage
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 20,
                HeightRequest = 30,
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("left_arrow")
            });
            selectionHeader.Children.Add(closeLayout);

            var numSelectedLabel = new Label
            {
                FontFamily = "RobotoMedium",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 18,
                TextColor = Color.White
            };
            Grid.SetColumn(numSelectedLabel, 2);
            numSelectedLabel.SetBinding(Label.TextProperty, "NumSelectedAccommodation");
            selectionHeader.Children.Add(numSelectedLabel);

            var validateLabel = new Label
            {
                Text = Translate("ACCOMMODATION_LIST_VALIDATE"),
                FontFamily = "RobotoMedium",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 18,
                TextColor = Color.White
            };
            Grid.SetColumn(validateLabel, 3);
            var validateTap = new TapGestureRecognizer();
            validateTap.SetBinding(TapGestureRecognizer.CommandProperty, "OnTapValidateCommand");
            validateLabel.GestureRecognizers.Add(validateTap);
            selectionHeader.Children.Add(validateLabel);

            rootGrid.Children.Add(selectionHeader);

            var separator = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#BDBDBD"),
                Opacity = 0.3
            };
            Grid.SetRow(separator, 1);
            rootGrid.Children.Add(separator);

            Grid.SetRow(sfTabViewAccommodation, 2);
            sfTabViewAccommodation.BackgroundColor = Color.White;
            sfTabViewAccommodation.VisibleHeaderCount = 3;
            sfTabViewAccommodation.SelectionChanged += SelectionChangedSfTabViewAccommodationList;
            sfTabViewAccommodation.EnableSwiping = false;
            sfTabViewAccommodation.SelectionIndicatorSettings = new SelectionIndicatorSettings
            {
                Color = Color.FromHex("#E94041"),
                StrokeThickness = 5
            };

            // Selection tab
            var selectionTab = CreateTab("ACCOMMODATION_LIST_SELECTION");
            selectionTab.IsVisible = false;

            var selectionGrid = CreateServicesGrid();
            selectionGrid.Children.Add(CreateServicesTitle());

            ConfigureServicesList(ServicesListSelection);
            var selectionTemplateLoader = new ServicesSelectionTemplate { root = this };
            var selectionTemplate = new DataTemplate(selectionTemplateLoader.LoadDataTemplate);
            selectionTemplateLoader.parentValues = new object[] { selectionTemplate, ServicesListSelection, selectionGrid, selectionTab, sfTabViewAccommodation, rootGrid, this };
            ServicesListSelection.ItemTemplate = selectionTemplate;
            selectionGrid.Children.Add(ServicesListSelection);

            var preselectedCollection = CreateAccommodationCollection("AllAccommodationPreselected");
            var preselectedTemplateLoader = new PreselectedAccommodationTemplate { root = this };
            var preselectedTemplate = new DataTemplate(preselectedTemplateLoader.LoadDataTemplate);
            preselectedTemplateLoader.parentValues = new object[] { preselectedTemplate, preselectedCollection, selectionGrid, selectionTab, sfTabViewAccommodation, rootGrid, this };
            preselectedCollection.ItemTemplate = preselectedTemplate;
            selectionGrid.Children.Add(preselectedCollection);

            selectionTab.Content = selectionGrid;
            sfTabViewAccommodation.Items.Add(selectionTab);

            // Scheduled tab
            var scheduledTab = CreateTab("ACCOMMODATION_LIST_SCHEDULED");

            var scheduledGrid = CreateServicesGrid();
            Grid.SetRow(scheduledGrid, 2);
            scheduledGrid.Children.Add(CreateServicesTitle());

            ConfigureServicesList(ServicesListV);
            var servicesTemplateLoader = new ServicesTemplate { root = this };
            var servicesTemplate = new DataTemplate(servicesTemplateLoader.LoadDataTemplate);
            servicesTemplateLoader.parentValues = new object[] { servicesTemplate, ServicesListV, scheduledGrid, scheduledTab, sfTabViewAccommodation, rootGrid, this };
            ServicesListV.ItemTemplate = servicesTemplate;
            scheduledGrid.Children.Add(ServicesListV);

            var noDataLabel = new Label
            {
                Text = Translate("COMMON_NO_DATA_FOUND"),
                FontFamily = "RobotoRegular",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 12,
                TextColor = Color.FromHex("#1A1A1A"),
                Opacity = 0.54
            };
            Grid.SetRow(noDataLabel, 2);
            Grid.SetColumn(noDataLabel, 1);
            noDataLabel.SetBinding(IsVisibleProperty, "HasNoMsg");
            scheduledGrid.Children.Add(noDataLabel);

            var accommodationsCollection = CreateAccommodationCollection("AllAccommodations");
            var accommodationTemplateLoader = new AccommodationTemplate { root = this };
            var accommodationTemplate = new DataTemplate(accommodationTemplateLoader.LoadDataTemplate);
            accommodationTemplateLoader.parentValues = new object[] { accommodationTemplate, accommodationsCollection, scheduledGrid, scheduledTab, sfTabViewAccommodation, rootGrid, this };
            accommodationsCollection.ItemTemplate = accommodationTemplate;
            scheduledGrid.Children.Add(accommodationsCollection);

            scheduledTab.Content = scheduledGrid;
            sfTabViewAccommodation.Items.Add(scheduledTab);

            // Checklist tab
            var checklistTab = CreateTab("TAB_LIST_CHECKLIST");
            checklistTab.SetBinding(SfTabItem.IsVisibleProperty, new Binding("IsCheckListVisible", BindingMode.TwoWay));

            var checklistGrid = new Grid
            {
                BackgroundColor = Color.FromHex("#F2F2F2"),
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(20) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(20) }
                }
            };
            Grid.SetRow(customServiceView, 1);
            Grid.SetColumn(customServiceView, 1);
            checklistGrid.Children.Add(customServiceView);

            checklistTab.Content = checklistGrid;
            sfTabViewAccommodation.Items.Add(checklistTab);

            rootGrid.Children.Add(sfTabViewAccommodation);

            Content = rootGrid;
        }

        /// <summary>
        /// Registers the element in the page's name scope. It copies the name into `StyleId` only
        /// when no `StyleId` is already set.
        /// </summary>
        private static void RegisterName(INameScope nameScope, string name, Element element)
        {
            nameScope.RegisterName(name, element);
            if (element.StyleId == null)
            {
                element.StyleId = name;
            }
        }

        private static string Translate(string key)
        {
            // Calls the translate markup extension directly with a null service provider and casts
            // its result to string.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// All three tabs share this font and colour styling and differ only in the translated
        /// title key.
        /// </summary>
        private static SfTabItem CreateTab(string titleKey)
        {
            var tab = new SfTabItem
            {
                TitleFontFamily = "RobotoRegular",
                TitleFontSize = 10,
                TitleFontColor = Color.FromHex("#BABABA")
            };
            tab.Title = Translate(titleKey);
            tab.SelectionColor = Color.FromHex("#E94041");
            return tab;
        }

        private static Grid CreateServicesGrid()
        {
            // Rows are the auto-height title, a fixed 143-unit services strip and the
            // accommodation list taking the remaining space. The 20-unit side columns act as
            // gutters around the content column.
            return new Grid
            {
                BackgroundColor = Color.FromHex("#F2F2F2"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(143) },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(20) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(20) }
                }
            };
        }

        private static Label CreateServicesTitle()
        {
            var title = new Label
            {
                Margin = new Thickness(0, 8, 0, 0),
                Text = Translate("COMMON_SERVICES"),
                TextTransform = TextTransform.Uppercase,
                FontFamily = "RobotoMedium",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = Color.FromHex("#1A1A1A")
            };
            // Puts the title in row 0 of the grid from `CreateServicesGrid`.
            Grid.SetRow(title, 0);
            Grid.SetColumn(title, 1);
            return title;
        }

        /// <summary>
        /// Both services lists bind to the same `AllServices` path. They show it as a horizontal,
        /// multi-select strip in row 1, column 1.
        /// </summary>
        private static void ConfigureServicesList(SfListView listView)
        {
            Grid.SetRow(listView, 1);
            Grid.SetColumn(listView, 1);
            listView.Margin = new Thickness(0, 8, 0, 0);
            listView.SetBinding(SfListView.ItemsSourceProperty, new Binding("AllServices", BindingMode.TwoWay));
            listView.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple;
            listView.AutoFitMode = AutoFitMode.Height;
            // When the bound source is replaced, the existing items are cleared.
            listView.ItemsSourceChangeCachingStrategy = ItemsSourceChangeCachingStrategy.ClearItems;
            listView.Orientation = Syncfusion.ListView.XForms.Orientation.Horizontal;
            listView.IsScrollBarVisible = false;
            listView.VerticalOptions = LayoutOptions.FillAndExpand;
            listView.HorizontalOptions = LayoutOptions.FillAndExpand;
        }

        /// <summary>
        /// `itemsSourcePath` names the view-model property to bind, such as "AllAccommodations" or
        /// "AllAccommodationPreselected". The result goes in row 2, below the services strip.
        /// </summary>
        private static CollectionView CreateAccommodationCollection(string itemsSourcePath)
        {
            var collectionView = new CollectionView
            {
                Margin = new Thickness(0, 24, 0, 0),
                SelectionMode = Xamarin.Forms.SelectionMode.None,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 6 }
            };
            Grid.SetRow(collectionView, 2);
            Grid.SetColumn(collectionView, 1);
            collectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding(itemsSourcePath, BindingMode.TwoWay));
            return collectionView;
        }
    }
}
