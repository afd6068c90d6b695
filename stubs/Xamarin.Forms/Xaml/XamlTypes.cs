// Stand-in for Xamarin.Forms.Xaml: the public XAML types (markup extension interface, attribute, parse errors, LoadFromXaml).
using System;
using System.Xml;

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public enum XamlCompilationOptions { Compile = 1 << 1 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, IXmlLineInfo xmlInfo = null, Exception innerException = null)
            : base(xmlInfo != null && xmlInfo.HasLineInfo() ? $"Position {xmlInfo.LineNumber}:{xmlInfo.LinePosition}. {message}" : message, innerException) { }
    }

    public static class Extensions
    {
        // Builds the XAML whose x:Class is callingType (an embedded resource of its assembly) onto view.
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var doc = XamlLoader.FindXaml(callingType) ?? throw new XamlParseException($"No embedded XAML resource has x:Class=\"{callingType.FullName}\".");
            new XamlLoader(view, callingType.Assembly).Load(doc.Root);
            return view;
        }
    }
}
