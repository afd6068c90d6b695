// Stand-in for Xamarin.Forms.Xaml: the runtime XAML loader (builds an embedded .xaml's object tree onto its x:Class instance).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    sealed partial class XamlLoader
    {
        internal const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        internal const string XNs = "http://schemas.microsoft.com/winfx/2009/xaml";
        static readonly object Unset = new object();
        static readonly Dictionary<Assembly, Dictionary<string, XDocument>> documents = new Dictionary<Assembly, Dictionary<string, XDocument>>();

        sealed class Scope
        {
            public INameScope Names;
            public Scope Outer;
        }

        readonly object root;
        readonly Assembly assembly;
        Scope scope;
        List<object> parents = new List<object>();

        internal XamlLoader(object root, Assembly assembly)
        {
            this.root = root;
            this.assembly = assembly;
        }

        // The embedded .xaml resources of the type's assembly, read once and kept by x:Class.
        internal static XDocument FindXaml(Type type)
        {
            lock (documents)
            {
                if (!documents.TryGetValue(type.Assembly, out var map))
                {
                    documents[type.Assembly] = map = new Dictionary<string, XDocument>();
                    foreach (var name in type.Assembly.GetManifestResourceNames())
                    {
                        if (!name.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)) continue;
                        XDocument doc;
                        using (var reader = new StreamReader(type.Assembly.GetManifestResourceStream(name)))
                        {
                            try { doc = XDocument.Parse(reader.ReadToEnd(), LoadOptions.SetLineInfo); }
                            catch (XmlException) { continue; }
                        }
                        var cls = ((string)doc.Root.Attribute(XName.Get("Class", XNs)))?.Trim();
                        if (!string.IsNullOrEmpty(cls) && !map.ContainsKey(cls)) map[cls] = doc;
                    }
                }
                return map.TryGetValue(type.FullName, out var found) ? found : null;
            }
        }

        internal void Load(XElement element)
        {
            var names = root is BindableObject bindable ? NameScope.GetNameScope(bindable) : null;
            if (names == null)
            {
                names = new NameScope();
                if (root is BindableObject b) NameScope.SetNameScope(b, names);
            }
            scope = new Scope { Names = names };
            Register(element, root);
            Fill(element, root);
        }

        static IXmlLineInfo Info(XObject node) => node;

        static string TextOf(XElement e)
        {
            var text = string.Concat(e.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
            return text.Length == 0 ? null : text;
        }

        // An object element: a new instance with its attributes and children applied (or the value it stands for).
        object CreateObject(XElement e)
        {
            var ns = e.Name.NamespaceName;
            var local = e.Name.LocalName;
            if (ns == XNs)
            {
                var xtype = XType(local) ?? throw new XamlParseException($"Type x:{local} not found", Info(e));
                return ConvertString(xtype == typeof(string) ? e.Value : e.Value.Trim(), xtype, null, e);
            }
            if (ns == FormsNs)
            {
                if (local == "DataTemplate") return MakeTemplate(e);
                if (local == "OnPlatform") return OnPlatform(e);
                if (local == "Style") return MakeStyle(e);
            }
            var type = ResolveType(ns, local, e);
            var text = TextOf(e);
            object obj;
            if (text != null && !e.HasElements && ContentProperty(type) == null) obj = ConvertString(text, type, null, e);
            else
            {
                try { obj = Construct(type, e); }
                catch (Exception ex)
                {
                    var inner = ex is TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : ex;
                    throw new XamlParseException($"Cannot create {type.FullName}: {inner.Message}", Info(e), inner);
                }
            }
            Register(e, obj);
            ApplyImplicitStyle(obj);
            Fill(e, obj);
            return obj;
        }

        // A default constructor, else one whose parameters are all [Parameter("Name")] attributes of the element.
        object Construct(Type type, XElement e)
        {
            // Objects are built here only through a public parameterless constructor or a
            // constructor whose parameters all carry [Parameter] names found among the element's
            // attributes. x:Arguments and x:FactoryMethod are not read, while the Xamarin.Forms
            // XAML loader can construct objects from them.
            if (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(type);
            foreach (var ctor in type.GetConstructors())
            {
                var ps = ctor.GetParameters();
                var names = ps.Select(p => p.GetCustomAttributes(true).FirstOrDefault(a => a.GetType().Name == "ParameterAttribute") is object a
                    ? a.GetType().GetProperty("Name")?.GetValue(a) as string : null).ToArray();
                if (names.Any(n => n == null || e.Attribute(n) == null)) continue;
                return ctor.Invoke(ps.Select((p, i) => Coerce(Evaluate(e.Attribute(names[i]).Value, e), p.ParameterType, null, e)).ToArray());
            }
            return Activator.CreateInstance(type);
        }

        void Register(XElement e, object obj)
        {
            var name = (string)e.Attribute(XName.Get("Name", XNs));
            if (string.IsNullOrEmpty(name)) return;
            try { scope.Names.RegisterName(name, obj); }
            catch (ArgumentException ex) { throw new XamlParseException(ex.Message, Info(e)); }
            if (obj is Element element && element.StyleId == null) element.StyleId = name;
        }

        void Fill(XElement e, object obj)
        {
            parents.Add(obj);
            try
            {
                // Resources first, so that the element's own attributes can use them.
                var properties = e.Elements().Where(c => c.Name.LocalName.IndexOf('.') > 0 && c.Name.NamespaceName != XNs)
                    .OrderBy(c => c.Name.LocalName.EndsWith(".Resources", StringComparison.Ordinal) ? 0 : 1).ToList();
                foreach (var pe in properties.TakeWhile(c => c.Name.LocalName.EndsWith(".Resources", StringComparison.Ordinal)))
                    ApplyPropertyElement(obj, pe, pe.Name.LocalName.IndexOf('.'));
                foreach (var a in e.Attributes()) ApplyAttribute(e, obj, a);
                foreach (var pe in properties.SkipWhile(c => c.Name.LocalName.EndsWith(".Resources", StringComparison.Ordinal)))
                    ApplyPropertyElement(obj, pe, pe.Name.LocalName.IndexOf('.'));
                var content = e.Elements().Except(properties).ToList();
                if (content.Count > 0 && obj is ResourceDictionary dictionary)
                    foreach (var c in content) AddResource(dictionary, CreateObject(c), c);
                else if (content.Count > 0) ApplyValues(e, obj, null, ContentPropertyOrThrow(obj, e), content);
            }
            finally { parents.RemoveAt(parents.Count - 1); }
        }

        void ApplyAttribute(XElement e, object obj, XAttribute a)
        {
            if (a.IsNamespaceDeclaration) return;
            var ns = a.Name.NamespaceName;
            if (ns.Length > 0 && !IsClr(ns) && ns != FormsNs) return; // x:, xml:, mc:, d: (design-time)
            var local = a.Name.LocalName;
            var dot = local.LastIndexOf('.');
            Type owner = null;
            if (dot > 0) owner = ResolveType(ns.Length == 0 ? e.GetDefaultNamespace().NamespaceName : ns, local.Substring(0, dot), e);
            else if (ns.Length > 0) return;
            var prop = local.Substring(dot + 1);
            SetMember(e, obj, owner, prop, Evaluate(a.Value, e));
        }

        void ApplyPropertyElement(object obj, XElement pe, int dot)
        {
            var owner = ResolveType(pe.Name.NamespaceName, pe.Name.LocalName.Substring(0, dot), pe);
            var prop = pe.Name.LocalName.Substring(dot + 1);
            var children = pe.Elements().ToList();
            if (children.Count > 0) ApplyValues(pe, obj, owner, prop, children);
        }

        // Values of a property element or of the content: set the property with a single fitting value, else add them to its collection.
        void ApplyValues(XElement at, object obj, Type owner, string prop, List<XElement> children)
        {
            if (owner != null && owner.IsInstanceOfType(obj)) owner = null;
            var values = children.Select(c => (Node: c, Value: CreateObject(c))).ToList();
            var member = FindMember(obj, owner, prop);
            if (values.Count == 1 && (member.Type == null || values[0].Value == null || member.Type.IsInstanceOfType(values[0].Value)
                || values[0].Value is BindingBase || !IsCollection(member.Type)))
            {
                SetMember(values[0].Node, obj, owner, prop, values[0].Value);
                return;
            }
            var collection = member.Get();
            if (collection == null && member.Type != null && !member.Type.IsAbstract && !member.Type.IsInterface)
            {
                collection = Activator.CreateInstance(member.Type);
                SetMember(at, obj, owner, prop, collection);
            }
            if (collection == null) throw new XamlParseException($"Property {prop} of {obj.GetType().Name} takes no collection of values", Info(at));
            foreach (var (node, value) in values) AddTo(collection, value, node);
        }

        static bool IsCollection(Type t) => t != typeof(string) && (typeof(IEnumerable).IsAssignableFrom(t) || t == typeof(object));

        void AddTo(object collection, object value, XElement node)
        {
            try
            {
                if (collection is ResourceDictionary dictionary) { AddResource(dictionary, value, node); return; }
                var adds = collection.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "Add" && m.GetParameters().Length == 1).ToList();
                var add = adds.FirstOrDefault(m => value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
                if (add == null && value != null && adds.FirstOrDefault(m => Implicit(value, m.GetParameters()[0].ParameterType) != null) is MethodInfo converting)
                    (add, value) = (converting, Implicit(value, converting.GetParameters()[0].ParameterType).Invoke(null, new[] { value }));
                if (add != null) add.Invoke(collection, new[] { value });
                else if (collection is IList list) list.Add(value);
                else throw new XamlParseException($"Cannot add {value?.GetType().Name ?? "null"} to {collection.GetType().Name}", Info(node));
            }
            catch (TargetInvocationException ex) { throw new XamlParseException(ex.InnerException?.Message ?? ex.Message, Info(node), ex.InnerException); }
        }

        static void AddResource(ResourceDictionary dictionary, object value, XElement node)
        {
            var key = (string)node.Attribute(XName.Get("Key", XNs));
            try
            {
                if (key != null) dictionary.Add(key, value);
                else if (value is Style style) dictionary.Add(style);
                else throw new XamlParseException("Resources in a ResourceDictionary need an x:Key", Info(node));
            }
            catch (ArgumentException ex) { throw new XamlParseException(ex.Message, Info(node)); }
        }

        // A property (bindable, CLR or attached) of obj, found by name.
        struct Member
        {
            public object Target;
            public BindableProperty Bindable;
            public PropertyInfo Property;
            public Type Type;

            public object Get()
            {
                if (Property != null && Property.GetGetMethod() != null) return Property.GetValue(Target);
                if (Bindable != null && Target is BindableObject b) return b.GetValue(Bindable);
                return null;
            }
        }

        static Member FindMember(object obj, Type owner, string prop)
        {
            var m = new Member { Target = obj };
            var type = obj.GetType();
            m.Bindable = obj is BindableObject ? FindBindable(owner ?? type, prop) : null;
            if (owner == null) m.Property = FindProperty(type, prop);
            m.Type = m.Property?.PropertyType ?? m.Bindable?.ReturnType;
            return m;
        }

        static BindableProperty FindBindable(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly) is FieldInfo field
                    && field.FieldType == typeof(BindableProperty))
                    return (BindableProperty)field.GetValue(null);
            return null;
        }

        static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        // Sets a property from an attribute value, a markup extension's result or a built object; unknown properties are skipped.
        void SetMember(XElement e, object obj, Type owner, string prop, object value)
        {
            if (value == Unset) return;
            if (owner != null && owner.IsInstanceOfType(obj)) owner = null;
            var m = FindMember(obj, owner, prop);
            try
            {
                // A name that matches no property and no event is passed over here without error.
                // The Xamarin.Forms XAML loader instead raises a XamlParseException when it finds
                // no property, bindable property or event of that name.
                if (m.Type == null)
                {
                    if (owner == null && value is string handler && obj.GetType().GetEvent(prop) is EventInfo ev) Hook(e, obj, ev, handler);
                    return;
                }
                var bindable = obj as BindableObject;
                if (value is BindingBase binding && !typeof(BindingBase).IsAssignableFrom(m.Type))
                {
                    if (m.Bindable != null && bindable != null) bindable.SetBinding(m.Bindable, binding);
                    return;
                }
                value = Coerce(value, m.Type, m.Property, e);
                if (m.Bindable != null && bindable != null) bindable.SetValue(m.Bindable, value);
                else if (m.Property != null && m.Property.GetSetMethod() != null) m.Property.SetValue(obj, value);
            }
            catch (Exception ex) when (!(ex is XamlParseException))
            {
                var inner = ex is TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : ex;
                throw new XamlParseException($"Cannot set {prop} on {obj.GetType().Name}: {inner.Message}", Info(e), inner);
            }
        }

        // Event handler attributes name a method of the root object (any visibility).
        void Hook(XElement e, object obj, EventInfo ev, string handler)
        {
            for (var t = root.GetType(); t != null; t = t.BaseType)
                foreach (var method in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != handler) continue;
                    var d = method.IsStatic ? Delegate.CreateDelegate(ev.EventHandlerType, method, false)
                        : Delegate.CreateDelegate(ev.EventHandlerType, root, method, false);
                    if (d == null) continue;
                    ev.AddEventHandler(obj, d);
                    return;
                }
            throw new XamlParseException($"No method {handler} with the signature of {ev.Name} found on type {root.GetType().FullName}", Info(e));
        }

        static readonly Dictionary<Type, string> contentProperties = new Dictionary<Type, string>();

        // [ContentProperty] (any attribute of that name).
        static string ContentProperty(Type type)
        {
            lock (contentProperties)
            {
                if (contentProperties.TryGetValue(type, out var name)) return name;
                var attribute = type.GetCustomAttributes(true).FirstOrDefault(a => a.GetType().Name == "ContentPropertyAttribute");
                name = attribute?.GetType().GetProperty("Name")?.GetValue(attribute) as string;
                contentProperties[type] = name;
                return name;
            }
        }

        static string ContentPropertyOrThrow(object obj, XElement e)
            => ContentProperty(obj.GetType()) ?? throw new XamlParseException($"{obj.GetType().Name} has no content property", Info(e));

        object MakeTemplate(XElement e)
        {
            var child = e.Elements().FirstOrDefault(c => c.Name.LocalName.IndexOf('.') < 0);
            if (child == null) throw new XamlParseException("A DataTemplate needs one child element", Info(e));
            var outer = scope;
            var snapshot = parents.ToList();
            return new DataTemplate(() =>
            {
                var loader = new XamlLoader(root, assembly) { scope = new Scope { Names = new NameScope(), Outer = outer }, parents = snapshot.ToList() };
                var content = loader.CreateObject(child);
                if (content is BindableObject b) NameScope.SetNameScope(b, loader.scope.Names);
                return content;
            });
        }

        object MakeStyle(XElement e)
        {
            var target = ResolveTypeName((string)e.Attribute("TargetType") ?? throw new XamlParseException("Style needs a TargetType", Info(e)), e);
            var style = new Style(target);
            foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.NamespaceName.Length == 0 && a.Name.LocalName != "TargetType"))
                SetMember(e, style, null, a.Name.LocalName, Evaluate(a.Value, e));
            var setters = e.Elements().SelectMany(c => c.Name.LocalName == "Style.Setters" ? c.Elements() : new[] { c });
            foreach (var s in setters)
            {
                if (s.Name.NamespaceName != FormsNs || s.Name.LocalName != "Setter") throw new XamlParseException($"{s.Name.LocalName} is no Setter", Info(s));
                var name = (string)s.Attribute("Property") ?? throw new XamlParseException("Setter needs a Property", Info(s));
                var dot = name.LastIndexOf('.');
                var owner = dot > 0 ? ResolveTypeName(name.Substring(0, dot), s) : target;
                var prop = name.Substring(dot + 1);
                var bp = FindBindable(owner, prop);
                // This stub silently drops a Setter whose Property names no bindable property on
                // the owner type. In Xamarin.Forms, the property converter raises a
                // XamlParseException when it cannot resolve a setter's property.
                if (bp == null) continue;
                var setter = new Setter { Property = bp };
                object value;
                var raw = (string)s.Attribute("Value");
                if (raw != null) value = Evaluate(raw, s);
                else
                {
                    var node = s.Elements().SelectMany(c => c.Name.LocalName == "Setter.Value" ? c.Elements() : new[] { c }).FirstOrDefault();
                    value = node != null ? CreateObject(node) : TextOf(s);
                }
                if (value == Unset) continue;
                setter.Value = value is BindingBase ? value : Coerce(value, bp.ReturnType, dot > 0 ? null : FindProperty(target, prop), s);
                style.Setters.Add(setter);
            }
            return style;
        }

        object OnPlatform(XElement e)
        {
            var args = (string)e.Attribute(XName.Get("TypeArguments", XNs));
            var type = args != null ? ResolveTypeName(args, e) : typeof(object);
            object value = Unset;
            foreach (var on in e.Elements().Where(c => c.Name.LocalName == "On"))
            {
                var platforms = ((string)on.Attribute("Platform") ?? "").Split(',').Select(p => p.Trim());
                if (!platforms.Contains(Device.RuntimePlatform)) continue;
                var raw = (string)on.Attribute("Value");
                var node = on.Elements().FirstOrDefault();
                value = raw != null ? Evaluate(raw, on) : node != null ? CreateObject(node) : TextOf(on);
                break;
            }
            if (value == Unset || value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            return Coerce(value, type, null, e);
        }

        void ApplyImplicitStyle(object obj)
        {
            // The implicit style is looked up only once, when the element is created. The search
            // covers the Resources of the objects still under construction and then
            // Application.Current. Xamarin.Forms instead finds an implicit style through the
            // element's parent chain and re-evaluates it when the element is reparented or the
            // resources change.
            if (obj is NavigableElement element && TryFindResource(obj.GetType().FullName, out var found) && found is Style style) element.Style = style;
        }

        // The objects being built (innermost first), their Resources, then the application's.
        bool TryFindResource(string key, out object value)
        {
            for (var i = parents.Count - 1; i >= 0; i--)
            {
                var dictionary = parents[i] is VisualElement v ? (v.HasResources ? v.Resources : null)
                    : parents[i] is Application app ? app.Resources : parents[i] as ResourceDictionary;
                if (dictionary != null && dictionary.TryGetValue(key, out value)) return true;
            }
            value = null;
            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out value);
        }

        object FindReference(string name, XElement e)
        {
            for (var s = scope; s != null; s = s.Outer)
                if (s.Names.FindByName(name) is object found) return found;
            throw new XamlParseException($"Can not find the object referenced by `{name}`", Info(e));
        }
    }
}
