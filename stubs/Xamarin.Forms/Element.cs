// Stand-in for Xamarin.Forms: Element (the logical tree, BindingContext passed down), name scopes.
using System;
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public abstract class Element : BindableObject
    {
        readonly List<Element> logicalChildren = new List<Element>();
        Element parent;
        string styleId;

        public IReadOnlyList<Element> LogicalChildren => logicalChildren;

        public string StyleId
        {
            get => styleId;
            set { if (styleId == value) return; styleId = value; OnPropertyChanged(); }
        }

        public Element Parent
        {
            get => parent;
            // This setter does not call OnParentSet after taking the new parent's BindingContext,
            // as the Xamarin.Forms setter does.
            set
            {
                if (parent == value) return;
                parent = value;
                SetInheritedBindingContext(this, value?.BindingContext);
                OnPropertyChanged();
            }
        }

        protected void AddLogicalChild(Element child)
        {
            if (child == null || logicalChildren.Contains(child)) return;
            logicalChildren.Add(child);
            child.Parent = this;
        }

        protected void InsertLogicalChild(int index, Element child)
        {
            if (child == null || logicalChildren.Contains(child)) return;
            logicalChildren.Insert(index, child);
            child.Parent = this;
        }

        protected void RemoveLogicalChild(Element child)
        {
            if (child == null || !logicalChildren.Remove(child)) return;
            if (child.parent == this) child.Parent = null;
        }

        protected override void OnBindingContextChanged()
        {
            var context = BindingContext;
            foreach (var child in logicalChildren.ToArray()) SetInheritedBindingContext(child, context);
            foreach (var other in OtherBoundChildren()) SetInheritedBindingContext(other, context);
            base.OnBindingContextChanged();
        }

        // Bindable objects that are not logical children but take this element's BindingContext (gesture recognizers, formatted text).
        internal virtual IEnumerable<BindableObject> OtherBoundChildren() => Array.Empty<BindableObject>();

        internal INameScope FindNameScope()
        {
            for (Element e = this; e != null; e = e.parent)
            {
                var scope = NameScope.GetNameScope(e);
                if (scope != null) return scope;
            }
            return null;
        }
    }

    public static class NameScopeExtensions
    {
        public static object FindByName(this Element element, string name)
        {
            var scope = element.FindNameScope();
            if (scope == null) throw new InvalidOperationException("this element is not in a namescope");
            return scope.FindByName(name);
        }

        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);

        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public object FindByName(string name) => names.TryGetValue(name, out var element) ? element : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("name can not be null or empty", nameof(name));
            if (names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope", nameof(name));
            names[name] = scopedElement;
        }

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);

        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            if (bindable.GetValue(NameScopeProperty) == null) bindable.SetValue(NameScopeProperty, value);
        }
    }
}
