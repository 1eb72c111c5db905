// Stand-in for Behaviors.Forms' BindableObjectCollection: the list of a behavior's actions.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Behaviors
{
    public class BindableObjectCollection : ObservableCollection<BindableObject>
    {
    }
}
