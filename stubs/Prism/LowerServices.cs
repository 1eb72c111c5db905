// Stand-in for Prism's page dialog contract (Prism.Services), which 005 Services imports.
using System.Threading.Tasks;

namespace Prism.Services
{
    /// <summary>
    /// Shows alerts and action sheets on the current page.
    /// </summary>
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);

        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);

        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }
}
