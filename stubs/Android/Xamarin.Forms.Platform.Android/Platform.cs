// Stand-in for the page platform of Xamarin.Forms.Platform.Android: it holds the main page and the modal
// pages, tells pages when they appear and disappear, gives elements their registered renderers, and takes
// the back key first.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class Platform : INavigation
    {
        private static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> Renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        private readonly Activity _activity;
        private readonly List<Page> _modals = new List<Page>();
        private List<Page> _visible = new List<Page>();
        private Page _root;
        private bool _shown;
        private bool _syncing;
        private bool _syncAgain;

        internal Platform(Activity activity, Application application)
        {
            _activity = activity;
            application.NavigationProxy.Inner = this;
        }

        IReadOnlyList<Page> INavigation.ModalStack => _modals.ToList();

        IReadOnlyList<Page> INavigation.NavigationStack => _root == null ? new List<Page>() : new List<Page> { _root };

        /// <summary>
        /// The renderer an element was given, or null.
        /// </summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element) => element != null && Renderers.TryGetValue(element, out var renderer) ? renderer : null;

        internal void SetPage(Page page)
        {
            _root = page;
            _modals.Clear();
            Sync();
        }

        /// <summary>
        /// The activity's window is on the screen: its pages appear.
        /// </summary>
        internal void Show()
        {
            _shown = true;
            Sync();
        }

        internal bool SendBackButtonPressed()
        {
            if (_modals.Count > 0)
            {
                var top = _modals[_modals.Count - 1];
                if (top.SendBackButtonPressed())
                    return true;
                Application.Current.NavigationProxy.PopModalAsync();
                return true;
            }
            return _root?.SendBackButtonPressed() ?? false;
        }

        Task INavigation.PushModalAsync(Page modal) => ((INavigation)this).PushModalAsync(modal, true);

        /// <summary>
        /// The animated flag is ignored and the returned task is already complete, whereas
        /// Xamarin.Forms animates the modal in when the flag is true and completes the task once
        /// the page is shown.
        /// </summary>
        Task INavigation.PushModalAsync(Page modal, bool animated)
        {
            _modals.Add(modal);
            Sync();
            return Task.CompletedTask;
        }

        Task<Page> INavigation.PopModalAsync() => ((INavigation)this).PopModalAsync(true);

        /// <summary>
        /// This also returns at once without animating, whatever the flag says.
        /// </summary>
        Task<Page> INavigation.PopModalAsync(bool animated)
        {
            if (_modals.Count == 0)
                throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var modal = _modals[_modals.Count - 1];
            _modals.RemoveAt(_modals.Count - 1);
            Sync();
            return Task.FromResult(modal);
        }

        Task INavigation.PushAsync(Page page) => throw NotGlobal("PushAsync");

        Task INavigation.PushAsync(Page page, bool animated) => throw NotGlobal("PushAsync");

        Task<Page> INavigation.PopAsync() => throw NotGlobal("PopAsync");

        Task<Page> INavigation.PopAsync(bool animated) => throw NotGlobal("PopAsync");

        Task INavigation.PopToRootAsync() => throw NotGlobal("PopToRootAsync");

        Task INavigation.PopToRootAsync(bool animated) => throw NotGlobal("PopToRootAsync");

        void INavigation.InsertPageBefore(Page page, Page before) => throw NotGlobal("InsertPageBefore");

        void INavigation.RemovePage(Page page) => throw NotGlobal("RemovePage");

        private static Exception NotGlobal(string method) => new InvalidOperationException(method + " is not supported globally on Android, please use a NavigationPage.");

        /// <summary>
        /// Pages that left the screen disappear and pages now on it appear, with their renderers made.
        /// </summary>
        private void Sync()
        {
            if (_syncing)
            {
                _syncAgain = true;
                return;
            }
            _syncing = true;
            try
            {
                do
                {
                    _syncAgain = false;
                    SyncOnce();
                }
                while (_syncAgain);
            }
            finally
            {
                _syncing = false;
            }
        }

        private void SyncOnce()
        {
            var now = _shown ? VisiblePages().ToList() : new List<Page>();
            foreach (var page in _visible)
                page.PropertyChanged -= ContainerPropertyChanged;
            foreach (var page in Enumerable.Reverse(_visible).Where(p => !now.Contains(p)))
            {
                page.DescendantAdded -= PageDescendantAdded;
                page.SendDisappearing();
            }
            foreach (var page in now.Where(p => !_visible.Contains(p)))
            {
                page.IsPlatformEnabled = true;
                AttachRenderers(page);
                page.DescendantAdded += PageDescendantAdded;
                page.SendAppearing();
            }
            foreach (var page in now)
                page.PropertyChanged += ContainerPropertyChanged;
            _visible = now;
        }

        private IEnumerable<Page> VisiblePages()
        {
            var page = _modals.Count > 0 ? _modals[_modals.Count - 1] : _root;
            while (page != null)
            {
                yield return page;
                switch (page)
                {
                    case NavigationPage navigation:
                        page = navigation.CurrentPage;
                        break;
                    case FlyoutPage flyout:
                        if (flyout.IsPresented && flyout.Flyout != null)
                            yield return flyout.Flyout;
                        page = flyout.Detail;
                        break;
                    case IPageContainer<Page> container:
                        page = container.CurrentPage;
                        break;
                    default:
                        page = null;
                        break;
                }
            }
        }

        private void ContainerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == NavigationPage.CurrentPageProperty.PropertyName || e.PropertyName == "CurrentPage"
                || e.PropertyName == nameof(FlyoutPage.Detail) || e.PropertyName == nameof(FlyoutPage.Flyout) || e.PropertyName == "Master" || e.PropertyName == nameof(FlyoutPage.IsPresented))
                Sync();
        }

        private void PageDescendantAdded(object sender, ElementEventArgs e) => AttachRenderers(e.Element);

        /// <summary>
        /// The element and those under it are now on the platform (which lets a page show its dialogs) and
        /// get their renderers.
        /// </summary>
        private void AttachRenderers(Element element)
        {
            if (element is VisualElement visual && !(element is Page))
            {
                visual.IsPlatformEnabled = true;
                AttachRenderer(visual);
            }
            foreach (var child in element.LogicalChildren.ToList())
            {
                if (!(child is Page))
                    AttachRenderers(child);
            }
        }

        /// <summary>
        /// Renderers get the activity only as their context: their views are never added to it, and
        /// pages get no renderer, so nothing reaches the screen. Xamarin.Forms, by contrast, sets
        /// the page's renderer view as the activity's content.
        /// </summary>
        private void AttachRenderer(VisualElement element)
        {
            if (Renderers.TryGetValue(element, out _))
                return;
            var handlerType = Registrar.Registered.GetHandlerTypeForObject(element);
            if (handlerType == null || !typeof(IVisualElementRenderer).IsAssignableFrom(handlerType))
                return;
            var withContext = handlerType.GetConstructor(new[] { typeof(global::Android.Content.Context) });
            var renderer = (IVisualElementRenderer)(withContext != null ? withContext.Invoke(new object[] { _activity }) : Activator.CreateInstance(handlerType, true));
            Renderers.Add(element, renderer);
            renderer.SetElement(element);
        }
    }
}
