// Stand-in for Telerik's InteractionSettings (Telerik.XamarinForms.Primitives): the attached pressed-feedback switch.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    /// <summary>
    /// The flag is only stored here, whereas Telerik's views use it for press feedback.
    /// </summary>
    public static class InteractionSettings
    {
        public static readonly BindableProperty IsPressedFeedbackEnabledProperty = BindableProperty.CreateAttached("IsPressedFeedbackEnabled", typeof(bool), typeof(InteractionSettings), true);

        public static bool GetIsPressedFeedbackEnabled(BindableObject view) => (bool)view.GetValue(IsPressedFeedbackEnabledProperty);

        public static void SetIsPressedFeedbackEnabled(BindableObject view, bool value) => view.SetValue(IsPressedFeedbackEnabledProperty, value);
    }
}
