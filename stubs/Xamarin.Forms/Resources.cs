// Stand-in for Xamarin.Forms: ResourceDictionary, Style and Setter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> inner = new Dictionary<string, object>();

        public ICollection<ResourceDictionary> MergedDictionaries { get; } = new ObservableCollection<ResourceDictionary>();

        public object this[string key]
        {
            get
            {
                if (TryGetValue(key, out var value)) return value;
                throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            }
            set => inner[key] = value;
        }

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

        public bool ContainsKey(string key) => TryGetValue(key, out _);
        public bool Remove(string key) => inner.Remove(key);
        public void Clear() => inner.Clear();
        public int Count => inner.Count;
        public ICollection<string> Keys => inner.Keys;
        public ICollection<object> Values => inner.Values;
        bool ICollection<KeyValuePair<string, object>>.IsReadOnly => false;
        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)inner).Contains(item);
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int index) => ((ICollection<KeyValuePair<string, object>>)inner).CopyTo(array, index);
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)inner).Remove(item);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        // Which properties each element got from this style, so that UnApply takes back only those.
        readonly ConditionalWeakTable<BindableObject, List<BindableProperty>> applied = new ConditionalWeakTable<BindableObject, List<BindableProperty>>();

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
            var mine = applied.GetValue(bindable, _ => new List<BindableProperty>());
            foreach (var setter in AllSetters())
            {
                if (setter.Property == null || (bindable.IsSet(setter.Property) && !mine.Contains(setter.Property))) continue;
                if (setter.Value is BindingBase binding) bindable.SetBinding(setter.Property, binding);
                else bindable.SetValue(setter.Property, setter.Value);
                if (!mine.Contains(setter.Property)) mine.Add(setter.Property);
            }
        }

        internal void UnApply(BindableObject bindable)
        {
            if (!applied.TryGetValue(bindable, out var mine)) return;
            foreach (var property in mine)
            {
                bindable.RemoveBinding(property);
                bindable.ClearValue(property);
            }
            applied.Remove(bindable);
        }
    }
}
