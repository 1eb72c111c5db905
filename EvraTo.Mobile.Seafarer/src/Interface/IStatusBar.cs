/*
 * Contract for hiding and showing the status bar and tracking whether it is hidden.
 */
namespace EvraTo.Mobile.Seafarer.Interface
{
    public interface IStatusBar
    {
        bool IsHidden { get; set; }

        void HideStatusBar();
        void ShowStatusBar();
    }
}
