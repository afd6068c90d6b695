// Stand-in for Xamarin.Forms: CollectionView and BindableLayout (one view per item, from the item template, kept in step with the source).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class ParameterAttribute : Attribute
    {
        public ParameterAttribute(string name) => Name = name;
        public string Name { get; }
    }

    public interface IItemsLayout { }

    public abstract class ItemsLayout : BindableObject, IItemsLayout
    {
        protected ItemsLayout([Parameter("Orientation")] ItemsLayoutOrientation orientation) => Orientation = orientation;
        public ItemsLayoutOrientation Orientation { get; }
    }

    public class LinearItemsLayout : ItemsLayout
    {
        /// <summary>
        /// Xamarin.Forms rejects a negative ItemSpacing; this stub stores any value.
        /// </summary>
        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(double), typeof(LinearItemsLayout), 0d);

        public LinearItemsLayout([Parameter("Orientation")] ItemsLayoutOrientation orientation) : base(orientation) { }

        public double ItemSpacing { get => (double)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
    }

    public class GridItemsLayout : ItemsLayout
    {
        /// <summary>
        /// Xamarin.Forms rejects a Span below 1 and negative item spacings; these stub properties
        /// store any value.
        /// </summary>
        public static readonly BindableProperty SpanProperty = BindableProperty.Create(nameof(Span), typeof(int), typeof(GridItemsLayout), 1);
        public static readonly BindableProperty VerticalItemSpacingProperty = BindableProperty.Create(nameof(VerticalItemSpacing), typeof(double), typeof(GridItemsLayout), 0d);
        public static readonly BindableProperty HorizontalItemSpacingProperty = BindableProperty.Create(nameof(HorizontalItemSpacing), typeof(double), typeof(GridItemsLayout), 0d);

        public GridItemsLayout([Parameter("Orientation")] ItemsLayoutOrientation orientation) : base(orientation) { }

        public int Span { get => (int)GetValue(SpanProperty); set => SetValue(SpanProperty, value); }
        public double VerticalItemSpacing { get => (double)GetValue(VerticalItemSpacingProperty); set => SetValue(VerticalItemSpacingProperty, value); }
        public double HorizontalItemSpacing { get => (double)GetValue(HorizontalItemSpacingProperty); set => SetValue(HorizontalItemSpacingProperty, value); }
    }

    // Makes and keeps one view per item of a source; the owner decides where the views go.
    internal sealed class ItemViews
    {
        readonly Action<int, View> insert;
        readonly Action<View> remove;
        readonly List<View> views = new List<View>();
        INotifyCollectionChanged observed;
        IEnumerable source;
        DataTemplate template;

        public ItemViews(Action<int, View> insert, Action<View> remove)
        {
            this.insert = insert;
            this.remove = remove;
        }

        public void Reset(IEnumerable newSource, DataTemplate newTemplate)
        {
            if (observed != null) observed.CollectionChanged -= OnCollectionChanged;
            observed = null;
            source = newSource;
            template = newTemplate;
            Rebuild();
            if (source is INotifyCollectionChanged ncc)
            {
                observed = ncc;
                ncc.CollectionChanged += OnCollectionChanged;
            }
        }

        View Make(object item)
        {
            var content = template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (view == null) view = new Label { Text = item?.ToString() };
            view.BindingContext = item;
            return view;
        }

        void Rebuild()
        {
            foreach (var view in views) remove(view);
            views.Clear();
            if (source == null) return;
            foreach (var item in source.Cast<object>().ToList()) Add(views.Count, item);
        }

        void Add(int index, object item)
        {
            var view = Make(item);
            views.Insert(index, view);
            insert(index, view);
        }

        void RemoveAt(int index)
        {
            var view = views[index];
            views.RemoveAt(index);
            remove(view);
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0:
                    for (var i = 0; i < e.NewItems.Count; i++) Add(e.NewStartingIndex + i, e.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0:
                    for (var i = 0; i < e.OldItems.Count; i++) RemoveAt(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace when e.NewStartingIndex >= 0:
                    for (var i = 0; i < e.OldItems.Count; i++) RemoveAt(e.NewStartingIndex);
                    for (var i = 0; i < e.NewItems.Count; i++) Add(e.NewStartingIndex + i, e.NewItems[i]);
                    break;
                default:
                    Rebuild();
                    break;
            }
        }
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Realize());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Realize());
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);

        readonly ItemViews itemViews;

        internal ItemsView() => itemViews = new ItemViews((i, v) => InsertLogicalChild(i, v), RemoveLogicalChild);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        bool realizing;

        // As the native list does, the item views are made at the next layout pass, after the code that gave the items has run.
        void Realize()
        {
            if (realizing) return;
            realizing = true;
            Device.BeginInvokeOnMainThread(() =>
            {
                realizing = false;
                itemViews.Reset(ItemsSource, ItemTemplate);
            });
        }
    }

    public class StructuredItemsView : ItemsView
    {
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(IItemsLayout), typeof(StructuredItemsView), null,
            defaultValueCreator: b => new LinearItemsLayout(ItemsLayoutOrientation.Vertical));
        public static readonly BindableProperty ItemSizingStrategyProperty = BindableProperty.Create(nameof(ItemSizingStrategy), typeof(ItemSizingStrategy), typeof(StructuredItemsView), ItemSizingStrategy.MeasureAllItems);

        internal StructuredItemsView() { }

        public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public ItemSizingStrategy ItemSizingStrategy { get => (ItemSizingStrategy)GetValue(ItemSizingStrategyProperty); set => SetValue(ItemSizingStrategyProperty, value); }
    }

    public class SelectableItemsView : StructuredItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SelectableItemsView), SelectionMode.None);

        internal SelectableItemsView() { }

        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
    }

    public class GroupableItemsView : SelectableItemsView
    {
        internal GroupableItemsView() { }
    }

    public class CollectionView : GroupableItemsView { }

    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Realize(b));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => Realize(b));
        static readonly BindableProperty ItemViewsProperty = BindableProperty.CreateAttached("ItemViews", typeof(object), typeof(Layout<View>), null);

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);

        // The layout's Children become the item views.
        static void Realize(BindableObject bindable)
        {
            var layout = (Layout<View>)bindable;
            var views = (ItemViews)layout.GetValue(ItemViewsProperty);
            if (views == null)
            {
                views = new ItemViews((i, v) => layout.Children.Insert(i, v), v => layout.Children.Remove(v));
                layout.SetValue(ItemViewsProperty, views);
            }
            views.Reset(GetItemsSource(layout), GetItemTemplate(layout));
        }
    }
}
