// Stand-in for CardsView (PanCardView): a swiped carousel showing the view of its SelectedIndex item, with an indicators control.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Plugins;
using Xamarin.Forms;

namespace PanCardView
{
    // Logical children: the view of the current item (from ItemTemplate), then Children (e.g. an IndicatorsControl).
    [ContentProperty(nameof(Children))]
    public class CarouselView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CarouselView), null,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnItemsSourceChanged((IList)o, (IList)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselView), null,
            propertyChanged: (b, o, n) => ((CarouselView)b).ShowCurrent());
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).ShowCurrent());
        public static readonly BindableProperty IsCyclicalProperty = BindableProperty.Create(nameof(IsCyclical), typeof(bool), typeof(CarouselView), true);

        readonly ObservableCollection<View> children = new ObservableCollection<View>();
        View current;

        public CarouselView()
        {
            children.CollectionChanged += (s, e) =>
            {
                foreach (var view in e.NewItems?.Cast<View>() ?? Enumerable.Empty<View>()) AddLogicalChild(view);
            };
        }

        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public bool IsCyclical { get => (bool)GetValue(IsCyclicalProperty); set => SetValue(IsCyclicalProperty, value); }
        public IList<View> Children => children;

        // The finger: swipes to the item at this index (the carousel is not cyclical: past either end it stays).
        public void SendPosition(int index)
        {
            // IsCyclical is ignored, so past either end the index stays, whereas PanCardView wraps
            // around to the other end when IsCyclical is true.
            if (index < 0 || index >= (ItemsSource?.Count ?? 0)) return;
            SelectedIndex = index;
        }

        void OnItemsSourceChanged(IList oldSource, IList newSource)
        {
            ItemViews.Rewatch(oldSource, newSource, OnItemsChanged);
            ShowCurrent();
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowCurrent();

        void ShowCurrent()
        {
            var items = ItemsSource;
            var index = SelectedIndex;
            var item = items != null && index >= 0 && index < items.Count ? items[index] : null;
            if (current != null && ReferenceEquals(current.BindingContext, item)) return;
            RemoveLogicalChild(current);
            current = item != null ? ItemViews.Create(ItemTemplate, item) : null;
            if (current != null) InsertLogicalChild(0, current);
        }
    }
}

namespace PanCardView.Controls
{
    /// <summary>
    /// Draws no indicator dots, unlike PanCardView's IndicatorsControl; it only holds the two
    /// styles.
    /// </summary>
    public class IndicatorsControl : View
    {
        public static readonly BindableProperty SelectedIndicatorStyleProperty = BindableProperty.Create(nameof(SelectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl), null);
        public static readonly BindableProperty UnselectedIndicatorStyleProperty = BindableProperty.Create(nameof(UnselectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl), null);

        public Style SelectedIndicatorStyle { get => (Style)GetValue(SelectedIndicatorStyleProperty); set => SetValue(SelectedIndicatorStyleProperty, value); }
        public Style UnselectedIndicatorStyle { get => (Style)GetValue(UnselectedIndicatorStyleProperty); set => SetValue(UnselectedIndicatorStyleProperty, value); }
    }
}

namespace PanCardView.Extensions
{
    public static class CardViewExtensions
    {
        // The index of a position in a ring of itemsCount items (-1 for no items).
        public static int ToCyclicalIndex(this int index, int itemsCount)
        {
            if (itemsCount <= 0) return -1;
            var cyclical = index % itemsCount;
            return cyclical < 0 ? cyclical + itemsCount : cyclical;
        }
    }
}
