// Stand-in for Syncfusion.SfRating.XForms: a row of stars whose Value the user picks.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfRating.XForms
{
    public class ValueEventArgs : EventArgs
    {
        public ValueEventArgs(double value) => Value = value;

        public double Value { get; }
    }

    public class SfRatingSettings
    {
        /// <summary>
        /// RatedFill and RatedStroke are only stored in this stub, whereas SfRating paints its
        /// rated stars with them.
        /// </summary>
        public Color RatedFill { get; set; }
        public Color RatedStroke { get; set; }
    }

    public class SfRating : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(SfRating), 0d,
            propertyChanged: (b, o, n) => ((SfRating)b).ValueChanged?.Invoke(b, new ValueEventArgs((double)n)));
        public static readonly BindableProperty RatingSettingsProperty = BindableProperty.Create(nameof(RatingSettings), typeof(SfRatingSettings), typeof(SfRating), null,
            defaultValueCreator: b => new SfRatingSettings());

        public event EventHandler<ValueEventArgs> ValueChanged;

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public SfRatingSettings RatingSettings { get => (SfRatingSettings)GetValue(RatingSettingsProperty); set => SetValue(RatingSettingsProperty, value); }

        // The finger: taps a star; a read-only (disabled) rating ignores it.
        public void SendValue(double value)
        {
            if (!IsEnabled) return;
            Value = value;
        }
    }
}
