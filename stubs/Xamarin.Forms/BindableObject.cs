// Stand-in for Xamarin.Forms: BindableObject (property values, bindings, BindingContext) and BindableProperty.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    /// <summary>
    /// This stub has no OneWayToSource or OneTime mode, while Xamarin.Forms' BindingMode has both
    /// as well.
    /// </summary>
    public enum BindingMode { Default, TwoWay, OneWay }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        internal BindingPropertyChangedDelegate PropertyChanged;
        internal CoerceValueDelegate CoerceValue;
        internal CreateDefaultValueDelegate DefaultValueCreator;

        BindableProperty(string propertyName, Type returnType, object defaultValue, BindingMode defaultBindingMode,
            BindingPropertyChangedDelegate propertyChanged, CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator)
        {
            if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));
            if (returnType == null) throw new ArgumentNullException(nameof(returnType));
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            PropertyName = propertyName;
            ReturnType = returnType;
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
            PropertyChanged = propertyChanged;
            CoerceValue = coerceValue;
            DefaultValueCreator = defaultValueCreator;
            object converted = defaultValue;
            // A default that does not convert to returnType is kept as it is in this stub, while
            // Xamarin.Forms throws ArgumentException for such a default when the property is
            // created.
            DefaultValue = defaultValue != null && TryConvert(ref converted) ? converted : defaultValue;
        }

        /// <summary>
        /// declaringType is ignored in this stub, while Xamarin.Forms keeps it as DeclaringType;
        /// the real Create also takes validateValue and propertyChanging callbacks, and SetValue
        /// throws ArgumentException when validateValue rejects a value.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, defaultValue, defaultBindingMode, propertyChanged, coerceValue, defaultValueCreator);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null,
            CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, defaultValue, defaultBindingMode, propertyChanged, null, defaultValueCreator);

        internal object GetDefaultValue(BindableObject bindable) => DefaultValueCreator != null ? DefaultValueCreator(bindable) : DefaultValue;

        // Conversions a value gets on its way into a property: numeric widening, implicit operators, strings for Color.
        internal bool TryConvert(ref object value)
        {
            if (value == null) return !ReturnType.IsValueType || Nullable.GetUnderlyingType(ReturnType) != null;
            var target = Nullable.GetUnderlyingType(ReturnType) ?? ReturnType;
            var valueType = value.GetType();
            if (target.IsAssignableFrom(valueType)) return true;
            if (target == typeof(Color) && value is string s) { value = Color.Parse(s); return true; }
            if (target == typeof(string))
            {
                if (!(value is IConvertible)) return false;
                value = Convert.ToString(value, valueType.IsPrimitive ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
                return true;
            }
            if (target.IsEnum && value is string es) { value = Enum.Parse(target, es, true); return true; }
            var cast = FindImplicit(valueType, valueType, target) ?? FindImplicit(target, valueType, target);
            if (cast != null) { value = cast.Invoke(null, new[] { value }); return true; }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target) && !target.IsEnum)
            {
                try { value = Convert.ChangeType(value, target, CultureInfo.InvariantCulture); return true; }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) { return false; }
            }
            return false;
        }

        internal bool TryConvertSafe(ref object value)
        {
            var original = value;
            try { if (TryConvert(ref value)) return true; }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException) { }
            value = original;
            return false;
        }

        static MethodInfo FindImplicit(Type on, Type from, Type to)
            => on.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == to
                && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));
    }

    /// <summary>
    /// Unlike Xamarin.Forms' BindableObject, this stub raises no PropertyChanging event and has no
    /// ClearValue.
    /// </summary>
    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object),
            typeof(BindableObject), null, propertyChanged: (b, o, n) => b.ContextChanged());

        sealed class Slot
        {
            public object Value;
            public bool IsSet;
            public BindingExpression Binding;
        }

        readonly Dictionary<BindableProperty, Slot> slots = new Dictionary<BindableProperty, Slot>();
        bool contextInherited;
        object inheritedContext;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        Slot GetSlot(BindableProperty property, bool create)
        {
            if (!slots.TryGetValue(property, out var slot) && create)
                slots[property] = slot = new Slot { Value = property.GetDefaultValue(this) };
            return slot;
        }

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (slots.TryGetValue(property, out var slot)) return slot.Value;
            return property.DefaultValueCreator != null ? GetSlot(property, true).Value : property.DefaultValue;
        }

        public bool IsSet(BindableProperty property) => slots.TryGetValue(property, out var slot) && slot.IsSet;

        public void SetValue(BindableProperty property, object value)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            var slot = GetSlot(property, false);
            if (slot?.Binding != null && slot.Binding.Mode == BindingMode.OneWay) RemoveBinding(property);
            if (property == BindingContextProperty) contextInherited = false;
            SetValueCore(property, value, false);
        }

        internal void SetValueCore(BindableProperty property, object value, bool fromBinding)
        {
            // As in Xamarin.Forms, a value that does not convert is dropped (the real one logs a warning).
            if (!property.TryConvertSafe(ref value)) return;
            var asked = value;
            if (property.CoerceValue != null) value = property.CoerceValue(this, value);
            // A value that a binding set and the coercion changed goes back to the source, as one the target changed itself.
            var coerced = fromBinding && !Equals(asked, value);
            var slot = GetSlot(property, true);
            var old = slot.Value;
            slot.IsSet = true;
            if (property == BindingContextProperty ? ReferenceEquals(old, value) : Equals(old, value))
            {
                slot.Value = value;
                if (coerced) slot.Binding?.TargetChanged();
                return;
            }
            slot.Value = value;
            if (!fromBinding || coerced) slot.Binding?.TargetChanged();
            property.PropertyChanged?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null) throw new ArgumentNullException(nameof(targetProperty));
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            var slot = GetSlot(targetProperty, true);
            slot.Binding?.Unapply();
            var mode = binding.Mode == BindingMode.Default ? targetProperty.DefaultBindingMode : binding.Mode;
            slot.Binding = new BindingExpression(binding, this, targetProperty, mode);
            slot.Binding.Apply(BindingSourceFor(targetProperty));
        }

        public void RemoveBinding(BindableProperty property)
        {
            var slot = GetSlot(property, false);
            if (slot?.Binding == null) return;
            slot.Binding.Unapply();
            slot.Binding = null;
        }

        // A binding on BindingContext itself reads from the context this object inherits (its parent's).
        object BindingSourceFor(BindableProperty property) => property == BindingContextProperty ? inheritedContext : BindingContext;

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable == null) return;
            bindable.inheritedContext = value;
            var slot = bindable.GetSlot(BindingContextProperty, false);
            if (slot?.Binding != null) { slot.Binding.Apply(value); return; }
            if (slot != null && slot.IsSet && !bindable.contextInherited) return;
            bindable.contextInherited = true;
            if (ReferenceEquals(bindable.BindingContext, value)) return;
            bindable.SetValueCore(BindingContextProperty, value, true);
        }

        void ContextChanged()
        {
            var context = BindingContext;
            foreach (var pair in slots.ToList())
                if (pair.Key != BindingContextProperty && pair.Value.Binding != null && !pair.Value.Binding.HasOwnSource)
                    pair.Value.Binding.Apply(context);
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public static class BindableObjectExtensions
    {
        /// <summary>
        /// Xamarin.Forms' overload also takes an IValueConverter before stringFormat, while this
        /// stub has no converter parameter.
        /// </summary>
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, stringFormat));
    }
}
