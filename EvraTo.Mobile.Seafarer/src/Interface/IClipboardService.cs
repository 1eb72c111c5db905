/*
 * Contract for placing a string on the platform clipboard.
 */
namespace EvraTo.Mobile.Seafarer.Interface
{
    public interface IClipboardService
    {
        void CopyToClipboard(string text);
    }
}
