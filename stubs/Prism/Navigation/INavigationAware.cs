// Stand-in for Prism's navigation callbacks (Prism is not served by the package registry).
// The navigation service calls these on pages and on their view models.
namespace Prism.Navigation
{
    /// <summary>Called on a page about to be shown, before it is pushed.</summary>
    public interface INavigatingAware
    {
        void OnNavigatingTo(NavigationParameters parameters);
    }

    /// <summary>Called on the page left and on the page shown, after the navigation.</summary>
    public interface INavigatedAware
    {
        void OnNavigatedFrom(NavigationParameters parameters);

        void OnNavigatedTo(NavigationParameters parameters);
    }

    public interface INavigationAware : INavigatingAware, INavigatedAware
    {
    }

    /// <summary>Called once on a newly created page, before <see cref="INavigatingAware"/>.</summary>
    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    /// <summary>Called when a page leaves the navigation for good.</summary>
    public interface IDestructible
    {
        void Destroy();
    }
}
