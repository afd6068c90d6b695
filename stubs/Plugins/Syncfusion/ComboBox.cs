// Stand-in for Syncfusion.SfComboBox.XForms (namespace Syncfusion.XForms.ComboBox): a drop-down that picks one item of its DataSource.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Plugins;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public enum SuggestionMode { StartsWith, Contains }

    public enum SuggestionBoxPlacement { Bottom, Top }

    /// <summary>
    /// Holds only None in this stub, so at most one item is ever selected; the library's enum also
    /// offers token and delimiter multi-selection.
    /// </summary>
    public enum MultiSelectMode { None }

    public enum TokensWrapMode { None, Wrap }

    public class TokenSettings
    {
        public Color BackgroundColor { get; set; }
        public double CornerRadius { get; set; }
        public string FontFamily { get; set; }
        public double FontSize { get; set; }
        public double Opacity { get; set; } = 1;
        public Color TextColor { get; set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object value) => Value = value;

        // The item picked; an empty string once the selection is cleared.
        public object Value { get; }
    }

    /// <summary>
    /// Draws no text box, drop-down or clear button. AllowFiltering, SuggestionMode, ItemTemplate,
    /// NoResultsFoundText and the drop-down sizes are only stored, whereas the library's SfComboBox
    /// uses them to filter suggestions as the user types and to render its drop-down list. Here a
    /// selection comes only from SelectedItem, SelectedIndex, Text or SendSelection.
    /// </summary>
    public class SfComboBox : View
    {
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfComboBox), null,
            propertyChanged: (b, o, n) => ((SfComboBox)b).OnDataSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfComboBox), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfComboBox)b).OnSelectedItemChanged(n));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfComboBox), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfComboBox)b).OnSelectedIndexChanged((int)n));
        public static readonly BindableProperty SelectedValueProperty = BindableProperty.Create(nameof(SelectedValue), typeof(object), typeof(SfComboBox), null);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfComboBox), string.Empty,
            propertyChanged: (b, o, n) => ((SfComboBox)b).OnTextChanged((string)n));
        public static readonly BindableProperty DisplayMemberPathProperty = BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(SfComboBox), null,
            propertyChanged: (b, o, n) => ((SfComboBox)b).ShowText(((SfComboBox)b).SelectedItem));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfComboBox), null);
        public static readonly BindableProperty AllowFilteringProperty = BindableProperty.Create(nameof(AllowFiltering), typeof(bool), typeof(SfComboBox), false);
        /// <summary>
        /// No code in this stub reads this flag, so a Text equal to an item's display text selects
        /// that item either way; in the library, a box that is not in editable mode takes no typed
        /// text.
        /// </summary>
        public static readonly BindableProperty IsEditableModeProperty = BindableProperty.Create(nameof(IsEditableMode), typeof(bool), typeof(SfComboBox), false);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfComboBox), Color.Default);
        public static readonly BindableProperty ShowBorderProperty = BindableProperty.Create(nameof(ShowBorder), typeof(bool), typeof(SfComboBox), true);
        /// <summary>
        /// Only stored: there is no clear button here, so clearing goes through SendSelection(-1)
        /// or a null SelectedItem.
        /// </summary>
        public static readonly BindableProperty ShowClearButtonProperty = BindableProperty.Create(nameof(ShowClearButton), typeof(bool), typeof(SfComboBox), true);
        public static readonly BindableProperty ShowSuggestionsOnFocusProperty = BindableProperty.Create(nameof(ShowSuggestionsOnFocus), typeof(bool), typeof(SfComboBox), false);
        public static readonly BindableProperty SuggestionModeProperty = BindableProperty.Create(nameof(SuggestionMode), typeof(SuggestionMode), typeof(SfComboBox), SuggestionMode.StartsWith);
        public static readonly BindableProperty SuggestionBoxPlacementProperty = BindableProperty.Create(nameof(SuggestionBoxPlacement), typeof(SuggestionBoxPlacement), typeof(SfComboBox), SuggestionBoxPlacement.Bottom);
        public static readonly BindableProperty MultiSelectModeProperty = BindableProperty.Create(nameof(MultiSelectMode), typeof(MultiSelectMode), typeof(SfComboBox), MultiSelectMode.None);
        public static readonly BindableProperty TokensWrapModeProperty = BindableProperty.Create(nameof(TokensWrapMode), typeof(TokensWrapMode), typeof(SfComboBox), TokensWrapMode.None);
        public static readonly BindableProperty TokenSettingsProperty = BindableProperty.Create(nameof(TokenSettings), typeof(TokenSettings), typeof(SfComboBox), null);
        public static readonly BindableProperty NoResultsFoundTextProperty = BindableProperty.Create(nameof(NoResultsFoundText), typeof(string), typeof(SfComboBox), null);
        public static readonly BindableProperty NoResultsFoundTextColorProperty = BindableProperty.Create(nameof(NoResultsFoundTextColor), typeof(Color), typeof(SfComboBox), Color.Default);
        public static readonly BindableProperty NoResultsFoundFontSizeProperty = BindableProperty.Create(nameof(NoResultsFoundFontSize), typeof(double), typeof(SfComboBox), 14d);
        public static readonly BindableProperty NoResultsFoundFontAttributesProperty = BindableProperty.Create(nameof(NoResultsFoundFontAttributes), typeof(FontAttributes), typeof(SfComboBox), FontAttributes.None);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(SfComboBox), null);
        public static readonly BindableProperty TextSizeProperty = BindableProperty.Create(nameof(TextSize), typeof(double), typeof(SfComboBox), 14d);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfComboBox), Color.Default);
        public static readonly BindableProperty DropDownTextSizeProperty = BindableProperty.Create(nameof(DropDownTextSize), typeof(double), typeof(SfComboBox), 14d);
        public static readonly BindableProperty DropDownCornerRadiusProperty = BindableProperty.Create(nameof(DropDownCornerRadius), typeof(double), typeof(SfComboBox), 0d);
        public static readonly BindableProperty DropDownItemHeightProperty = BindableProperty.Create(nameof(DropDownItemHeight), typeof(double), typeof(SfComboBox), 50d);
        public static readonly BindableProperty MaximumDropDownHeightProperty = BindableProperty.Create(nameof(MaximumDropDownHeight), typeof(double), typeof(SfComboBox), 400d);
        public static readonly BindableProperty ItemPaddingProperty = BindableProperty.Create(nameof(ItemPadding), typeof(Thickness), typeof(SfComboBox), default(Thickness));
        public static readonly BindableProperty EnableAutoSizeProperty = BindableProperty.Create(nameof(EnableAutoSize), typeof(bool), typeof(SfComboBox), false);
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(SfComboBox), Keyboard.Default);

        bool syncing;
        bool showingText;
        bool typing;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable DataSource { get => (IEnumerable)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedValue { get => GetValue(SelectedValueProperty); set => SetValue(SelectedValueProperty, value); }
        // The text in the box: the DisplayMemberPath value of the selected item; typing an item's text selects it.
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string DisplayMemberPath { get => (string)GetValue(DisplayMemberPathProperty); set => SetValue(DisplayMemberPathProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public bool AllowFiltering { get => (bool)GetValue(AllowFilteringProperty); set => SetValue(AllowFilteringProperty, value); }
        public bool IsEditableMode { get => (bool)GetValue(IsEditableModeProperty); set => SetValue(IsEditableModeProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public bool ShowBorder { get => (bool)GetValue(ShowBorderProperty); set => SetValue(ShowBorderProperty, value); }
        public bool ShowClearButton { get => (bool)GetValue(ShowClearButtonProperty); set => SetValue(ShowClearButtonProperty, value); }
        public bool ShowSuggestionsOnFocus { get => (bool)GetValue(ShowSuggestionsOnFocusProperty); set => SetValue(ShowSuggestionsOnFocusProperty, value); }
        public SuggestionMode SuggestionMode { get => (SuggestionMode)GetValue(SuggestionModeProperty); set => SetValue(SuggestionModeProperty, value); }
        public SuggestionBoxPlacement SuggestionBoxPlacement { get => (SuggestionBoxPlacement)GetValue(SuggestionBoxPlacementProperty); set => SetValue(SuggestionBoxPlacementProperty, value); }
        public MultiSelectMode MultiSelectMode { get => (MultiSelectMode)GetValue(MultiSelectModeProperty); set => SetValue(MultiSelectModeProperty, value); }
        public TokensWrapMode TokensWrapMode { get => (TokensWrapMode)GetValue(TokensWrapModeProperty); set => SetValue(TokensWrapModeProperty, value); }
        public TokenSettings TokenSettings { get => (TokenSettings)GetValue(TokenSettingsProperty); set => SetValue(TokenSettingsProperty, value); }
        public string NoResultsFoundText { get => (string)GetValue(NoResultsFoundTextProperty); set => SetValue(NoResultsFoundTextProperty, value); }
        public Color NoResultsFoundTextColor { get => (Color)GetValue(NoResultsFoundTextColorProperty); set => SetValue(NoResultsFoundTextColorProperty, value); }
        public double NoResultsFoundFontSize { get => (double)GetValue(NoResultsFoundFontSizeProperty); set => SetValue(NoResultsFoundFontSizeProperty, value); }
        public FontAttributes NoResultsFoundFontAttributes { get => (FontAttributes)GetValue(NoResultsFoundFontAttributesProperty); set => SetValue(NoResultsFoundFontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public double TextSize { get => (double)GetValue(TextSizeProperty); set => SetValue(TextSizeProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double DropDownTextSize { get => (double)GetValue(DropDownTextSizeProperty); set => SetValue(DropDownTextSizeProperty, value); }
        public double DropDownCornerRadius { get => (double)GetValue(DropDownCornerRadiusProperty); set => SetValue(DropDownCornerRadiusProperty, value); }
        public double DropDownItemHeight { get => (double)GetValue(DropDownItemHeightProperty); set => SetValue(DropDownItemHeightProperty, value); }
        public double MaximumDropDownHeight { get => (double)GetValue(MaximumDropDownHeightProperty); set => SetValue(MaximumDropDownHeightProperty, value); }
        public Thickness ItemPadding { get => (Thickness)GetValue(ItemPaddingProperty); set => SetValue(ItemPaddingProperty, value); }
        public bool EnableAutoSize { get => (bool)GetValue(EnableAutoSizeProperty); set => SetValue(EnableAutoSizeProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }

        // The finger: picks the item at this index of DataSource (-1 clears the selection).
        public void SendSelection(int index) => SelectedIndex = index;

        // The text the drop-down shows for an item.
        internal string DisplayText(object item)
        {
            if (item == null) return string.Empty;
            var path = DisplayMemberPath;
            var value = string.IsNullOrEmpty(path) ? item : item.GetType().GetProperty(path)?.GetValue(item);
            return Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
        }

        void OnDataSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            ItemViews.Rewatch(oldSource, newSource, OnDataSourceCollectionChanged);
            Resync();
        }

        void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Resync();

        // An item set before the list held it becomes the selection once the list holds it.
        void Resync()
        {
            var before = SelectedIndex;
            SyncIndex();
            if (before < 0 && SelectedIndex >= 0) Selected(SelectedItem);
        }

        void SyncIndex()
        {
            if (syncing) return;
            syncing = true;
            try { SelectedIndex = IndexOf(SelectedItem); }
            finally { syncing = false; }
        }

        int IndexOf(object item)
        {
            if (item == null || DataSource == null) return -1;
            var index = 0;
            foreach (var candidate in DataSource)
            {
                if (Equals(candidate, item)) return index;
                index++;
            }
            return -1;
        }

        void OnSelectedIndexChanged(int index)
        {
            if (syncing) return;
            var item = index >= 0 ? DataSource?.Cast<object>().ElementAtOrDefault(index) : null;
            syncing = true;
            try { SelectedItem = item; }
            finally { syncing = false; }
            Selected(item);
        }

        void OnSelectedItemChanged(object item)
        {
            if (syncing) return;
            var before = SelectedIndex;
            SyncIndex();
            // An item that is not in the list selects nothing: going from nothing to nothing is no change of the selection.
            if (before < 0 && SelectedIndex < 0) { ShowText(item); return; }
            Selected(item);
        }

        void Selected(object item)
        {
            SelectedValue = item;
            ShowText(item);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(item ?? string.Empty));
        }

        void ShowText(object item)
        {
            if (typing && item == null) return;
            showingText = true;
            try { Text = DisplayText(item); }
            finally { showingText = false; }
        }

        void OnTextChanged(string text)
        {
            if (showingText || DataSource == null) return;
            typing = true;
            // Selects only on a whole display text equal to an item's, ignoring case, so "ap"
            // selects nothing when the only item is "Apple"; the library's box instead filters its
            // suggestion list by SuggestionMode while the user types.
            try { SelectedItem = DataSource.Cast<object>().FirstOrDefault(i => string.Equals(DisplayText(i), text, StringComparison.CurrentCultureIgnoreCase)); }
            finally { typing = false; }
        }
    }
}
