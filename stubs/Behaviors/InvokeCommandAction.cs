// Stand-in for Behaviors.Forms' InvokeCommandAction: runs a bound command when its behavior's event fires.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Behaviors
{
    public class InvokeCommandAction : BindableObject
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>Runs the command with the event's arguments, when it can run.</summary>
        public void Execute(object sender, EventArgs eventArgs)
        {
            if (Command != null && Command.CanExecute(eventArgs))
            {
                Command.Execute(eventArgs);
            }
        }
    }
}
