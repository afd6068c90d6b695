/*
 * Declares three attached bindable properties (text, text color and background color) that any
 * BindableObject can carry. Each has a static Get/Set pair that reads or writes it through
 * GetValue/SetValue. The defaults are an empty string, white and gray. Nothing in this class draws
 * anything; it only stores values on the target object.
 */
using Xamarin.Forms;

namespace SollaRia.CustomRenderers
{
    public class Badge
    {
        /// <summary>
        /// XAML resolves attached property syntax by finding the static GetText/SetText pair that
        /// matches the registered name "Text", so renaming either side breaks that lookup.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.CreateAttached("Text", typeof(string), typeof(Badge), string.Empty);
        public static readonly BindableProperty TextColorProperty = BindableProperty.CreateAttached("TextColor", typeof(Color), typeof(Badge), Color.White);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.CreateAttached("BackgroundColor", typeof(Color), typeof(Badge), Color.Gray);

        public static string GetText(BindableObject target)
        {
            // Returns the empty-string default when nothing has been set on the target.
            return (string)target.GetValue(TextProperty);
        }

        public static void SetText(BindableObject view, string value)
        {
            view.SetValue(TextProperty, value);
        }

        public static Color GetTextColor(BindableObject target)
        {
            return (Color)target.GetValue(TextColorProperty);
        }

        public static void SetTextColor(BindableObject view, Color value)
        {
            view.SetValue(TextColorProperty, value);
        }

        public static Color GetBackgroundColor(BindableObject target)
        {
            return (Color)target.GetValue(BackgroundColorProperty);
        }

        public static void SetBackgroundColor(BindableObject view, Color value)
        {
            view.SetValue(BackgroundColorProperty, value);
        }
    }
}
