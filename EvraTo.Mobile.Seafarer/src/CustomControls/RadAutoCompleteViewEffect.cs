namespace EvraTo.Mobile.Seafarer.CustomControls
{
    using Xamarin.Forms;

    /// <summary>
    /// Class RadAutoCompleteViewEffect.
    /// Custom Interntation RoutingEffect for RadAutoCompleteView for Transparent Entry.
    /// </summary>
    public class RadAutoCompleteViewEffect : RoutingEffect
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadAutoCompleteViewEffect"/> class.
        /// </summary>
        public RadAutoCompleteViewEffect()
            : base("MyEditor.RadAutoCompleteViewEffect")
        {
        }
    }
}
