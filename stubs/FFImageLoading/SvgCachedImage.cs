// Stand-in for FFImageLoading.Svg.Forms' SvgCachedImage: an image of an SVG source with text replacements (not rendered).
using System.Collections.Generic;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
        public static readonly BindableProperty ReplaceStringMapProperty = BindableProperty.Create(
            nameof(ReplaceStringMap), typeof(Dictionary<string, string>), typeof(SvgCachedImage));

        /// <summary>Text replaced in the SVG source before it is drawn, e.g. one colour for another.</summary>
        public Dictionary<string, string> ReplaceStringMap
        {
            get { return (Dictionary<string, string>)GetValue(ReplaceStringMapProperty); }
            set { SetValue(ReplaceStringMapProperty, value); }
        }
    }
}
