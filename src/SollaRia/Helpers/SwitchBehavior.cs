/*
 * Bridges a Switch's Toggled event to a bindable ICommand, keeping the behavior's binding context
 * in step with the switch.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.Helpers
{
    // Runs Command when the user toggles the switch
    public class SwitchBehavior : Behavior<Switch>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SwitchBehavior));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttachedTo(Switch bindable)
        {
            base.OnAttachedTo(bindable);
            // Behaviors do not inherit the attached element's binding context, so it is copied now
            // and again on every change; otherwise a Command binding would not resolve.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
            bindable.Toggled += OnToggled;
        }

        protected override void OnDetachingFrom(Switch bindable)
        {
            bindable.Toggled -= OnToggled;
            bindable.BindingContextChanged -= OnBindingContextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((BindableObject)sender).BindingContext;
        }

        void OnToggled(object sender, ToggledEventArgs e)
        {
            // The new toggle state is both the CanExecute test and the Execute argument. A null
            // command or a false CanExecute skips the call, though the switch itself still flips.
            if (Command != null && Command.CanExecute(e.Value))
            {
                Command.Execute(e.Value);
            }
        }
    }
}
