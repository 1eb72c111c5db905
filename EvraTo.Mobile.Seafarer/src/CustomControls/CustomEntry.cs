using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    /// <summary>
    /// Entry whose platform renderer marks an email address that IsEmailValid flags as invalid.
    /// </summary>
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty IsEmailValidProperty =
            BindableProperty.Create(nameof(IsEmailValid), typeof(bool), typeof(CustomEntry), true);

        public bool IsEmailValid
        {
            get { return (bool)GetValue(IsEmailValidProperty); }
            set { SetValue(IsEmailValidProperty, value); }
        }
    }
}
