/*
 * Recolors an SVG image by rewriting its black color strings. Setting ColorValue rebuilds
 * ReplaceStringMap so that every "#000000" and "#000" string in the SVG source is replaced with
 * the hex form of the chosen color.
 */
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    public class SvgIcon : SvgCachedImage
    {
        /// <summary>
        /// The default is black, the same color the map replaces, so an icon whose color is never
        /// set renders as drawn.
        /// </summary>
        public static readonly BindableProperty ColorValueProperty = BindableProperty.Create(
            "ColorValue",
            typeof(Color),
            typeof(SvgIcon),
            Color.Black,
            BindingMode.OneWay,
            propertyChanged: OnColorPropertyChanged);

        public Color ColorValue
        {
            get { return (Color)GetValue(ColorValueProperty); }
            set { SetValue(ColorValueProperty, value); }
        }

        private static void OnColorPropertyChanged(
            BindableObject bindable, object oldValue, object newValue)
        {
            var icon = bindable as SvgIcon;
            var color = Color.Black;

            if (icon != null)
            {
                // A null new value falls back to black.
                if (newValue != null)
                    color = (Color)newValue;

                // The map holds both the six-digit and the three-digit spelling of black, because
                // an SVG may use either one.
                icon.ReplaceStringMap = new Dictionary<string, string> {
                    { "#000000", color.ToHex() },
                    { "#000", color.ToHex() },
                };
            }
        }
    }
}
