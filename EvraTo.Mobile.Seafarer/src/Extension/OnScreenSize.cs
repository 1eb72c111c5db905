/*
 * Picks a per-screen-size string from XAML and, when the target property is a double, parses it
 * into one. CurrentScreenSize takes the shorter side of the scaled screen and sorts it into a size
 * class. ProvideValue maps that class to the matching property and falls back to DefaultSize when
 * that property is unset or the class is NotSet. It then asks the service provider for the target
 * property's type to decide whether to convert.
 */
using System;
using System.Globalization;
using System.Reflection;
using EvraTo.Mobile.Seafarer.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Extension
{
    /// <summary>
    /// A value per screen size (e.g. FontSize="{markups:OnScreenSize Small=13, Medium=14, ...}"):
    /// the value given for the device's size class, else DefaultSize, converted to the type of the
    /// property it is set on.
    /// </summary>
    public class OnScreenSize : IMarkupExtension
    {
        public string ExtraSmall { get; set; }

        public string Small { get; set; }

        public string Medium { get; set; }

        public string Large { get; set; }

        public string ExtraLarge { get; set; }

        public string DefaultSize { get; set; }

        /// <summary>
        /// The device's size class from its width in device-independent units; NotSet when the
        /// platform has not told the size.
        /// </summary>
        public static ScreenSizes CurrentScreenSize
        {
            get
            {
                double width;
                try
                {
                    // The shorter side keeps the class the same in portrait and landscape; for
                    // example, a 411 x 731 screen uses 411.
                    width = Math.Min(Device.Info.ScaledScreenSize.Width, Device.Info.ScaledScreenSize.Height);
                }
                catch (InvalidOperationException)
                {
                    return ScreenSizes.NotSet;
                }
                // Each bound is exclusive: 319 is ExtraSmall, 320 is Small, 375 is Medium, 411 is
                // Large and 480 is ExtraLarge.
                if (width <= 0)
                    return ScreenSizes.NotSet;
                if (width < 320)
                    return ScreenSizes.ExtraSmall;
                if (width < 360)
                    return ScreenSizes.Small;
                if (width < 400)
                    return ScreenSizes.Medium;
                if (width < 480)
                    return ScreenSizes.Large;
                return ScreenSizes.ExtraLarge;
            }
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            string value;
            switch (CurrentScreenSize)
            {
                case ScreenSizes.ExtraSmall:
                    value = ExtraSmall;
                    break;
                case ScreenSizes.Small:
                    value = Small;
                    break;
                case ScreenSizes.Medium:
                    value = Medium;
                    break;
                case ScreenSizes.Large:
                    value = Large;
                    break;
                case ScreenSizes.ExtraLarge:
                    value = ExtraLarge;
                    break;
                default:
                    value = null;
                    break;
            }
            // Both a size left unset in XAML and the NotSet class fall through to DefaultSize
            // here.
            value = value ?? DefaultSize;

            var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            // The type comes from a BindableProperty's ReturnType or a plain CLR property's
            // PropertyType. With no provider, or any other kind of target, the type stays null and
            // the raw string is returned.
            var type = (target?.TargetProperty as BindableProperty)?.ReturnType ?? (target?.TargetProperty as PropertyInfo)?.PropertyType;
            // The invariant culture makes "13.5" parse the same on devices whose locale uses a
            // decimal comma.
            if (type == typeof(double))
                return double.Parse(value, CultureInfo.InvariantCulture);
            return value;
        }
    }
}
