// Stand-in for Syncfusion.SfCalendar.XForms: a month calendar whose picked date range is SelectedRange.
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public enum SelectionMode { SingleSelection, RangeSelection }

    /// <summary>
    /// Empty in this stub, so a picked range carries no dates; the library's SelectionRange holds
    /// the range's StartDate and EndDate.
    /// </summary>
    public class SelectionRange
    {
    }

    public class MonthViewSettings
    {
        public Color DateSelectionColor { get; set; }
        public double DayFontSize { get; set; }
        public string DayHeaderFontFamily { get; set; }
        public double DayHeaderFontSize { get; set; }
        public FontAttributes HeaderFontAttributes { get; set; }
        public string HeaderFontFamily { get; set; }
        public double HeaderFontSize { get; set; }
        public Color HeaderTextColor { get; set; }
        public Color SelectedDayTextColor { get; set; }
        public double SelectionRadius { get; set; }
    }

    public class SfCalendar : View
    {
        public static readonly BindableProperty SelectedRangeProperty = BindableProperty.Create(nameof(SelectedRange), typeof(SelectionRange), typeof(SfCalendar), null, BindingMode.TwoWay);
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfCalendar), SelectionMode.SingleSelection);
        public static readonly BindableProperty MonthViewSettingsProperty = BindableProperty.Create(nameof(MonthViewSettings), typeof(MonthViewSettings), typeof(SfCalendar), null,
            defaultValueCreator: b => new MonthViewSettings());

        // The finger for a range: set SelectedRange (the bound value follows, TwoWay by default).
        public SelectionRange SelectedRange { get => (SelectionRange)GetValue(SelectedRangeProperty); set => SetValue(SelectedRangeProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public MonthViewSettings MonthViewSettings { get => (MonthViewSettings)GetValue(MonthViewSettingsProperty); set => SetValue(MonthViewSettingsProperty, value); }
    }
}
