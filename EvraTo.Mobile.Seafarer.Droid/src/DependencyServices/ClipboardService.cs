/*
 * Copies text to the device clipboard with Xamarin.Essentials, and is registered as the
 * Xamarin.Forms dependency implementing IClipboardService.
 */
using EvraTo.Mobile.Seafarer.Droid.DependencyServices;
using EvraTo.Mobile.Seafarer.Interface;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(ClipboardService))]
namespace EvraTo.Mobile.Seafarer.Droid.DependencyServices
{
    public class ClipboardService : IClipboardService
    {
        public void CopyToClipboard(string text)
        {
            Clipboard.SetTextAsync(text);
        }
    }
}
