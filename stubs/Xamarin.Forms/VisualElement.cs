// Stand-in for Xamarin.Forms: NavigableElement, VisualElement and View (a view is its properties; no rendering).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    /// <summary>
    /// Models Xamarin.Forms elements as bindable property bags with no rendering: assigning a Style
    /// applies its setters, behaviors are attached and gesture recognizers are parented as they are
    /// added, and focus and tap events are raised only by calling the Send methods.
    /// </summary>
    public class NavigableElement : Element
    {
        INavigation navigation;

        public INavigation Navigation => navigation ?? (navigation = new NavigationProxy(this));

        /// <summary>
        /// Assigning a new Style only applies its setters and leaves the previous style's values in
        /// place, whereas Xamarin.Forms unapplies the old style before it applies the new one.
        /// </summary>
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement), null,
            propertyChanged: (b, o, n) => ((Style)n)?.Apply(b));

        public Style Style
        {
            get => (Style)GetValue(StyleProperty);
            set => SetValue(StyleProperty, value);
        }
    }

    public class FocusEventArgs : EventArgs { }

    public class VisualElement : NavigableElement
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);

        ResourceDictionary resources;
        readonly ObservableCollection<Behavior> behaviors = new ObservableCollection<Behavior>();

        public VisualElement()
        {
            // Only added behaviors are handled: removing one from Behaviors never calls
            // OnDetachingFrom, unlike Xamarin.Forms, which detaches a behavior when it is removed
            // from the collection.
            behaviors.CollectionChanged += (s, e) =>
            {
                foreach (var b in e.NewItems?.Cast<Behavior>() ?? Enumerable.Empty<Behavior>()) b.AttachTo(this);
            };
        }

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }

        public IList<Behavior> Behaviors => behaviors;

        public ResourceDictionary Resources
        {
            get => resources ?? (resources = new ResourceDictionary());
            set => resources = value;
        }

        internal bool HasResources => resources != null;

        // The finger: focus comes to / leaves this element.
        public void SendFocused() => Focused?.Invoke(this, new FocusEventArgs());

        public void SendUnfocused() => Unfocused?.Invoke(this, new FocusEventArgs());
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));

        readonly ObservableCollection<IGestureRecognizer> gestureRecognizers = new ObservableCollection<IGestureRecognizer>();

        public View()
        {
            gestureRecognizers.CollectionChanged += (s, e) =>
            {
                foreach (var g in e.NewItems?.OfType<Element>() ?? Enumerable.Empty<Element>()) g.Parent = this;
            };
        }

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }

        public IList<IGestureRecognizer> GestureRecognizers => gestureRecognizers;

        internal override IEnumerable<BindableObject> OtherBoundChildren() => gestureRecognizers.OfType<BindableObject>();
    }

    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public sealed class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) => Parameter = parameter;
        public object Parameter { get; }
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create(nameof(NumberOfTapsRequired), typeof(int), typeof(TapGestureRecognizer), 1);

        public System.Windows.Input.ICommand Command { get => (System.Windows.Input.ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }

        public event EventHandler Tapped;

        // The finger: a tap on the view that holds this recognizer (the command runs only when it can execute).
        public void SendTapped(View sender)
        {
            var parameter = CommandParameter;
            if (Command != null && Command.CanExecute(parameter)) Command.Execute(parameter);
            Tapped?.Invoke(sender, new TappedEventArgs(parameter));
        }
    }

    public abstract class Behavior : BindableObject
    {
        internal abstract void AttachTo(BindableObject bindable);
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        internal override void AttachTo(BindableObject bindable) => OnAttachedTo((T)bindable);
        protected virtual void OnAttachedTo(T bindable) { }
        protected virtual void OnDetachingFrom(T bindable) { }
    }
}
