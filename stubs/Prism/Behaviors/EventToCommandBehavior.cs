// Stand-in for Prism's EventToCommandBehavior (Prism is not served by the package registry).
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    /// <summary>
    /// Runs <see cref="Command"/> when the attached element raises the event named
    /// <see cref="EventName"/>. The command gets the property of the event arguments named by
    /// <see cref="EventArgsParameterPath"/> (a dotted path), or the event arguments themselves.
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        private EventInfo _event;
        private Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public string EventArgsParameterPath { get; set; }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _event = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event '{EventName}'.");
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this,
                typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEventRaised)));
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _event.RemoveEventHandler(bindable, _handler);
            base.OnDetachingFrom(bindable);
        }

        /// <summary>
        /// The command's parameter comes only from the event arguments, walked along the dotted
        /// path; this stub has no CommandParameter or EventArgsConverter, unlike Prism's behavior,
        /// which offers both and passes a set CommandParameter ahead of the event arguments.
        /// </summary>
        private void OnEventRaised(object sender, EventArgs e)
        {
            object parameter = e;
            if (!string.IsNullOrEmpty(EventArgsParameterPath))
            {
                foreach (var name in EventArgsParameterPath.Split('.'))
                    parameter = parameter?.GetType().GetRuntimeProperty(name)?.GetValue(parameter);
            }
            var command = Command;
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
