// Stand-in for Xamarin.Forms: Binding/BindingBase and the live expression that ties a source path to a target property.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding() { }

        /// <summary>
        /// Xamarin.Forms' Binding constructor also takes a converter and a converter parameter, and
        /// it throws on a null or blank path. This stub takes neither and keeps any path; a blank
        /// path parses to no parts, so the binding resolves to the source itself.
        /// </summary>
        public Binding(string path, BindingMode mode = BindingMode.Default, string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; }
        public object Source { get; set; }
    }

    // One applied binding: follows INotifyPropertyChanged along the path and moves values as the mode says.
    internal sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly List<PathPart> parts;
        readonly List<(INotifyPropertyChanged, PropertyChangedEventHandler)> listeners = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object source;
        bool applied;
        bool writingBack;

        public BindingExpression(BindingBase binding, BindableObject target, BindableProperty property, BindingMode mode)
        {
            Binding = binding;
            this.target = target;
            this.property = property;
            Mode = mode;
            parts = PathPart.Parse((binding as Binding)?.Path);
        }

        public BindingBase Binding { get; }
        public BindingMode Mode { get; }
        public bool HasOwnSource => (Binding as Binding)?.Source != null;

        public void Apply(object context)
        {
            Unapply();
            applied = true;
            source = HasOwnSource ? ((Binding)Binding).Source : context;
            // This stub listens and pushes values for every mode. In Xamarin.Forms, a OneTime
            // binding does not follow later source changes, and a OneWayToSource binding never
            // sets the target from the source.
            Listen();
            PushToTarget();
        }

        public void Unapply()
        {
            foreach (var (npc, handler) in listeners) npc.PropertyChanged -= handler;
            listeners.Clear();
            applied = false;
        }

        void Listen()
        {
            foreach (var (npc, handler) in listeners) npc.PropertyChanged -= handler;
            listeners.Clear();
            var current = source;
            foreach (var part in parts)
            {
                if (current == null) break;
                if (current is INotifyPropertyChanged npc)
                {
                    var name = part.Name;
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                            SourceChanged();
                    };
                    npc.PropertyChanged += handler;
                    listeners.Add((npc, handler));
                }
                if (!part.TryGet(current, out current)) break;
            }
        }

        void SourceChanged()
        {
            if (!applied) return;
            Listen();
            if (writingBack) return;
            PushToTarget();
        }

        bool TryResolve(out object value)
        {
            value = source;
            foreach (var part in parts)
                if (value == null || !part.TryGet(value, out value)) { value = null; return false; }
            return true;
        }

        void PushToTarget()
        {
            object value;
            if (!TryResolve(out value)) value = property.GetDefaultValue(target);
            else if (Binding.StringFormat != null) value = string.Format(CultureInfo.CurrentCulture, Binding.StringFormat, value);
            target.SetValueCore(property, value, true);
        }

        // The target changed on its own (user input or code): TwoWay writes it back.
        public void TargetChanged()
        {
            // Only TwoWay writes back here. In Xamarin.Forms, OneWayToSource also copies the
            // target value into the source.
            if (!applied || Mode != BindingMode.TwoWay || parts.Count == 0) return;
            var holder = source;
            for (var i = 0; i < parts.Count - 1; i++)
                if (holder == null || !parts[i].TryGet(holder, out holder)) return;
            if (holder == null) return;
            writingBack = true;
            try { parts[parts.Count - 1].TrySet(holder, target.GetValue(property)); }
            finally { writingBack = false; }
            Listen();
        }
    }

    internal sealed class PathPart
    {
        public string Name;

        /// <summary>
        /// Only dot-separated property names are understood. Xamarin.Forms paths can also index, as
        /// in Items[0]; this stub takes "Items[0]" as a property name, finds no such property, and
        /// so never resolves it.
        /// </summary>
        public static List<PathPart> Parse(string path)
        {
            var list = new List<PathPart>();
            if (string.IsNullOrWhiteSpace(path)) return list;
            foreach (var raw in path.Trim().Split('.'))
            {
                var piece = raw.Trim();
                if (piece.Length > 0) list.Add(new PathPart { Name = piece });
            }
            return list;
        }

        PropertyInfo Find(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == Name && x.GetIndexParameters().Length == 0);
                if (p != null) return p;
            }
            return null;
        }

        public bool TryGet(object holder, out object value)
        {
            value = null;
            var p = Find(holder.GetType());
            if (p == null || !p.CanRead) return false;
            value = p.GetValue(holder);
            return true;
        }

        public void TrySet(object holder, object value)
        {
            var p = Find(holder.GetType());
            if (p == null || !p.CanWrite || p.SetMethod == null || !p.SetMethod.IsPublic) return;
            if (!ConvertTo(p.PropertyType, ref value)) return;
            p.SetValue(holder, value);
        }

        static bool ConvertTo(Type type, ref object value)
        {
            if (value == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t.IsInstanceOfType(value)) return true;
            if (t == typeof(string)) { value = Convert.ToString(value, CultureInfo.InvariantCulture); return true; }
            try
            {
                if (value is string s && Nullable.GetUnderlyingType(type) != null && s.Length == 0) { value = null; return true; }
                if (t.IsEnum) { value = value is string es ? Enum.Parse(t, es, true) : Enum.ToObject(t, value); return true; }
                value = Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return false;
            }
        }
    }
}
