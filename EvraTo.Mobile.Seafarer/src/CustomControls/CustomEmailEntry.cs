using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    /// <summary>
    /// Bordered entry for emails, passwords and codes; ForgotPwdEmailBehavior sets IsEmailValid and
    /// the platform renderer draws the border from it.
    /// </summary>
    public class CustomEmailEntry : Entry
    {
        public static readonly BindableProperty IsEmailValidProperty =
            BindableProperty.Create(nameof(IsEmailValid), typeof(bool), typeof(CustomEmailEntry), true);

        public bool IsEmailValid
        {
            get { return (bool)GetValue(IsEmailValidProperty); }
            set { SetValue(IsEmailValidProperty, value); }
        }
    }
}
