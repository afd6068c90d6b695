/*
 * Builds the whole moves page in code as three tabs: an overview of operations and dated moves, a
 * checklist, and a valued inventory with currency tiles and a room summary. InitializeComponent
 * creates the navigation bar, a separator and the tab view, then calls one builder per tab. The
 * overview and valued-inventory tabs share a grid helper, a header helper and a horizontal
 * operations list bound to AllOperations. Item templates are factory methods passed to
 * DataTemplate, so they run once for each realized item. Each template binds to the item's
 * properties and sends taps to commands on the page's BindingContext, passing the tapped item as
 * the parameter.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using SollaRia.ViewModels;
using SollaRia.Views.NavBars;
using SollaRia.Views.CustomViews;
using SollaRia.Utils.i18n;
using Point = System.Drawing.Point;
using Syncfusion.XForms.TabView;
using Syncfusion.ListView.XForms;

namespace SollaRia.Views.ServiceMove
{
	public partial class MovesListPage : ContentPage, MovesListViewModel.IHasSfListView
	{
		#region MARK: - Fields

		private bool _isFirstVisit = true;
		private bool _isUserMove = false;
		#endregion

		#region MARK: - Controls

		/// <summary>
		/// Assigned to the page itself as the first step of InitializeComponent. The operation-card
		/// templates use it as their binding source, so it must be set before any list realizes an
		/// item.
		/// </summary>
		private MovesListPage movesListPage;
		private TopNavBar topNavBar;
		private SfTabView sfTabViewMoves;
		private SfListView OperationsLV;
		private CustomChecklistCollectionView customServiceView;
		private SfListView ServicesLvValueInventory;

		#endregion

		#region MARK: - Layout

		private static readonly Color PageBackgroundColor = Color.FromHex("#F2F2F2");
		private static readonly Color AccentColor = Color.FromHex("#E94041");
		private static readonly Color TabTitleColor = Color.FromHex("#BABABA");
		private static readonly Color SectionTextColor = Color.FromHex("#5B5E62");

		/// <summary>
		/// Builds the visual tree without XAML: a fixed 60-unit row for the top navigation bar, a
		/// 1-unit separator row, and the tab view in row 2. Content is assigned only after all
		/// three tabs have been added, so the page never shows a partly built tree.
		/// </summary>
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

		/// <summary>
		/// The overview tab fills the shared operations layout: the header in row 1, the horizontal
		/// operations strip in row 2, and the vertical list of moves in row 4, the star row that
		/// takes the remaining height.
		/// </summary>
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

			// A fresh grid is needed because the valued-inventory tab builds its own copy with the
			// same layout, and a view can have only one parent.
			var overviewGrid = CreateOperationsGrid();
			overviewGrid.Children.Add(CreateOperationsHeaderLabel());

			// The list is kept in a field. Its cards send taps to OnTapOperationCommand.
			OperationsLV = CreateOperationsListView(new DataTemplate(CreateOperationItem));
			overviewGrid.Children.Add(OperationsLV);

			// SelectionMode None means a tap never leaves an item selected, and moves sit 20 units
			// apart vertically.
			var movesCollectionView = new CollectionView
			{
				SelectionMode = Xamarin.Forms.SelectionMode.None,
				VerticalScrollBarVisibility = ScrollBarVisibility.Never,
				ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 20 },
				ItemTemplate = new DataTemplate(CreateMoveItem)
			};
			// Each item in AllMoves must expose TheDate, Name and IconSource, because
			// CreateMoveItem binds to those three paths.
			movesCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "AllMoves");
			// Row 4, column 1 is the star cell between the two 20-unit gutters of the shared grid.
			Grid.SetRow(movesCollectionView, 4);
			Grid.SetColumn(movesCollectionView, 1);
			overviewGrid.Children.Add(movesCollectionView);

			overviewTab.Content = overviewGrid;
			return overviewTab;
		}

		/// <summary>
		/// The checklist tab has its own simpler grid rather than the operations layout, because it
		/// holds only one control.
		/// </summary>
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
			// The binding is TwoWay, so the view model's IsCheckListVisible shows or hides the
			// whole tab, header included.
			checklistTab.SetBinding(SfTabItem.IsVisibleProperty, "IsCheckListVisible", BindingMode.TwoWay);

			var checklistGrid = new Grid
			{
				BackgroundColor = PageBackgroundColor,
				RowSpacing = 0,
				ColumnSpacing = 0
			};
			// Rows are an auto top row, a star row for the checklist, and a 24-unit bottom spacer.
			// Columns are 20-unit gutters around a star column.
			checklistGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			checklistGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			checklistGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(24) });
			checklistGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
			checklistGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			checklistGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });

			// Kept in a field and placed in row 1, column 1, the only star-by-star cell, so it
			// gets all the free space.
			customServiceView = new CustomChecklistCollectionView();
			Grid.SetRow(customServiceView, 1);
			Grid.SetColumn(customServiceView, 1);
			checklistGrid.Children.Add(customServiceView);

			checklistTab.Content = checklistGrid;
			return checklistTab;
		}

		/// <summary>
		/// This tab sets HeaderContent instead of title font properties. Its header colour
		/// therefore comes from the ValuedInventoryTabTxtColor binding, not from TitleFontColor or
		/// SelectionColor as on the other two tabs.
		/// </summary>
		private SfTabItem CreateValuedInventoryTab()
		{
			var valuedInventoryTab = new SfTabItem
			{
				Title = Translate("MOVES_LIST_VALUED_INVENTORY")
			};

			// The header has three columns: an auto column for the pending icon, an 8-unit gap,
			// and a star column for the label.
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
			// The pending icon appears only while IsValuedInventoryUnsubmitted is true. While it
			// is hidden, the auto column collapses to the icon's zero width.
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

			// Uses the same AllOperations source as the overview list. Only the template differs:
			// these cards send taps to OnTapValuedOperationCommand instead.
			ServicesLvValueInventory = CreateOperationsListView(new DataTemplate(CreateValuedOperationItem));
			valuedInventoryGrid.Children.Add(ServicesLvValueInventory);

			// The GridLayout with SpanCount 2 lays out currency tiles in two columns, each 150
			// units tall. The right margin of -10 cancels the 10-unit right spacing every tile
			// carries, so the right column lines up with the gutter instead of sitting 10 units
			// short.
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
			// The currency list and the summary grid both occupy row 4, column 1. Their visibility
			// flags, CanselectCurrency and CanShowSummary, decide which one shows; if both are
			// true, they are drawn on top of each other.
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

			// AutoFitMode.Height sizes each room group to its content. Groups are separated by 8
			// units vertically, and LoadRoomGroupTemplate builds each one.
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
				ItemTemplate = new DataTemplate(LoadRoomGroupTemplate)
			};
			roomSummaryListView.SetBinding(SfListView.ItemsSourceProperty, "AllRoomSummary", BindingMode.TwoWay);
			summaryGrid.Children.Add(roomSummaryListView);

			valuedInventoryGrid.Children.Add(summaryGrid);

			valuedInventoryTab.Content = valuedInventoryGrid;
			return valuedInventoryTab;
		}

		/// <summary>
		/// Rows are an 8-unit top spacer, an auto header row (row 1), a fixed 152-unit operations
		/// strip (row 2), a 10-unit gap, and a star content row (row 4). Columns are 20-unit
		/// gutters around a star column. Callers rely on these indices when they place children in
		/// column 1, rows 1, 2 and 4.
		/// </summary>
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

		/// <summary>
		/// Returns a new label on each call, because the two tabs that use it cannot share one
		/// view. The label places itself in row 1, column 1 of the grid that CreateOperationsGrid
		/// builds.
		/// </summary>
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

		/// <summary>
		/// Creates a horizontally scrolling operations list bound TwoWay to AllOperations and
		/// placed in the fixed 152-unit row 2. Each call yields an independent list, so the two
		/// tabs can hold different templates over the same source.
		/// </summary>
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

		/// <summary>
		/// Uses the i18n TranslateExtension from code by calling ProvideValue directly with no
		/// service provider. The result is cast to string, so any non-string result throws
		/// InvalidCastException.
		/// </summary>
		private static string Translate(string key)
		{
			return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
		}

		#endregion

		#region MARK: - Templates

		/// <summary>
		/// Used as a DataTemplate factory, so it runs once per realized operation item.
		/// </summary>
		private object CreateOperationItem()
		{
			return CreateOperationCard("BindingContext.OnTapOperationCommand");
		}

		/// <summary>
		/// Identical card layout to the overview; only the command path differs.
		/// </summary>
		private object CreateValuedOperationItem()
		{
			return CreateOperationCard("BindingContext.OnTapValuedOperationCommand");
		}

		/// <summary>
		/// Each card has a star column for the content and a 13-unit right column that spaces
		/// adjacent cards in the horizontal list. CustomOperation inherits the item as its
		/// BindingContext.
		/// </summary>
		private Grid CreateOperationCard(string commandPath)
		{
			var itemGrid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 0,
				ColumnSpacing = 0
			};
			itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(13) });

			var contentGrid = new Grid();
			Grid.SetColumn(contentGrid, 0);
			var tapGesture = new TapGestureRecognizer();
			// The card's own BindingContext is the item, so the command is found by starting from
			// the page (movesListPage) and following "BindingContext.<command>" into the page's
			// view model. A null movesListPage here would leave the tap without a command.
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: movesListPage));
			// The "." path passes the tapped item itself as the command parameter.
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			contentGrid.GestureRecognizers.Add(tapGesture);
			contentGrid.Children.Add(new ContentView
			{
				Content = new CustomOperation
				{
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand
				}
			});
			itemGrid.Children.Add(contentGrid);
			return itemGrid;
		}

		/// <summary>
		/// A move row is laid out in five columns: a 52-unit date column, a 12-unit spacer, a
		/// 12-unit timeline column, a 2-unit spacer, and a star column for the card.
		/// </summary>
		private object CreateMoveItem()
		{
			var itemGrid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 0,
				ColumnSpacing = 0
			};
			itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(52) });
			itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12) });
			itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12) });
			itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2) });
			itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var dateGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
			dateGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			dateGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(24) });
			var dateLabel = new Label
			{
				FontSize = 14.0,
				Margin = new Thickness(0, 0, 0, 8),
				LineBreakMode = LineBreakMode.TailTruncation,
				TextColor = Color.FromHex("#1A1A1A"),
				FontFamily = "RobotoRegular"
			};
			// Formats the date as day and abbreviated month; for example, 5 March becomes "05
			// Mar". The month abbreviation follows the current culture.
			dateLabel.SetBinding(Label.TextProperty, new Binding("TheDate", stringFormat: "{0:dd MMM}"));
			dateGrid.Children.Add(dateLabel);
			Grid.SetColumn(dateGrid, 0);
			itemGrid.Children.Add(dateGrid);

			var timelineGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
			timelineGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4) });
			timelineGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(12) });
			timelineGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8) });
			timelineGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			// The dot sits in a 12-unit row inside a 12-unit column, so CornerRadius 6 makes it a
			// circle 12 units across, with a 1-unit grey border and a transparent fill.
			var dot = new Xamarin.Forms.PancakeView.PancakeView
			{
				CornerRadius = 6,
				Border = new Xamarin.Forms.PancakeView.Border { Color = Color.FromHex("#5B5E62"), Thickness = 1 },
				Content = new BoxView { BackgroundColor = Color.Transparent }
			};
			Grid.SetRow(dot, 1);
			timelineGrid.Children.Add(dot);
			// The star, 1-unit, star columns centre a 1-unit line, which runs from row 3 down to
			// the bottom of the row and joins the dot to the next move.
			var lineGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
			lineGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			lineGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
			lineGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			var line = new BoxView
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				BackgroundColor = Color.FromHex("#000000"),
				Opacity = 0.2
			};
			Grid.SetColumn(line, 1);
			lineGrid.Children.Add(line);
			Grid.SetRow(lineGrid, 3);
			timelineGrid.Children.Add(lineGrid);
			Grid.SetColumn(timelineGrid, 2);
			itemGrid.Children.Add(timelineGrid);

			// The card uses 16-unit padding rows and columns around the name in column 1 and a
			// 20-unit icon in column 3, with a 16-unit gap between them.
			var cardGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
			cardGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(16) });
			cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			cardGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(16) });
			cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
			cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
			cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
			cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
			var nameLabel = new Label
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				FontFamily = "RobotoRegular",
				FontSize = 16.0,
				TextColor = Color.FromHex("#1A1A1A")
			};
			nameLabel.SetBinding(Label.TextProperty, "Name");
			Grid.SetRow(nameLabel, 1);
			Grid.SetColumn(nameLabel, 1);
			cardGrid.Children.Add(nameLabel);
			var icon = new FFImageLoading.Forms.CachedImage
			{
				HeightRequest = 20,
				VerticalOptions = LayoutOptions.Center,
				Aspect = Aspect.AspectFit
			};
			icon.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "IconSource");
			Grid.SetRow(icon, 1);
			Grid.SetColumn(icon, 3);
			cardGrid.Children.Add(icon);

			// The Frame gives the card its white background and 20-unit rounded corners. Padding 0
			// leaves all spacing to cardGrid.
			var frame = new Frame
			{
				BackgroundColor = Color.White,
				CornerRadius = 20,
				Padding = 0,
				HasShadow = false,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Content = cardGrid
			};
			Grid.SetColumn(frame, 4);
			itemGrid.Children.Add(frame);
			return itemGrid;
		}

		/// <summary>
		/// A currency tile for the two-column grid. Binding to
		/// "BindingContext.OnTapCurrencyCommand" with the page as source reaches the view model's
		/// command, the same way the operation cards do.
		/// </summary>
		private object CreateCurrencyItem()
		{
			var tapGesture = new TapGestureRecognizer();
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTapCurrencyCommand", source: this));
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

			var frame = new Frame
			{
				Padding = new Thickness(20),
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				CornerRadius = 20,
				HasShadow = false
			};
			// The tile's background and both text colours come from the item's own BackgroundColor
			// and TextColor properties. Changing them on the item recolours the tile, provided the
			// item raises property-change notifications.
			frame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor"));
			frame.GestureRecognizers.Add(tapGesture);

			var grid = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// A star row gives the large 45-point title all the height the caption doesn't need;
			// the caption sits below it in an auto row.
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var titleLabel = new Label
			{
				FontFamily = "RobotoBold",
				FontSize = 45,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center
			};
			Grid.SetRow(titleLabel, 0);
			titleLabel.SetBinding(Label.TextProperty, new Binding("CurrencyTitle"));
			titleLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
			grid.Children.Add(titleLabel);

			var textLabel = new Label
			{
				FontFamily = "RobotoRegular",
				TextTransform = TextTransform.Uppercase,
				FontSize = 18,
				Opacity = 0.87,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center
			};
			Grid.SetRow(textLabel, 1);
			textLabel.SetBinding(Label.TextProperty, new Binding("CurrencyText"));
			textLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
			grid.Children.Add(textLabel);

			frame.Content = grid;
			return frame;
		}

		#endregion
	}
}
