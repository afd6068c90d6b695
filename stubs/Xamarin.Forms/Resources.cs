// Stand-in for Xamarin.Forms: ResourceDictionary, Style and Setter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> inner = new Dictionary<string, object>();

        public ICollection<ResourceDictionary> MergedDictionaries { get; } = new ObservableCollection<ResourceDictionary>();

        public void Add(string key, object value)
        {
            if (inner.ContainsKey(key)) throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            inner.Add(key, value);
        }

        // An implicit style: keyed by the full name of its target type.
        public void Add(Style style) => inner[style.TargetType.FullName] = style;

        public bool TryGetValue(string key, out object value)
        {
            if (inner.TryGetValue(key, out value)) return true;
            foreach (var merged in MergedDictionaries.Reverse())
                if (merged != null && merged.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// Unlike the Xamarin.Forms Style, this one has no Triggers, Behaviors, Class or
    /// ApplyToDerivedTypes, and nothing takes its setter values back off an element when the style
    /// is removed.
    /// </summary>
    public sealed class Style
    {
        public Style([Parameter("TargetType")] Type targetType) => TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType));

        public Type TargetType { get; }
        public Style BasedOn { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        IEnumerable<Setter> AllSetters() => (BasedOn?.AllSetters() ?? Enumerable.Empty<Setter>()).Concat(Setters);

        // Style values yield to values set on the element itself.
        internal void Apply(BindableObject bindable)
        {
            if (!TargetType.IsInstanceOfType(bindable))
                throw new InvalidOperationException($"Style TargetType {TargetType.FullName} is not compatible with element target type {bindable.GetType().FullName}");
            var mine = new List<BindableProperty>();
            foreach (var setter in AllSetters())
            {
                if (bindable.IsSet(setter.Property) && !mine.Contains(setter.Property)) continue;
                if (setter.Value is BindingBase binding) bindable.SetBinding(setter.Property, binding);
                else bindable.SetValue(setter.Property, setter.Value);
                if (!mine.Contains(setter.Property)) mine.Add(setter.Property);
            }
        }
    }
}
