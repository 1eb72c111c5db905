using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    /// <summary>
    /// Label the platform renderer underlines when IsUnderline is set.
    /// </summary>
    public class CustomLabel : Label
    {
        public static readonly BindableProperty IsUnderlineProperty =
            BindableProperty.Create(nameof(IsUnderline), typeof(bool), typeof(CustomLabel), false);

        public bool IsUnderline
        {
            get { return (bool)GetValue(IsUnderlineProperty); }
            set { SetValue(IsUnderlineProperty, value); }
        }
    }
}
