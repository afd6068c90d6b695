// Stand-in for Syncfusion.Buttons.XForms (namespace Syncfusion.XForms.Buttons): button, chip and chip group, check box, radio button and group.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>
    /// Draws nothing, unlike Syncfusion's SfButton, which renders its text, border and background;
    /// it only holds properties and raises Clicked.
    /// </summary>
    public class SfButton : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfButton), string.Empty);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SfButton), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfButton), Color.Default);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(SfButton), null);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfButton), 14d);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfButton), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(SfButton), 0d);
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(Thickness), typeof(SfButton), default(Thickness));
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(SfButton), default(Thickness));
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(SfButton), default(Thickness));

        public event EventHandler Clicked;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Thickness BorderThickness { get => (Thickness)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
        public Thickness CornerRadius { get => (Thickness)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

        // The finger: a tap runs the command (when it can execute) and raises Clicked; a disabled button ignores it.
        public void SendClicked()
        {
            if (!IsEnabled) return;
            var command = Command;
            // The command always gets a null parameter: there is no CommandParameter property
            // here, unlike Syncfusion's SfButton.
            if (command != null && command.CanExecute(null)) command.Execute(null);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class SfChip : SfButton { }

    /// <summary>
    /// Only Input and Choice here; Syncfusion's SfChipsType also has Filter and Action.
    /// </summary>
    public enum SfChipsType { Input, Choice }

    /// <summary>
    /// Only Single here; Syncfusion's ChoiceMode also has other modes, such as Multiple.
    /// </summary>
    public enum ChoiceMode { Single }

    // Chips of Items are its logical children; tapping one (SendClicked) selects it.
    public class SfChipGroup : View
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfChipGroup), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfChipGroup)b).SelectionChanged?.Invoke(b, new Syncfusion.Buttons.XForms.SfChip.SelectionChangedEventArgs()));
        public static readonly BindableProperty ChipLayoutProperty = BindableProperty.Create(nameof(ChipLayout), typeof(Layout<View>), typeof(SfChipGroup), null);
        public static readonly BindableProperty SelectedChipBackgroundColorProperty = BindableProperty.Create(nameof(SelectedChipBackgroundColor), typeof(Color), typeof(SfChipGroup), Color.Default);
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(SfChipsType), typeof(SfChipGroup), SfChipsType.Input);
        public static readonly BindableProperty ChoiceModeProperty = BindableProperty.Create(nameof(ChoiceMode), typeof(ChoiceMode), typeof(SfChipGroup), ChoiceMode.Single);

        public SfChipGroup()
        {
            Items.CollectionChanged += OnItemsChanged;
        }

        public event EventHandler<Syncfusion.Buttons.XForms.SfChip.SelectionChangedEventArgs> SelectionChanged;

        public ObservableCollection<SfChip> Items { get; } = new ObservableCollection<SfChip>();
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public Layout<View> ChipLayout { get => (Layout<View>)GetValue(ChipLayoutProperty); set => SetValue(ChipLayoutProperty, value); }
        public Color SelectedChipBackgroundColor { get => (Color)GetValue(SelectedChipBackgroundColorProperty); set => SetValue(SelectedChipBackgroundColorProperty, value); }
        public SfChipsType Type { get => (SfChipsType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
        public ChoiceMode ChoiceMode { get => (ChoiceMode)GetValue(ChoiceModeProperty); set => SetValue(ChoiceModeProperty, value); }

        // The finger: selects this chip (or the chip at this index of Items).
        public void SendSelection(object item) => SelectedItem = item is int index ? Items[index] : item;

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var chip in Items.Where(c => c.Parent != this))
            {
                chip.Clicked += OnChipClicked;
                AddLogicalChild(chip);
            }
        }

        void OnChipClicked(object sender, EventArgs e)
        {
            if (Type == SfChipsType.Choice) SelectedItem = sender;
        }
    }

    public class SfCheckBox : View
    {
        /// <summary>
        /// IsChecked is a plain bool here, so there is no third state and no StateChanged event,
        /// unlike Syncfusion's SfCheckBox, whose IsChecked is bool? with IsThreeState.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(SfCheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfCheckBox)b).OnCheckedChanged((bool)n));
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfCheckBox), string.Empty);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfCheckBox), Color.Default);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(SfCheckBox), null);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfCheckBox), 14d);
        public static readonly BindableProperty CheckedColorProperty = BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(SfCheckBox), Color.Default);
        public static readonly BindableProperty UncheckedColorProperty = BindableProperty.Create(nameof(UncheckedColor), typeof(Color), typeof(SfCheckBox), Color.Default);
        public static readonly BindableProperty TickColorProperty = BindableProperty.Create(nameof(TickColor), typeof(Color), typeof(SfCheckBox), Color.Default);
        public static readonly BindableProperty ControlSizeProperty = BindableProperty.Create(nameof(ControlSize), typeof(double), typeof(SfCheckBox), -1d);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(SfCheckBox), 0d);
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(SfCheckBox), LineBreakMode.NoWrap);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(SfCheckBox), default(Thickness));

        // The finger for a check box: set IsChecked (bound values follow, TwoWay by default).
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public Color CheckedColor { get => (Color)GetValue(CheckedColorProperty); set => SetValue(CheckedColorProperty, value); }
        public Color UncheckedColor { get => (Color)GetValue(UncheckedColorProperty); set => SetValue(UncheckedColorProperty, value); }
        public Color TickColor { get => (Color)GetValue(TickColorProperty); set => SetValue(TickColorProperty, value); }
        public double ControlSize { get => (double)GetValue(ControlSizeProperty); set => SetValue(ControlSizeProperty, value); }
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

        protected virtual void OnCheckedChanged(bool isChecked) { }
    }

    // A key shared by radio buttons in different containers: checking one unchecks the others holding the same key.
    public class SfRadioGroupKey
    {
        internal List<SfRadioButton> Buttons { get; } = new List<SfRadioButton>();
    }

    public class SfRadioButton : SfCheckBox
    {
        public static readonly BindableProperty GroupKeyProperty = BindableProperty.Create(nameof(GroupKey), typeof(SfRadioGroupKey), typeof(SfRadioButton), null,
            propertyChanged: (b, o, n) => ((SfRadioGroupKey)n)?.Buttons.Add((SfRadioButton)b));

        public SfRadioGroupKey GroupKey { get => (SfRadioGroupKey)GetValue(GroupKeyProperty); set => SetValue(GroupKeyProperty, value); }

        // The finger: a tap checks a radio button (tapping it again leaves it checked).
        public void SendChecked() => IsChecked = true;

        protected override void OnCheckedChanged(bool isChecked)
        {
            if (!isChecked) return;
            var group = Parent as SfRadioGroup;
            var others = (group?.Children.OfType<SfRadioButton>() ?? Enumerable.Empty<SfRadioButton>()).Concat(GroupKey?.Buttons ?? Enumerable.Empty<SfRadioButton>());
            foreach (var other in others.Where(o => o != this).ToList()) other.IsChecked = false;
            group?.OnChecked(this);
        }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(object value) => Value = value;

        // The radio button now checked.
        public object Value { get; }
    }

    public class SfRadioGroup : StackLayout
    {
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        internal void OnChecked(SfRadioButton button) => CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(button));
    }
}

namespace Syncfusion.Buttons.XForms.SfChip
{
    /// <summary>
    /// Carries no data, unlike Syncfusion's, which gives the added and removed items.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs { }
}
