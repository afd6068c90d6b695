// Stand-ins for the Syncfusion and PanCardView list-like controls, shared part: one view per item from an item template.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Plugins
{
    internal static class ItemViews
    {
        // The view a template gives for one item, bound to that item (a ViewCell gives its View).
        public static View Create(DataTemplate template, object item)
        {
            var content = template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (view != null) view.BindingContext = item;
            return view;
        }

        // Moves a CollectionChanged handler from the old items source to the new one.
        public static void Rewatch(object oldSource, object newSource, NotifyCollectionChangedEventHandler handler)
        {
            if (oldSource is INotifyCollectionChanged o) o.CollectionChanged -= handler;
            if (newSource is INotifyCollectionChanged n) n.CollectionChanged += handler;
        }
    }

    // The item views of a list-like control, kept in step with its items source (INotifyCollectionChanged followed).
    internal sealed class RealizedItems
    {
        readonly Func<object, View> create;
        readonly Action<int, View> insert;
        readonly Action<View> remove;
        readonly List<View> views = new List<View>();
        IEnumerable source;

        public RealizedItems(Func<object, View> create, Action<int, View> insert, Action<View> remove)
        {
            this.create = create;
            this.insert = insert;
            this.remove = remove;
        }

        public void SetSource(IEnumerable value)
        {
            ItemViews.Rewatch(source, value, OnCollectionChanged);
            source = value;
            Reset();
        }

        public void Reset()
        {
            foreach (var view in views) remove(view);
            views.Clear();
            if (source == null) return;
            foreach (var item in source) Insert(views.Count, item);
        }

        void Insert(int index, object item)
        {
            var view = create(item);
            if (view == null) return;
            views.Insert(index, view);
            insert(index, view);
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0 && e.NewStartingIndex <= views.Count)
            {
                var index = e.NewStartingIndex;
                foreach (var item in e.NewItems) Insert(index++, item);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0 && e.OldStartingIndex + e.OldItems.Count <= views.Count)
            {
                for (var i = 0; i < e.OldItems.Count; i++)
                {
                    remove(views[e.OldStartingIndex]);
                    views.RemoveAt(e.OldStartingIndex);
                }
            }
            else Reset();
        }
    }
}
