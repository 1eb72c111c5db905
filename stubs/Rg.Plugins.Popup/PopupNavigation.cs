// Stand-in for Rg.Plugins.Popup's popup navigation: a stack of popup pages shown over the app.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        /// <summary>Raised after a popup has been pushed and has appeared.</summary>
        event EventHandler<PopupNavigationEventArgs> Pushed;

        /// <summary>Raised after a popup has been popped and has disappeared.</summary>
        event EventHandler<PopupNavigationEventArgs> Popped;

        /// <summary>The shown popups, bottom first; the last one is on top.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    internal class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Pushed;

        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack => _popupStack.AsReadOnly();

        /// <summary>
        /// Shows the page on top of the app and of the popups already shown. The application becomes
        /// its parent, so application resources reach it.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            _popupStack.Add(page);
            page.Parent = Application.Current;
            page.SendAppearing();
            Pushed?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            return Task.CompletedTask;
        }

        /// <summary>Closes the top popup; an empty stack is an error, as in the real library.</summary>
        public Task PopAsync(bool animate = true)
        {
            if (_popupStack.Count == 0)
            {
                throw new InvalidOperationException("No page in the popup stack.");
            }
            Remove(_popupStack[_popupStack.Count - 1], animate);
            return Task.CompletedTask;
        }

        /// <summary>Closes every popup, top first.</summary>
        public Task PopAllAsync(bool animate = true)
        {
            while (_popupStack.Count > 0)
            {
                Remove(_popupStack[_popupStack.Count - 1], animate);
            }
            return Task.CompletedTask;
        }

        private void Remove(PopupPage page, bool animate)
        {
            _popupStack.Remove(page);
            page.SendDisappearing();
            page.Parent = null;
            Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
        }
    }
}
