// Stand-in for Xamarin.FFImageLoading(.Forms/.Svg.Forms/.Transformations): image views (a view is its properties; nothing is downloaded or decoded).
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading.Cache
{
    /// <summary>
    /// Only None here; FFImageLoading's CacheType also has Memory, Disk and All.
    /// </summary>
    public enum CacheType { None }
}

namespace FFImageLoading.Work
{
    public interface ITransformation { }
}

namespace FFImageLoading.Transformations
{
    public class TintTransformation : FFImageLoading.Work.ITransformation
    {
        public TintTransformation() { }

        public TintTransformation(int r, int g, int b, int a) => HexColor = $"#{a:X2}{r:X2}{g:X2}{b:X2}";

        // The tint, #AARRGGBB or #RRGGBB.
        public string HexColor { get; set; }

        public bool EnableSolidColor { get; set; }
    }
}

namespace FFImageLoading.Forms
{
    /// <summary>
    /// Only holds its properties: the source is never downloaded, decoded, cached or drawn, unlike
    /// FFImageLoading, which loads and shows the image.
    /// </summary>
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);
        public static readonly BindableProperty TransformationsProperty = BindableProperty.Create(nameof(Transformations), typeof(List<FFImageLoading.Work.ITransformation>),
            typeof(CachedImage), null, defaultValueCreator: b => new List<FFImageLoading.Work.ITransformation>());
        public static readonly BindableProperty CacheTypeProperty = BindableProperty.Create(nameof(CacheType), typeof(FFImageLoading.Cache.CacheType?), typeof(CachedImage), null);
        public static readonly BindableProperty FadeAnimationEnabledProperty = BindableProperty.Create(nameof(FadeAnimationEnabled), typeof(bool), typeof(CachedImage), true);

        [System.ComponentModel.TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public List<FFImageLoading.Work.ITransformation> Transformations
        {
            get => (List<FFImageLoading.Work.ITransformation>)GetValue(TransformationsProperty);
            set => SetValue(TransformationsProperty, value);
        }
        public FFImageLoading.Cache.CacheType? CacheType { get => (FFImageLoading.Cache.CacheType?)GetValue(CacheTypeProperty); set => SetValue(CacheTypeProperty, value); }
        public bool FadeAnimationEnabled { get => (bool)GetValue(FadeAnimationEnabledProperty); set => SetValue(FadeAnimationEnabledProperty, value); }
    }

    // An image compiled into an assembly, named by a resource://Assembly.Folder.File URI.
    public class EmbeddedResourceImageSource : ImageSource
    {
        public EmbeddedResourceImageSource(Uri uri) => Uri = uri;

        public Uri Uri { get; }

        public override string ToString() => "Resource: " + Uri?.OriginalString;
    }

    // Image names as the XAML writes them: resource:// URIs, web URIs, else file names.
    public class ImageSourceConverter
    {
        public object ConvertFromInvariantString(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return null;
            if (Uri.TryCreate(value, UriKind.Absolute, out var uri))
            {
                if (uri.Scheme == "resource") return new EmbeddedResourceImageSource(uri);
                if (uri.Scheme != "file") return ImageSource.FromUri(uri);
            }
            return ImageSource.FromFile(value);
        }
    }
}

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage { }
}
