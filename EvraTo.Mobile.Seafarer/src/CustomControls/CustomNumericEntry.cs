using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    /// <summary>
    /// Entry for amounts; the platform renderer lets it take digits, comma and dot only.
    /// </summary>
    public class CustomNumericEntry : Entry
    {
    }
}
