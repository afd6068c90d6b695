/*
 * An SVG cached image that recolors itself. Setting TintColor runs a property-changed callback,
 * which replaces the image's Transformations with a single solid-color tint built from the new
 * color. With the default of Transparent, no tint transformation exists until a different color is
 * set, because setting the default value does not fire the callback.
 */
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace SollaRia.CustomRenderers
{
    public class TintedSVGCachedImage : SvgCachedImage
    {
        public static BindableProperty TintColorProperty = BindableProperty.Create(
            "TintColor",
            typeof(Xamarin.Forms.Color),
            typeof(TintedSVGCachedImage),
            Xamarin.Forms.Color.Transparent,
            propertyChanged: UpdateColor
        );

        /// <summary>
        /// Runs on every TintColor change. Equal old and new colors return early, so the list is
        /// not rebuilt. Color channels are doubles from 0 to 1 and are scaled to integers from 0 to
        /// 255 by truncation; for example, R = 0.5 gives (int)127.5 = 127.
        /// </summary>
        private static void UpdateColor(BindableObject bindable, object oldColor, object newColor)
        {
            Xamarin.Forms.Color _oldColor = (Xamarin.Forms.Color) oldColor;
            Xamarin.Forms.Color _newColor = (Xamarin.Forms.Color) newColor;

            if (_oldColor == _newColor)
            {
                return;
            }

            TintedSVGCachedImage _this = (TintedSVGCachedImage) bindable;

            List<FFImageLoading.Work.ITransformation> transformationList = new List<FFImageLoading.Work.ITransformation>()
            {
                new TintTransformation((int)(_newColor.R * 255), (int)(_newColor.G * 255), (int)(_newColor.B * 255), (int)(_newColor.A * 255))
                {
                    EnableSolidColor = true
                },
            };

            // Assigning a new list replaces any transformations set on the image before, not just
            // an earlier tint.
            _this.Transformations = transformationList;
        }

        public Xamarin.Forms.Color TintColor
        {
            get
            {
                return (Xamarin.Forms.Color) GetValue(TintColorProperty);
            }
            set
            {
                SetValue(TintColorProperty, value);
            }
        }

    }
}
