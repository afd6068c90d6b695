// Stand-in for Syncfusion.SfTabView.XForms (namespace Syncfusion.XForms.TabView): tabs with a header each and one selected tab.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(string name) => Name = name;

        // The title of the tab now selected.
        public string Name { get; }
    }

    public class SelectionIndicatorSettings
    {
        public Color Color { get; set; }
        public double StrokeThickness { get; set; }
    }

    public class TabItemCollection : ObservableCollection<SfTabItem> { }

    // A tab: its header (Title or HeaderContent) and the Content shown while it is selected.
    [ContentProperty(nameof(Content))]
    public class SfTabItem : BindableObject
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SfTabItem), string.Empty);
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(SfTabItem), null,
            propertyChanged: (b, o, n) => ((SfTabItem)b).Panel.SetChild((View)n));
        public static readonly BindableProperty HeaderContentProperty = BindableProperty.Create(nameof(HeaderContent), typeof(View), typeof(SfTabItem), null,
            propertyChanged: (b, o, n) => ((SfTabItem)b).Header.SetChild((View)n));
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(SfTabItem), false,
            propertyChanged: (b, o, n) => ((SfTabItem)b).Panel.IsVisible = (bool)n);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(SfTabItem), true,
            propertyChanged: (b, o, n) => ((SfTabItem)b).Header.IsVisible = (bool)n);
        /// <summary>
        /// SelectionColor and the TitleFont properties are only stored in this stub, whereas
        /// SfTabView draws the header text and the selection with them.
        /// </summary>
        public static readonly BindableProperty SelectionColorProperty = BindableProperty.Create(nameof(SelectionColor), typeof(Color), typeof(SfTabItem), Color.Default);
        public static readonly BindableProperty TitleFontColorProperty = BindableProperty.Create(nameof(TitleFontColor), typeof(Color), typeof(SfTabItem), Color.Default);
        public static readonly BindableProperty TitleFontFamilyProperty = BindableProperty.Create(nameof(TitleFontFamily), typeof(string), typeof(SfTabItem), null);
        public static readonly BindableProperty TitleFontSizeProperty = BindableProperty.Create(nameof(TitleFontSize), typeof(double), typeof(SfTabItem), 14d);

        public SfTabItem()
        {
            Header = new TabPart(this, true);
            Panel = new TabPart(this, false) { IsVisible = false };
        }

        internal SfTabView Owner { get; set; }
        internal TabPart Header { get; }
        internal TabPart Panel { get; }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public View HeaderContent { get => (View)GetValue(HeaderContentProperty); set => SetValue(HeaderContentProperty, value); }
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); internal set => SetValue(IsSelectedProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public Color SelectionColor { get => (Color)GetValue(SelectionColorProperty); set => SetValue(SelectionColorProperty, value); }
        public Color TitleFontColor { get => (Color)GetValue(TitleFontColorProperty); set => SetValue(TitleFontColorProperty, value); }
        public string TitleFontFamily { get => (string)GetValue(TitleFontFamilyProperty); set => SetValue(TitleFontFamilyProperty, value); }
        public double TitleFontSize { get => (double)GetValue(TitleFontSizeProperty); set => SetValue(TitleFontSizeProperty, value); }
    }

    // A tab as the screen shows it: the header part reads the tab's Title (holding its HeaderContent) and selects the tab when
    // tapped; the content part holds its Content and is visible only while the tab is selected.
    sealed class TabPart : View
    {
        readonly SfTabItem item;
        readonly bool isHeader;
        View child;

        public TabPart(SfTabItem item, bool isHeader)
        {
            this.item = item;
            this.isHeader = isHeader;
        }

        public string Text => isHeader ? item.Title : null;

        public void SendClicked()
        {
            if (isHeader) item.Owner?.SendSelection(item.Owner.Items.IndexOf(item));
        }

        internal void SetChild(View view)
        {
            RemoveLogicalChild(child);
            child = view;
            AddLogicalChild(view);
        }
    }

    [ContentProperty(nameof(Items))]
    public class SfTabView : View
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfTabView)b).OnSelectedIndexChanged());
        /// <summary>
        /// EnableSwiping is only stored here and no swipe ever changes the tab, whereas SfTabView
        /// lets the user swipe between tabs while it is true.
        /// </summary>
        public static readonly BindableProperty EnableSwipingProperty = BindableProperty.Create(nameof(EnableSwiping), typeof(bool), typeof(SfTabView), true);
        /// <summary>
        /// VisibleHeaderCount and SelectionIndicatorSettings are only stored here and change no
        /// layout or drawing, unlike SfTabView, which sizes the headers and draws the indicator by
        /// them.
        /// </summary>
        public static readonly BindableProperty VisibleHeaderCountProperty = BindableProperty.Create(nameof(VisibleHeaderCount), typeof(double), typeof(SfTabView), -1d);
        public static readonly BindableProperty SelectionIndicatorSettingsProperty = BindableProperty.Create(nameof(SelectionIndicatorSettings), typeof(SelectionIndicatorSettings),
            typeof(SfTabView), null);

        readonly List<SfTabItem> attached = new List<SfTabItem>();

        public SfTabView()
        {
            Items.CollectionChanged += OnItemsChanged;
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public TabItemCollection Items { get; } = new TabItemCollection();
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public bool EnableSwiping { get => (bool)GetValue(EnableSwipingProperty); set => SetValue(EnableSwipingProperty, value); }
        public double VisibleHeaderCount { get => (double)GetValue(VisibleHeaderCountProperty); set => SetValue(VisibleHeaderCountProperty, value); }
        public SelectionIndicatorSettings SelectionIndicatorSettings
        {
            get => (SelectionIndicatorSettings)GetValue(SelectionIndicatorSettingsProperty);
            set => SetValue(SelectionIndicatorSettingsProperty, value);
        }

        // The finger: taps the header of the tab at this index.
        public void SendSelection(int index) => SelectedIndex = index;

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            for (var i = 0; i < Items.Count; i++)
                if (!attached.Contains(Items[i])) Attach(Items[i], i);
            UpdateSelection();
        }

        void Attach(SfTabItem item, int index)
        {
            attached.Add(item);
            item.Owner = this;
            SetInheritedBindingContext(item, BindingContext);
            InsertLogicalChild(index, item.Header);
            AddLogicalChild(item.Panel);
        }

        void UpdateSelection()
        {
            for (var i = 0; i < Items.Count; i++) Items[i].IsSelected = i == SelectedIndex;
        }

        void OnSelectedIndexChanged()
        {
            UpdateSelection();
            var selected = SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(selected?.Title));
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var item in Items) SetInheritedBindingContext(item, BindingContext);
        }
    }
}
