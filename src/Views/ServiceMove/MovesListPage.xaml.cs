using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using SollaRia.Services.Session;
using SollaRia.ViewModels;
using SollaRia.Views.FilledInventory;
using SollaRia.Views.NavBars;
using SollaRia.Views.CustomViews;
using SollaRia.Utils.i18n;
using Point = System.Drawing.Point;
using Syncfusion.XForms.TabView;
using Syncfusion.ListView.XForms;
using SollaRia.ViewModels.MovesListViewModel;

namespace SollaRia.Views.ServiceMove
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MovesListPage : ContentPage, IHasSfListView
	{
		#region MARK: - Fields

		private bool _isFirstVisit = true;
		private MoveViewModel _movesViewModel;
		private bool _isUserMove = false;
		#endregion

		#region MARK: - Controls

		private MovesListPage movesListPage;
		private TopNavBar topNavBar;
		private SfTabView sfTabViewMoves;
		private SfListView OperationsLV;
		private CustomChecklistCollectionView customServiceView;
		private SfListView ServicesLvValueInventory;

		#endregion

		#region MARK: - Init
		public MovesListPage()
		{
			InitializeComponent();
			LoadTheme();
		}

		#endregion

		#region MARK: - Layout

		private static readonly Color PageBackgroundColor = Color.FromHex("#F2F2F2");
		private static readonly Color AccentColor = Color.FromHex("#E94041");
		private static readonly Color TabTitleColor = Color.FromHex("#BABABA");
		private static readonly Color SectionTextColor = Color.FromHex("#5B5E62");

		private void InitializeComponent()
		{
			movesListPage = this;
			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
			Shell.SetNavBarIsVisible(this, false);
			BackgroundColor = PageBackgroundColor;

			var rootGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
			rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
			rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

			topNavBar = new TopNavBar();
			Grid.SetRow(topNavBar, 0);
			rootGrid.Children.Add(topNavBar);

			var separator = new BoxView
			{
				BackgroundColor = Color.FromHex("#BDBDBD"),
				Opacity = 0.3
			};
			Grid.SetRow(separator, 1);
			rootGrid.Children.Add(separator);

			sfTabViewMoves = new SfTabView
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
			Grid.SetRow(sfTabViewMoves, 2);
			sfTabViewMoves.SelectionChanged += SelectionChangedSfTabViewMoves;

			sfTabViewMoves.Items.Add(CreateOverviewTab());
			sfTabViewMoves.Items.Add(CreateChecklistTab());
			sfTabViewMoves.Items.Add(CreateValuedInventoryTab());

			rootGrid.Children.Add(sfTabViewMoves);
			Content = rootGrid;
		}

		private SfTabItem CreateOverviewTab()
		{
			var overviewTab = new SfTabItem
			{
				TitleFontFamily = "RobotoRegular",
				TitleFontSize = 10.0,
				TitleFontColor = TabTitleColor,
				Title = Translate("MOVES_LIST_OVERVIEW"),
				SelectionColor = AccentColor
			};

			var overviewGrid = CreateOperationsGrid();
			overviewGrid.Children.Add(CreateOperationsHeaderLabel());

			OperationsLV = CreateOperationsListView(new DataTemplate(CreateOperationItem));
			overviewGrid.Children.Add(OperationsLV);

			var movesCollectionView = new CollectionView
			{
				SelectionMode = Xamarin.Forms.SelectionMode.None,
				VerticalScrollBarVisibility = ScrollBarVisibility.Never,
				ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 20 },
				ItemTemplate = new DataTemplate(CreateMoveItem)
			};
			movesCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "AllMoves");
			Grid.SetRow(movesCollectionView, 4);
			Grid.SetColumn(movesCollectionView, 1);
			overviewGrid.Children.Add(movesCollectionView);

			overviewTab.Content = overviewGrid;
			return overviewTab;
		}

		private SfTabItem CreateChecklistTab()
		{
			var checklistTab = new SfTabItem
			{
				TitleFontFamily = "RobotoRegular",
				TitleFontSize = 10.0,
				TitleFontColor = TabTitleColor,
				Title = Translate("TAB_LIST_CHECKLIST"),
				SelectionColor = AccentColor
			};
			checklistTab.SetBinding(SfTabItem.IsVisibleProperty, "IsCheckListVisible", BindingMode.TwoWay);

			var checklistGrid = new Grid
			{
				BackgroundColor = PageBackgroundColor,
				RowSpacing = 0,
				ColumnSpacing = 0
			};
			checklistGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			checklistGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			checklistGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(24) });
			checklistGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
			checklistGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			checklistGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });

			customServiceView = new CustomChecklistCollectionView();
			Grid.SetRow(customServiceView, 1);
			Grid.SetColumn(customServiceView, 1);
			checklistGrid.Children.Add(customServiceView);

			checklistTab.Content = checklistGrid;
			return checklistTab;
		}

		private SfTabItem CreateValuedInventoryTab()
		{
			var valuedInventoryTab = new SfTabItem
			{
				Title = Translate("MOVES_LIST_VALUED_INVENTORY")
			};

			var headerGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var pendingImage = new FFImageLoading.Forms.CachedImage
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				WidthRequest = 8,
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromFile("pending_doc")
			};
			pendingImage.SetBinding(VisualElement.IsVisibleProperty, "IsValuedInventoryUnsubmitted");
			Grid.SetColumn(pendingImage, 0);
			headerGrid.Children.Add(pendingImage);

			var headerLabel = new Label
			{
				Text = Translate("MOVES_LIST_VALUED_INVENTORY"),
				FontFamily = "RobotoRegular",
				FontSize = 10.0,
				VerticalTextAlignment = TextAlignment.Center
			};
			headerLabel.SetBinding(Label.TextColorProperty, "ValuedInventoryTabTxtColor");
			Grid.SetColumn(headerLabel, 2);
			headerGrid.Children.Add(headerLabel);

			valuedInventoryTab.HeaderContent = headerGrid;

			var valuedInventoryGrid = CreateOperationsGrid();
			valuedInventoryGrid.Children.Add(CreateOperationsHeaderLabel());

			ServicesLvValueInventory = CreateOperationsListView(new DataTemplate(CreateValuedOperationItem));
			valuedInventoryGrid.Children.Add(ServicesLvValueInventory);

			var currenciesListView = new SfListView
			{
				Margin = new Thickness(0, 0, -10, 0),
				ItemSize = 150,
				ItemSpacing = new Thickness(0, 0, 10, 10),
				SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
				ItemsSourceChangeCachingStrategy = ItemsSourceChangeCachingStrategy.RecycleItems,
				IsScrollBarVisible = false,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				LayoutManager = new GridLayout { SpanCount = 2 },
				ItemTemplate = new DataTemplate(CreateCurrencyItem)
			};
			currenciesListView.SetBinding(VisualElement.IsVisibleProperty, "CanselectCurrency", BindingMode.TwoWay);
			currenciesListView.SetBinding(SfListView.ItemsSourceProperty, "AllCurrenciesForValInventory", BindingMode.TwoWay);
			Grid.SetRow(currenciesListView, 4);
			Grid.SetColumn(currenciesListView, 1);
			valuedInventoryGrid.Children.Add(currenciesListView);

			var summaryGrid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			summaryGrid.SetBinding(VisualElement.IsVisibleProperty, "CanShowSummary", BindingMode.TwoWay);
			Grid.SetRow(summaryGrid, 4);
			Grid.SetColumn(summaryGrid, 1);

			var roomSummaryListView = new SfListView
			{
				ItemsSourceChangeCachingStrategy = ItemsSourceChangeCachingStrategy.RecycleItems,
				SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
				AutoFitMode = AutoFitMode.Height,
				Orientation = Syncfusion.ListView.XForms.Orientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ItemSpacing = new Thickness(0, 8),
				IsScrollBarVisible = false,
				ItemTemplate = new DataTemplate(CreateRoomSummaryItem)
			};
			roomSummaryListView.SetBinding(SfListView.ItemsSourceProperty, "AllRoomSummary", BindingMode.TwoWay);
			summaryGrid.Children.Add(roomSummaryListView);

			valuedInventoryGrid.Children.Add(summaryGrid);

			valuedInventoryTab.Content = valuedInventoryGrid;
			return valuedInventoryTab;
		}

		private static Grid CreateOperationsGrid()
		{
			var grid = new Grid
			{
				BackgroundColor = PageBackgroundColor,
				RowSpacing = 0,
				ColumnSpacing = 0
			};
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8) });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(152) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
			return grid;
		}

		private static Label CreateOperationsHeaderLabel()
		{
			var label = new Label
			{
				Margin = new Thickness(0, 0, 0, 8),
				Text = Translate("COMMON_OPERATIONS"),
				TextTransform = TextTransform.Uppercase,
				FontFamily = "RobotoRegular",
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = 10.0,
				TextColor = SectionTextColor,
				Opacity = 0.54,
				FontAttributes = FontAttributes.Bold
			};
			Grid.SetRow(label, 1);
			Grid.SetColumn(label, 1);
			return label;
		}

		private static SfListView CreateOperationsListView(DataTemplate itemTemplate)
		{
			var listView = new SfListView
			{
				HeightRequest = 300,
				SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
				AutoFitMode = AutoFitMode.Height,
				ItemsSourceChangeCachingStrategy = ItemsSourceChangeCachingStrategy.RecycleItems,
				Orientation = Syncfusion.ListView.XForms.Orientation.Horizontal,
				IsScrollBarVisible = false,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ItemTemplate = itemTemplate
			};
			listView.SetBinding(SfListView.ItemsSourceProperty, "AllOperations", BindingMode.TwoWay);
			Grid.SetRow(listView, 2);
			Grid.SetColumn(listView, 1);
			return listView;
		}

		private static string Translate(string key)
		{
			return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
		}

		#endregion
	}
}
