/*
 * A XAML markup extension that returns the localized string for Key from the embedded
 * SeafarerResources resource set, using the UI culture captured when the extension is constructed.
 * Key is the content property, so it can be given as the extension's positional value. A null Key
 * or any exception thrown during the lookup yields an empty string, and a key that is not found
 * yields null from ResourceManager.GetString.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Resources
{
    [ContentProperty("Key")]
    public class SeafarerResourcesExtension : IMarkupExtension
    {
        private const string ResourceId = "EvraTo.Mobile.Seafarer.Resources.SeafarerResources";
        private readonly CultureInfo cultureInfo;
        private readonly ResourceManager resmgr;

        public SeafarerResourcesExtension()
        {
            this.cultureInfo = CultureInfo.CurrentUICulture;
            this.resmgr = new ResourceManager(SeafarerResourcesExtension.ResourceId, typeof(SeafarerResourcesExtension).GetTypeInfo().Assembly);
        }

        public string Key { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (this.Key == null)
            {
                return string.Empty;
            }

            try
            {
                var translation = this.resmgr.GetString(this.Key, this.cultureInfo);
                return translation;
            }
            catch (Exception ex)
            {
                var value = ex.Message;
                return string.Empty;
            }
        }
    }
}
