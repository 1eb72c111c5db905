// Stand-in for Prism's navigation service interface (Prism is not served by the package registry).
using System.Threading.Tasks;

namespace Prism.Navigation
{
    /// <summary>
    /// Navigation from the page a view model belongs to. Names are the registered page names,
    /// joined with '/' into a path: "NavigationPage/LoginPage", "../X" (X replaces the current
    /// page), "/A/B" or "app:///A/B" (a new root), "X?key=value" (parameters for X).
    /// </summary>
    public interface INavigationService
    {
        Task NavigateAsync(string name, NavigationParameters parameters = null);

        Task<bool> GoBackAsync(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        Task<bool> GoBackToRootAsync();
    }
}
