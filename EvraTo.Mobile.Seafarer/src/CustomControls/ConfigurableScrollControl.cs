/*
 * Defines items that a scroll control can target, each carrying a ScrollToConfiguration. Group
 * items add a group value and a group index; plain items add an item index.
 */
using Xamarin.Essentials;

using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    public interface IConfigurableScrollItem
    {
        ScrollToConfiguration Config { get; set; }
    }
    public interface IGroupScrollItem : IConfigurableScrollItem
    {
        IScrollItem GroupValue { get; set; }
        int GroupIndex { get; set; }
    }

    public interface IScrollItem : IConfigurableScrollItem
    {
        int ItemIndex { get; set; }
    }

}
