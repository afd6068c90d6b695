// Stand-in for Xamarin.Forms.Xaml: the public XAML types (markup extension interfaces, attributes, parse errors).
using System;
using System.Xml;

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IProvideValueTarget
    {
        object TargetObject { get; }
        object TargetProperty { get; }
    }

    [Flags]
    public enum XamlCompilationOptions { Skip = 1 << 0, Compile = 1 << 1 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) => XamlCompilationOptions = xamlCompilationOptions;
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string filePath = "") => FilePath = filePath;
        public string FilePath { get; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, IXmlLineInfo xmlInfo = null, Exception innerException = null)
            : base(xmlInfo != null && xmlInfo.HasLineInfo() ? $"Position {xmlInfo.LineNumber}:{xmlInfo.LinePosition}. {message}" : message, innerException)
            => XmlInfo = xmlInfo;

        public IXmlLineInfo XmlInfo { get; }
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
