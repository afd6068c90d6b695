// Stand-in for Xamarin.Forms.Xaml: markup extensions ({Binding}, {StaticResource}, {x:Static}...), type names and value conversion.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    sealed partial class XamlLoader
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        object Evaluate(string raw, XElement e)
        {
            // A value that opens with the {} escape is not kept as literal text here, as
            // Xamarin.Forms keeps it; it goes to ParseMarkup like any other markup extension.
            if (!raw.StartsWith("{", StringComparison.Ordinal)) return raw;
            var i = 0;
            return ParseMarkup(raw, ref i, e);
        }

        // {Name positional, Key=value, Key={Nested}, Key='quoted'}
        object ParseMarkup(string s, ref int i, XElement e)
        {
            i++;
            var start = i;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != ',' && s[i] != '}') i++;
            var name = s.Substring(start, i - start);
            var positional = new List<object>();
            var named = new List<KeyValuePair<string, object>>();
            while (true)
            {
                while (i < s.Length && (char.IsWhiteSpace(s[i]) || s[i] == ',')) i++;
                if (i >= s.Length) throw new XamlParseException($"Unterminated markup extension: {s}", Info(e));
                if (s[i] == '}') { i++; break; }
                string key = null;
                var k = i;
                while (k < s.Length && (char.IsLetterOrDigit(s[k]) || s[k] == '_' || s[k] == '.' || s[k] == ':')) k++;
                var eq = k;
                while (eq < s.Length && char.IsWhiteSpace(s[eq])) eq++;
                if (k > i && eq < s.Length && s[eq] == '=') { key = s.Substring(i, k - i); i = eq + 1; }
                while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                object value;
                if (i < s.Length && s[i] == '{') value = ParseMarkup(s, ref i, e);
                else if (i < s.Length && (s[i] == '\'' || s[i] == '"'))
                {
                    var quote = s[i++];
                    var sb = new StringBuilder();
                    while (i < s.Length && s[i] != quote) { if (s[i] == '\\' && i + 1 < s.Length) i++; sb.Append(s[i++]); }
                    i++;
                    value = sb.ToString();
                }
                else
                {
                    var sb = new StringBuilder();
                    while (i < s.Length && s[i] != ',' && s[i] != '}') { if (s[i] == '\\' && i + 1 < s.Length) i++; sb.Append(s[i++]); }
                    value = sb.ToString().Trim();
                }
                if (key == null) positional.Add(value);
                else named.Add(new KeyValuePair<string, object>(key, value));
            }
            return Provide(name, positional, named, e);
        }

        object Provide(string name, List<object> positional, List<KeyValuePair<string, object>> named, XElement e)
        {
            var colon = name.IndexOf(':');
            var local = name.Substring(colon + 1);
            var ns = colon < 0 ? e.GetDefaultNamespace().NamespaceName : e.GetNamespaceOfPrefix(name.Substring(0, colon))?.NamespaceName;
            if (ns == null) throw new XamlParseException($"Undeclared prefix in {name}", Info(e));
            object Arg(string key) => positional.Count > 0 ? positional[0] : named.FirstOrDefault(p => p.Key == key).Value;
            if (ns == XNs || ns == FormsNs)
                switch (local)
                {
                    case "Binding" when ns == FormsNs:
                        var binding = new Binding { Path = Arg("Path") as string ?? Binding.SelfPath };
                        foreach (var p in named.Where(p => p.Key != "Path"))
                            SetMember(e, binding, null, p.Key, p.Key == "StringFormat" && p.Value is string f && f.StartsWith("{}") ? f.Substring(2) : p.Value);
                        return binding;
                    case "StaticResource":
                        var key = Arg("Key") as string;
                        if (key != null && TryFindResource(key, out var resource)) return resource;
                        throw new XamlParseException($"StaticResource not found for key {key}", Info(e));
                    case "Static" when ns == XNs:
                        return StaticMember(Arg("Member") as string, e);
                    case "Reference" when ns == XNs:
                        return FindReference(Arg("Name") as string, e);
                    case "OnPlatform" when ns == FormsNs:
                        var pick = named.Where(p => p.Key == Device.RuntimePlatform).Concat(named.Where(p => p.Key == "Default")).ToList();
                        return pick.Count > 0 ? pick[0].Value : Unset;
                    case "DataTemplate" when ns == FormsNs:
                        return new DataTemplate(ResolveTypeName(Arg("TypeName") as string, e));
                }
            // The app's own markup extensions: XExtension or X, [ContentProperty] takes the positional value.
            var type = TryResolveType(ns, local + "Extension") ?? TryResolveType(ns, local);
            if (type == null || !typeof(IMarkupExtension).IsAssignableFrom(type)) throw new XamlParseException($"Markup extension {name} not found", Info(e));
            var extension = (IMarkupExtension)Activator.CreateInstance(type);
            if (positional.Count > 0)
                SetMember(e, extension, null, ContentProperty(type) ?? throw new XamlParseException($"{type.Name} takes no positional value", Info(e)), positional[0]);
            foreach (var p in named) SetMember(e, extension, null, p.Key, p.Value);
            // The app's extension gets null for its service provider here, whereas Xamarin.Forms
            // passes a service provider that lets ProvideValue find the target object and
            // property.
            return extension.ProvideValue(null);
        }

        object StaticMember(string member, XElement e)
        {
            var dot = member?.LastIndexOf('.') ?? -1;
            if (dot <= 0) throw new XamlParseException($"x:Static needs Type.Member, not {member}", Info(e));
            var type = ResolveTypeName(member.Substring(0, dot), e);
            var name = member.Substring(dot + 1);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            if (type.GetField(name, flags) is FieldInfo field) return field.GetValue(null);
            if (type.GetProperty(name, flags) is PropertyInfo property) return property.GetValue(null);
            throw new XamlParseException($"No static member {name} on {type.FullName}", Info(e));
        }

        static bool IsClr(string ns) => ns.StartsWith("clr-namespace:", StringComparison.Ordinal);

        static Type XType(string name)
        {
            // Only x:String and x:Double resolve here. Other x: primitives such as x:Int32 or
            // x:Boolean give null, so ResolveType throws for them, unlike Xamarin.Forms, which
            // maps them to their CLR types.
            switch (name)
            {
                case "String": return typeof(string);
                case "Double": return typeof(double);
                default: return null;
            }
        }

        // "prefix:Name" (or "Name" in the default xmlns) as used in TargetType, x:TypeArguments, x:Static, {DataTemplate}.
        Type ResolveTypeName(string qualified, XElement e)
        {
            if (string.IsNullOrWhiteSpace(qualified)) throw new XamlParseException("A type name is missing", Info(e));
            qualified = qualified.Trim();
            var colon = qualified.IndexOf(':');
            var ns = colon < 0 ? e.GetDefaultNamespace().NamespaceName : e.GetNamespaceOfPrefix(qualified.Substring(0, colon))?.NamespaceName;
            if (ns == null) throw new XamlParseException($"Undeclared prefix in {qualified}", Info(e));
            return ResolveType(ns, qualified.Substring(colon + 1), e);
        }

        Type ResolveType(string ns, string name, XElement e)
            => TryResolveType(ns, name) ?? throw new XamlParseException($"Type {name} not found in xmlns {ns}", Info(e));

        // Default xmlns: Xamarin.Forms and its sub-namespaces; clr-namespace: that namespace in any assembly (the assembly name is not used).
        Type TryResolveType(string ns, string name)
        {
            if (ns == XNs) return XType(name);
            var key = assembly.FullName + "|" + ns + "|" + name;
            lock (types)
            {
                if (types.TryGetValue(key, out var found)) return found;
                if (ns == FormsNs)
                    found = typeof(Element).Assembly.GetExportedTypes().Where(t => t.Name == name && t.Namespace != null
                        && (t.Namespace == "Xamarin.Forms" || t.Namespace.StartsWith("Xamarin.Forms.", StringComparison.Ordinal)))
                        .OrderBy(t => t.Namespace == "Xamarin.Forms" ? 0 : 1).FirstOrDefault();
                else if (IsClr(ns))
                {
                    // Only the namespace before the first semicolon is kept, and any assembly=
                    // part is ignored. The type is searched for in each assembly that Assemblies
                    // yields, in order. Xamarin.Forms instead looks the type up in the assembly
                    // that the xmlns names.
                    var clr = ns.Substring(ns.IndexOf(':') + 1).Split(';')[0].Trim();
                    foreach (var asm in Assemblies())
                        if ((found = asm.GetType(clr + "." + name)) != null) break;
                }
                types[key] = found;
                return found;
            }
        }

        IEnumerable<Assembly> Assemblies()
        {
            yield return assembly;
            yield return typeof(Element).Assembly;
            foreach (var reference in assembly.GetReferencedAssemblies())
            {
                Assembly loaded = null;
                try { loaded = Assembly.Load(reference); }
                catch (Exception ex) when (ex is System.IO.IOException || ex is BadImageFormatException) { }
                if (loaded != null) yield return loaded;
            }
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies()) yield return asm;
        }

        object Coerce(object value, Type target, MemberInfo member, XElement e)
        {
            if (value == null) return null;
            if (value is string s) return ConvertString(s, target, member, e);
            var t = Nullable.GetUnderlyingType(target) ?? target;
            if (t.IsInstanceOfType(value)) return value;
            if (Implicit(value, t) is MethodInfo cast) return cast.Invoke(null, new[] { value });
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t) && !t.IsEnum) return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
            return value;
        }

        static MethodInfo Implicit(object value, Type to)
            => to.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == to && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));

        // What the Xamarin.Forms type converters accept for the property types the XAML sets.
        object ConvertString(string s, Type target, MemberInfo member, XElement e)
        {
            var t = Nullable.GetUnderlyingType(target) ?? target;
            if (t == typeof(string) || t == typeof(object)) return s;
            var v = s.Trim();
            try
            {
                var converter = ConverterOf(member);
                if (converter != null) return converter.GetType().GetMethod("ConvertFromInvariantString", new[] { typeof(string) }).Invoke(converter, new object[] { v });
                if (t.IsEnum) return Enum.Parse(t, v, true);
                if (t == typeof(bool)) return bool.Parse(v);
                if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
                if (t == typeof(Color)) return Color.Parse(v);
                if (t == typeof(GridLength))
                {
                    if (string.Equals(v, "Auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
                    if (v == "*") return GridLength.Star;
                    if (v.EndsWith("*", StringComparison.Ordinal)) return new GridLength(Number(v.Substring(0, v.Length - 1)), GridUnitType.Star);
                    return new GridLength(Number(v));
                }
                // Named values (LayoutOptions.Center, Keyboard.Numeric...), then a string operator (ImageSource), then "1,2,3,4" constructors (Thickness, CornerRadius).
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
                if (t.GetField(v, flags) is FieldInfo field && field.FieldType == t) return field.GetValue(null);
                if (t.GetProperty(v, flags) is PropertyInfo property && property.PropertyType == t) return property.GetValue(null);
                var cast = t.GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t && m.GetParameters()[0].ParameterType == typeof(string));
                if (cast != null) return cast.Invoke(null, new object[] { v });
                var parts = v.Split(',').Select(p => Number(p)).Cast<object>().ToArray();
                var ctor = t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == parts.Length && c.GetParameters().All(p => p.ParameterType == typeof(double)));
                if (ctor != null) return ctor.Invoke(parts);
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException || ex is TargetInvocationException)
            {
                throw new XamlParseException($"Cannot convert \"{s}\" into {t.FullName}", Info(e), ex);
            }
            throw new XamlParseException($"Cannot convert \"{s}\" into {t.FullName}", Info(e));
        }

        static double Number(string s) => double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);

        // A [TypeConverter] on the property: any attribute of that name whose converter has ConvertFromInvariantString.
        static object ConverterOf(MemberInfo member)
        {
            var attribute = member?.GetCustomAttributes(true).FirstOrDefault(a => a.GetType().Name == "TypeConverterAttribute");
            var name = attribute?.GetType().GetProperty("ConverterTypeName")?.GetValue(attribute) as string;
            var type = name != null ? Type.GetType(name) : null;
            return type?.GetMethod("ConvertFromInvariantString", new[] { typeof(string) }) != null ? Activator.CreateInstance(type) : null;
        }
    }
}
