using Android.Content;
using EvraTo.Mobile.Seafarer.Droid.DependencyServices;
using EvraTo.Mobile.Seafarer.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(VoiceCallService))]
namespace EvraTo.Mobile.Seafarer.Droid.DependencyServices
{
    /// <summary>
    /// Opens the phone's dialer or messaging app; the user places the call or sends the message
    /// there.
    /// </summary>
    public class VoiceCallService : IVoiceCall
    {
        public void InitiateVoiceCall(string number)
        {
            MainActivity.Instance.StartActivity(new Intent(Intent.ActionDial, Android.Net.Uri.Parse("tel:" + number)));
        }

        public void InitiateMessage()
        {
            MainActivity.Instance.StartActivity(new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("smsto:")));
        }
    }
}
