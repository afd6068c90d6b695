// Stand-in for Xamarin.Forms.PancakeView: a content view with rounded corners and a border.
using System.Globalization;
using System.Linq;

namespace Xamarin.Forms.PancakeView
{
    // Dash and gap lengths of a dashed border.
    public class DashPattern
    {
        public DashPattern(params int[] pattern) => Pattern = pattern;

        public int[] Pattern { get; }
    }

    // "3, 3" -> DashPattern(3, 3).
    public class DashPatternTypeConverter
    {
        public object ConvertFromInvariantString(string value)
            => new DashPattern(value.Split(',').Select(p => int.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray());
    }

    public class Border : BindableObject
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Border), Color.Default);
        public static readonly BindableProperty ThicknessProperty = BindableProperty.Create(nameof(Thickness), typeof(int), typeof(Border), 0);
        public static readonly BindableProperty DashPatternProperty = BindableProperty.Create(nameof(DashPattern), typeof(DashPattern), typeof(Border), null);

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public int Thickness { get => (int)GetValue(ThicknessProperty); set => SetValue(ThicknessProperty, value); }
        public DashPattern DashPattern { get => (DashPattern)GetValue(DashPatternProperty); set => SetValue(DashPatternProperty, value); }
    }

    /// <summary>
    /// Only stores CornerRadius and Border; nothing here clips the content to rounded corners or
    /// draws a border, which the real PancakeView does through its platform renderers.
    /// </summary>
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));
        public static readonly BindableProperty BorderProperty = BindableProperty.Create(nameof(Border), typeof(Border), typeof(PancakeView), null,
            propertyChanged: (b, o, n) => SetInheritedBindingContext((Border)n, b.BindingContext));

        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Border Border { get => (Border)GetValue(BorderProperty); set => SetValue(BorderProperty, value); }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetInheritedBindingContext(Border, BindingContext);
        }
    }
}
