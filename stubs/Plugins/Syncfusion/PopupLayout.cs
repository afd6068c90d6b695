// Stand-in for Syncfusion.SfPopupLayout.XForms (namespace Syncfusion.XForms.PopupLayout): a view that opens a popup made from a template.
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public enum AutoSizeMode { None, Height, Width }

    public class PopupStyle
    {
        public double CornerRadius { get; set; }
    }

    // The popup: while open it holds the view its ContentTemplate made.
    public class PopupView : View
    {
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(PopupView), null);
        public static readonly BindableProperty AutoSizeModeProperty = BindableProperty.Create(nameof(AutoSizeMode), typeof(AutoSizeMode), typeof(PopupView), AutoSizeMode.None);
        public static readonly BindableProperty PopupStyleProperty = BindableProperty.Create(nameof(PopupStyle), typeof(PopupStyle), typeof(PopupView), null);
        public static readonly BindableProperty ShowHeaderProperty = BindableProperty.Create(nameof(ShowHeader), typeof(bool), typeof(PopupView), true);
        public static readonly BindableProperty ShowFooterProperty = BindableProperty.Create(nameof(ShowFooter), typeof(bool), typeof(PopupView), true);

        View content;

        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
        public AutoSizeMode AutoSizeMode { get => (AutoSizeMode)GetValue(AutoSizeModeProperty); set => SetValue(AutoSizeModeProperty, value); }
        public PopupStyle PopupStyle { get => (PopupStyle)GetValue(PopupStyleProperty); set => SetValue(PopupStyleProperty, value); }
        public bool ShowHeader { get => (bool)GetValue(ShowHeaderProperty); set => SetValue(ShowHeaderProperty, value); }
        public bool ShowFooter { get => (bool)GetValue(ShowFooterProperty); set => SetValue(ShowFooterProperty, value); }

        internal void Realize()
        {
            Clear();
            content = ContentTemplate?.CreateContent() as View;
            AddLogicalChild(content);
        }

        internal void Clear()
        {
            RemoveLogicalChild(content);
            content = null;
        }
    }

    // Logical children: Content, and the PopupView while the popup is open (it takes this layout's BindingContext).
    public class SfPopupLayout : View
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(SfPopupLayout), null,
            propertyChanged: (b, o, n) => ((SfPopupLayout)b).Replace((View)o, (View)n));
        public static readonly BindableProperty PopupViewProperty = BindableProperty.Create(nameof(PopupView), typeof(PopupView), typeof(SfPopupLayout), null,
            defaultValueCreator: b => new PopupView());
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopupLayout), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfPopupLayout)b).OnIsOpenChanged((bool)n));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public PopupView PopupView { get => (PopupView)GetValue(PopupViewProperty); set => SetValue(PopupViewProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

        /// <summary>
        /// isFullScreen is ignored in this stub, which only sets IsOpen; Syncfusion's Show(true)
        /// opens the popup over the full screen.
        /// </summary>
        public void Show(bool isFullScreen = false) => IsOpen = true;

        /// <summary>
        /// This stub opens the popup without placing it anywhere, while Syncfusion's
        /// ShowAtTouchPoint places it at the point last touched.
        /// </summary>
        public void ShowAtTouchPoint() => IsOpen = true;

        public void Dismiss() => IsOpen = false;

        void Replace(View oldView, View newView)
        {
            RemoveLogicalChild(oldView);
            AddLogicalChild(newView);
        }

        void OnIsOpenChanged(bool isOpen)
        {
            var popup = PopupView;
            if (isOpen)
            {
                AddLogicalChild(popup);
                popup.Realize();
            }
            else
            {
                popup.Clear();
                RemoveLogicalChild(popup);
            }
        }
    }
}
