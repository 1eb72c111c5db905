// Stand-in for Prism's application base class (Prism is not served by the package registry).
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism
{
    /// <summary>Registers the platform's own types in the application's container.</summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    /// <summary>
    /// An application built around a container. On construction it creates the container,
    /// registers Prism's services, then the application's types (RegisterTypes) and the
    /// platform's, and finally calls OnInitialized, which shows the first page.
    /// </summary>
    public abstract class PrismApplicationBase : Application
    {
        protected PrismApplicationBase(IPlatformInitializer initializer = null)
        {
            var container = CreateContainerExtension();
            Container = container;
            ViewModelLocator.ViewModelFactory = (view, viewModelType) =>
                container.Resolve(viewModelType, (typeof(INavigationService), CreateNavigationService(view as Page)));

            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.Register<INavigationService, PageNavigationService>();
            container.RegisterSingleton<IPageDialogService, PageDialogService>();
            RegisterTypes(container);
            initializer?.RegisterTypes(container);

            NavigationService = CreateNavigationService(null);
            ModalPopped += (sender, e) => PageNavigationService.OnSystemGoBack(e.Modal);
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        /// <summary>Navigates from the page on top, or sets the first page.</summary>
        protected INavigationService NavigationService { get; }

        /// <summary>The container; it registers itself as IContainerProvider and IContainerRegistry.</summary>
        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        private INavigationService CreateNavigationService(Page page)
        {
            return new PageNavigationService(Container) { Page = page };
        }
    }
}
