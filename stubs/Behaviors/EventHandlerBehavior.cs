// Stand-in for Behaviors.Forms' EventHandlerBehavior: runs its actions when the named event of the attached view fires.
using System;
using System.Collections.Specialized;
using System.Reflection;
using Xamarin.Forms;

namespace Behaviors
{
    [ContentProperty(nameof(Actions))]
    public class EventHandlerBehavior : BehaviorPropertiesBase
    {
        /// <summary>
        /// Setting EventName after the behavior is attached leaves the handler on the old event in
        /// this stub, since no change callback is given; Behaviors.Forms moves the handler to the
        /// new event.
        /// </summary>
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(
            nameof(EventName), typeof(string), typeof(EventHandlerBehavior));

        private static readonly MethodInfo _onEventMethod =
            typeof(EventHandlerBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));

        private VisualElement _associatedObject;
        private EventInfo _eventInfo;
        private Delegate _handler;

        public EventHandlerBehavior()
        {
            Actions.CollectionChanged += OnActionsChanged;
        }

        /// <summary>The name of the attached view's event, e.g. "TextChanged".</summary>
        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        /// <summary>Hooks the named event by reflection and follows the view's binding context.</summary>
        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnAssociatedBindingContextChanged;

            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event '{EventName}'.");
            _handler = _onEventMethod.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _eventInfo?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnAssociatedBindingContextChanged;
            _associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var action in Actions)
            {
                SetInheritedBindingContext(action, BindingContext);
            }
        }

        private void OnAssociatedBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _associatedObject.BindingContext;
        }

        private void OnActionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
            {
                return;
            }
            foreach (BindableObject action in e.NewItems)
            {
                SetInheritedBindingContext(action, BindingContext);
            }
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            // Only actions that are InvokeCommandAction run here, and any other action is skipped
            // without error, unlike Behaviors.Forms, which runs every action in the collection.
            foreach (var action in Actions)
            {
                (action as InvokeCommandAction)?.Execute(sender, eventArgs);
            }
        }
    }
}
