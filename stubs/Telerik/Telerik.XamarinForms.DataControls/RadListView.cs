// Stand-in for Telerik's RadListView (Telerik.XamarinForms.DataControls): a Xamarin.Forms ListView whose item taps
// run its ItemTap user commands with the tapped item.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Telerik.XamarinForms.DataControls.ListView.Commands;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls
{
    public class RadListView : Xamarin.Forms.ListView
    {
        public RadListView()
        {
            Commands.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (ListViewUserCommand command in e.NewItems)
                        SetInheritedBindingContext(command, BindingContext);
                }
            };
            ItemTapped += (sender, e) =>
            {
                var context = new ItemTapCommandContext { Item = e.Item };
                foreach (var command in Commands)
                {
                    if (command.Id == CommandId.ItemTap && command.Command?.CanExecute(context) == true)
                        command.Command.Execute(context);
                }
            };
        }

        public ObservableCollection<ListViewUserCommand> Commands { get; } = new ObservableCollection<ListViewUserCommand>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var command in Commands)
                SetInheritedBindingContext(command, BindingContext);
        }
    }
}

namespace Telerik.XamarinForms.DataControls.ListView
{
    /// <summary>A list view cell that shows the view it is given.</summary>
    public class ListViewTemplateCell : ViewCell
    {
    }
}

namespace Telerik.XamarinForms.DataControls.ListView.Commands
{
    public enum CommandId
    {
        /// <summary>
        /// ItemTap is the only command id in this stub, so no other list gesture runs a user
        /// command; Telerik defines more ids, such as ItemHold.
        /// </summary>
        ItemTap
    }

    public class ListViewUserCommand : BindableObject
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ListViewUserCommand));

        public CommandId Id { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }

    public class ItemTapCommandContext
    {
        public object Item { get; internal set; }
    }
}
