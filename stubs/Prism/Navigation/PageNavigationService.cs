// Stand-in for Prism's page navigation service (Prism is not served by the package registry).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Navigates from one page (the page its view model belongs to, or for the application's own
    /// service the page on top). Each name of a path is a page registered for navigation, built
    /// through the container and given its view model. A page goes into the page before it: as
    /// the Detail of a FlyoutPage ("MasterPage"), pushed on a NavigationPage it is in or under, or
    /// else pushed modally (a NavigationPage is always shown modally from another page); with no
    /// page before it, it becomes the application's MainPage.
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        private const string AppScheme = "app://";

        private readonly IContainerProvider _container;

        /// <summary>True while this service pops pages; a pop at any other time is the device's back key.</summary>
        private static bool _popping;

        public PageNavigationService(IContainerProvider container)
        {
            _container = container;
        }

        /// <summary>The page navigated from; null for the application's service.</summary>
        internal Page Page { get; set; }

        public async Task NavigateAsync(string name, NavigationParameters parameters = null)
        {
            var path = name.Trim();
            var absolute = path.StartsWith(AppScheme, StringComparison.OrdinalIgnoreCase) || path.StartsWith("/");
            if (path.StartsWith(AppScheme, StringComparison.OrdinalIgnoreCase))
                path = path.Substring(AppScheme.Length);
            // A query belongs to the last page of the path; its text may itself hold '/'.
            var queryStart = path.IndexOf('?');
            var query = queryStart < 0 ? null : path.Substring(queryStart + 1);
            var segments = (queryStart < 0 ? path : path.Substring(0, queryStart))
                .Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            var previous = TopPage();
            var from = absolute ? null : Page ?? previous;
            var leaving = new List<object>();

            // "../X": X goes on the stack of the current page, which then leaves it ("../../X" also
            // takes the page below it).
            var up = 0;
            while (segments.Count > 0 && segments[0] == "..")
            {
                segments.RemoveAt(0);
                up++;
            }
            var stackOwner = up > 0 ? from?.Parent as NavigationPage : null;
            var replaced = new List<Page>();
            if (stackOwner != null)
            {
                var stack = stackOwner.Navigation.NavigationStack.ToList();
                replaced.AddRange(stack.Take(stack.IndexOf(from) + 1).Reverse().Take(up));
            }

            var created = new List<Page>();
            var createdParameters = new List<NavigationParameters>();
            var shown = false;
            for (var index = 0; index < segments.Count; index++)
            {
                var segmentParameters = new NavigationParameters(parameters, NavigationMode.New);
                if (query != null && index == segments.Count - 1)
                    AddQuery(segmentParameters, query);
                var page = CreatePage(segments[index], segmentParameters);
                if (created.Count > 0)
                {
                    var parent = created[created.Count - 1];
                    // A modal page needs the pages before it on screen.
                    if (!shown && IsModal(parent, page))
                    {
                        await ShowAsync(from, created[0], leaving);
                        shown = true;
                    }
                    await ShowAsync(parent, page, leaving);
                }
                created.Add(page);
                createdParameters.Add(segmentParameters);
            }
            if (created.Count > 0 && !shown)
                await ShowAsync(from, created[0], leaving);

            foreach (var page in replaced)
            {
                leaving.AddRange(Targets(page));
                stackOwner.Navigation.RemovePage(page);
            }

            if (previous != null && createdParameters.Count > 0)
                Invoke<INavigatedAware>(previous, aware => aware.OnNavigatedFrom(createdParameters[createdParameters.Count - 1]));
            for (var index = 0; index < created.Count; index++)
                Invoke<INavigatedAware>(created[index], aware => aware.OnNavigatedTo(createdParameters[index]));
            Destroy(leaving);
        }

        public async Task<bool> GoBackAsync(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            var page = Page ?? TopPage();
            if (page == null)
                return false;
            var navigationPage = page.Parent as NavigationPage;
            var modal = ModalRoot(page);
            var canPop = navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1;
            var backParameters = new NavigationParameters(parameters, NavigationMode.Back);
            var leaving = new List<object>();

            if (modal != null && useModalNavigation != false && (useModalNavigation == true || !canPop))
            {
                leaving.AddRange(PagesIn(modal).SelectMany(Targets));
                Invoke<INavigatedAware>(page, aware => aware.OnNavigatedFrom(backParameters));
                await Popping(() => Application.Current.MainPage.Navigation.PopModalAsync(animated));
            }
            else if (canPop)
            {
                var top = navigationPage.CurrentPage;
                leaving.AddRange(Targets(top));
                Invoke<INavigatedAware>(top, aware => aware.OnNavigatedFrom(backParameters));
                await Popping(() => navigationPage.PopAsync(animated));
            }
            else
            {
                return false;
            }

            // The page shown again hears of it as on arrival (its view model tells a return by the navigation mode).
            Invoke<INavigatingAware>(TopPage(), aware => aware.OnNavigatingTo(backParameters));
            Invoke<INavigatedAware>(TopPage(), aware => aware.OnNavigatedTo(backParameters));
            Destroy(leaving);
            return true;
        }

        public async Task<bool> GoBackToRootAsync()
        {
            var page = Page ?? TopPage();
            var navigationPage = page as NavigationPage ?? page?.Parent as NavigationPage;
            if (navigationPage == null || navigationPage.Navigation.NavigationStack.Count < 2)
                return false;
            var backParameters = new NavigationParameters(null, NavigationMode.Back);
            var leaving = navigationPage.Navigation.NavigationStack.Skip(1).SelectMany(Targets).ToList();
            Invoke<INavigatedAware>(navigationPage.CurrentPage, aware => aware.OnNavigatedFrom(backParameters));
            await Popping(() => navigationPage.PopToRootAsync(false));
            Invoke<INavigatedAware>(navigationPage.RootPage, aware => aware.OnNavigatedTo(backParameters));
            Destroy(leaving);
            return true;
        }

        /// <summary>Builds the page registered as <paramref name="name"/>, with its view model, and prepares it.</summary>
        private Page CreatePage(string name, NavigationParameters parameters)
        {
            var page = _container.Resolve(typeof(object), name) as Page
                ?? throw new InvalidOperationException($"No page is registered for navigation as '{name}'.");
            // A page that neither asks about autowiring nor sets its own binding context gets its view model too.
            if (!page.IsSet(ViewModelLocator.AutowireViewModelProperty) && page.BindingContext == null)
                ViewModelLocator.Autowire(page);
            if (page is NavigationPage navigationPage)
                navigationPage.Popped += (sender, e) => OnSystemGoBack(e.Page);
            Invoke<IInitialize>(page, aware => aware.Initialize(parameters));
            Invoke<INavigatingAware>(page, aware => aware.OnNavigatingTo(parameters));
            return page;
        }

        private static void AddQuery(NavigationParameters parameters, string query)
        {
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                parameters.Add(Uri.UnescapeDataString(parts[0]), parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty);
            }
        }

        private static bool IsModal(Page parent, Page page)
        {
            return parent != null && !(parent is FlyoutPage)
                && (page is NavigationPage || !(parent is NavigationPage || parent.Parent is NavigationPage));
        }

        /// <summary>Puts <paramref name="page"/> into <paramref name="parent"/>, collecting what it replaces into <paramref name="leaving"/>.</summary>
        private static async Task ShowAsync(Page parent, Page page, List<object> leaving)
        {
            var application = Application.Current;
            if (parent == null)
            {
                if (application.MainPage != null)
                {
                    var modals = application.MainPage.Navigation.ModalStack.ToList();
                    leaving.AddRange(modals.Prepend(application.MainPage).SelectMany(PagesIn).SelectMany(Targets));
                    foreach (var modal in modals)
                        await Popping(() => application.MainPage.Navigation.PopModalAsync(false));
                }
                application.MainPage = page;
            }
            else if (parent is FlyoutPage flyoutPage)
            {
                if (flyoutPage.Detail != null)
                    leaving.AddRange(PagesIn(flyoutPage.Detail).SelectMany(Targets));
                flyoutPage.Detail = page;
                flyoutPage.IsPresented = false;
            }
            else if (IsModal(parent, page))
            {
                await application.MainPage.Navigation.PushModalAsync(page, false);
            }
            else
            {
                await (parent as NavigationPage ?? (NavigationPage)parent.Parent).PushAsync(page, false);
            }
        }

        /// <summary>
        /// A page the device's back key popped (from a navigation page or the modal stack), not
        /// this service: as Prism's system go-back, the page left hears OnNavigatedFrom and the page
        /// now shown OnNavigatedTo, both in Back mode, and the pages left are destroyed.
        /// </summary>
        internal static void OnSystemGoBack(Page popped)
        {
            if (_popping)
                return;
            var backParameters = new NavigationParameters(null, NavigationMode.Back);
            Invoke<INavigatedAware>(TopPage(popped), aware => aware.OnNavigatedFrom(backParameters));
            Invoke<INavigatedAware>(TopPage(), aware => aware.OnNavigatedTo(backParameters));
            Destroy(PagesIn(popped).SelectMany(Targets).ToList());
        }

        private static async Task Popping(Func<Task> pop)
        {
            _popping = true;
            try
            {
                await pop();
            }
            finally
            {
                _popping = false;
            }
        }

        /// <summary>The page the user sees in <paramref name="root"/> (by default the top modal page or the main page), followed down into Detail and NavigationPage.</summary>
        private static Page TopPage(Page root = null)
        {
            var main = Application.Current?.MainPage;
            var page = root ?? main?.Navigation.ModalStack.LastOrDefault() ?? main;
            while (true)
            {
                if (page is FlyoutPage flyoutPage && flyoutPage.Detail != null)
                    page = flyoutPage.Detail;
                else if (page is NavigationPage navigationPage && navigationPage.CurrentPage != null)
                    page = navigationPage.CurrentPage;
                else
                    return page;
            }
        }

        /// <summary>The modal page that holds <paramref name="page"/>, or null.</summary>
        private static Page ModalRoot(Page page)
        {
            while (page.Parent is Page parent)
                page = parent;
            return Application.Current.MainPage.Navigation.ModalStack.Contains(page) ? page : null;
        }

        /// <summary><paramref name="page"/> and every page it holds.</summary>
        private static IEnumerable<Page> PagesIn(Page page)
        {
            if (page is FlyoutPage flyoutPage && flyoutPage.Detail != null)
            {
                foreach (var detail in PagesIn(flyoutPage.Detail))
                    yield return detail;
            }
            if (page is NavigationPage navigationPage)
            {
                foreach (var stacked in navigationPage.Navigation.NavigationStack.Reverse())
                    yield return stacked;
            }
            yield return page;
        }

        /// <summary>
        /// The page and its own view model. A binding context the page only inherits from its
        /// parent belongs to the parent and is left out.
        /// </summary>
        private static IEnumerable<object> Targets(Page page)
        {
            yield return page;
            var viewModel = page.BindingContext;
            if (viewModel != null && viewModel != page && viewModel != page.Parent?.BindingContext)
                yield return viewModel;
        }

        private static void Invoke<T>(Page page, Action<T> callback) where T : class
        {
            if (page == null)
                return;
            foreach (var target in Targets(page).OfType<T>().ToList())
                callback(target);
        }

        private static void Destroy(IEnumerable<object> leaving)
        {
            foreach (var destructible in leaving.OfType<IDestructible>())
                destructible.Destroy();
        }
    }
}
