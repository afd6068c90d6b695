// Stand-in for Syncfusion.Core.XForms (namespace Syncfusion.XForms.AvatarView): a round avatar drawn from AvatarName.
using Xamarin.Forms;

namespace Syncfusion.XForms.AvatarView
{
    /// <summary>
    /// Only Initials here; Syncfusion's ContentType also has other values, such as CustomImage.
    /// </summary>
    public enum ContentType { Initials }

    public enum InitialsType { SingleCharacter, DoubleCharacter }

    /// <summary>
    /// Holds its properties only, so no initials, border or background are drawn, unlike
    /// Syncfusion's SfAvatarView.
    /// </summary>
    public class SfAvatarView : View
    {
        public static readonly BindableProperty AvatarNameProperty = BindableProperty.Create(nameof(AvatarName), typeof(string), typeof(SfAvatarView), string.Empty);
        public static readonly BindableProperty ContentTypeProperty = BindableProperty.Create(nameof(ContentType), typeof(ContentType), typeof(SfAvatarView), ContentType.Initials);
        public static readonly BindableProperty InitialsTypeProperty = BindableProperty.Create(nameof(InitialsType), typeof(InitialsType), typeof(SfAvatarView), InitialsType.SingleCharacter);
        public static readonly BindableProperty InitialsColorProperty = BindableProperty.Create(nameof(InitialsColor), typeof(Color), typeof(SfAvatarView), Color.Default);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfAvatarView), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(SfAvatarView), 0d);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfAvatarView), 14d);

        public string AvatarName { get => (string)GetValue(AvatarNameProperty); set => SetValue(AvatarNameProperty, value); }
        public ContentType ContentType { get => (ContentType)GetValue(ContentTypeProperty); set => SetValue(ContentTypeProperty, value); }
        public InitialsType InitialsType { get => (InitialsType)GetValue(InitialsTypeProperty); set => SetValue(InitialsTypeProperty, value); }
        public Color InitialsColor { get => (Color)GetValue(InitialsColorProperty); set => SetValue(InitialsColorProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    }
}
