// Stand-in for Xamarin.Forms.PancakeView's ShadowMarkupExtension: {ShadowMarkup BlurRadius=...} in XAML.
using System;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms.PancakeView
{
    public class ShadowMarkupExtension : IMarkupExtension<DropShadow>
    {
        public float BlurRadius { get; set; } = 10f;

        /// <summary>Builds the shadow; the service provider is not needed and may be null.</summary>
        public DropShadow ProvideValue(IServiceProvider serviceProvider)
        {
            return new DropShadow { BlurRadius = BlurRadius };
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
