// Stand-in for Behaviors.Forms' BehaviorPropertiesBase: the Actions property of a behavior.
using Xamarin.Forms;

namespace Behaviors
{
    public class BehaviorPropertiesBase : Behavior<VisualElement>
    {
        public static readonly BindableProperty ActionsProperty = BindableProperty.Create(
            nameof(Actions), typeof(BindableObjectCollection), typeof(BehaviorPropertiesBase),
            defaultValueCreator: bindable => new BindableObjectCollection());

        /// <summary>The actions run by the behavior; each gets the behavior's binding context.</summary>
        public BindableObjectCollection Actions => (BindableObjectCollection)GetValue(ActionsProperty);
    }
}
