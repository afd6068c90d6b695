// Stand-in for Syncfusion.SfListView.XForms (namespace Syncfusion.ListView.XForms): a list that shows one view per item of ItemsSource.
using System.Collections;
using Plugins;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum AutoFitMode { None, Height, DynamicHeight }

    public enum ItemsSourceChangeCachingStrategy { RecycleItems, RecycleTemplate, ClearItems, RetainListViewItems, RemoveAllDataTemplatesOnCollectionChanged }

    public enum Orientation { Vertical, Horizontal }

    /// <summary>
    /// Has no Single or SingleDeselect value in this stub, unlike the library's enum, which offers
    /// them next to None and Multiple.
    /// </summary>
    public enum SelectionMode { None, Multiple }

    public enum ScrollToPosition { MakeVisible, Start }

    public abstract class LayoutBase { }

    public class GridLayout : LayoutBase
    {
        public int SpanCount { get; set; } = 1;
    }

    /// <summary>
    /// Gives no layout, selection or tap handling: AutoFitMode, ItemSize, LayoutManager (with
    /// GridLayout's SpanCount) and Orientation are only stored, and there is no SelectedItem or
    /// ItemTapped, whereas the library's SfListView arranges, sizes and selects its items and
    /// raises events for taps.
    /// </summary>
    public class SfListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).items.SetSource((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).items.Reset());
        public static readonly BindableProperty AutoFitModeProperty = BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None);
        public static readonly BindableProperty IsScrollBarVisibleProperty = BindableProperty.Create(nameof(IsScrollBarVisible), typeof(bool), typeof(SfListView), true);
        public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), 40d);
        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness));
        public static readonly BindableProperty ItemsSourceChangeCachingStrategyProperty = BindableProperty.Create(nameof(ItemsSourceChangeCachingStrategy),
            typeof(ItemsSourceChangeCachingStrategy), typeof(SfListView), ItemsSourceChangeCachingStrategy.RecycleItems);
        public static readonly BindableProperty LayoutManagerProperty = BindableProperty.Create(nameof(LayoutManager), typeof(LayoutBase), typeof(SfListView), null);
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(Orientation), typeof(SfListView), Orientation.Vertical);
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.None);

        readonly RealizedItems items;

        public SfListView()
        {
            items = new RealizedItems(item => ItemViews.Create(ItemTemplate, item), InsertLogicalChild, RemoveLogicalChild);
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public bool IsScrollBarVisible { get => (bool)GetValue(IsScrollBarVisibleProperty); set => SetValue(IsScrollBarVisibleProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public ItemsSourceChangeCachingStrategy ItemsSourceChangeCachingStrategy
        {
            get => (ItemsSourceChangeCachingStrategy)GetValue(ItemsSourceChangeCachingStrategyProperty);
            set => SetValue(ItemsSourceChangeCachingStrategyProperty, value);
        }
        public LayoutBase LayoutManager { get => (LayoutBase)GetValue(LayoutManagerProperty); set => SetValue(LayoutManagerProperty, value); }
        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }

        // The scroller the items sit in.
        internal ScrollView ScrollView { get; } = new ScrollView();

        // Scrolling moves nothing on a screen without layout; the item views all stay realized.
        public void ScrollTo(object item, ScrollToPosition position, bool disableAnimation = false) { }

        public void ScrollTo(double offset, bool disableAnimation = false) { }
    }
}

namespace Syncfusion.ListView.XForms.Control.Helpers
{
    public static class SfListViewHelper
    {
        public static ScrollView GetScrollView(SfListView listView) => listView.ScrollView;
    }
}
