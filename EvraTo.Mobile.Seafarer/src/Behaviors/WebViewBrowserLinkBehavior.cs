/*
 * Intercepts navigation in a WebView so that special links in its page trigger app actions instead
 * of loading. While attached, the behavior checks each navigating URL, runs a bound command for
 * one kind of link, hands another kind to the system browser, and lets every other URL load
 * normally.
 */
using Prism.Behaviors;
using Prism.Commands;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Behaviors
{
    public class WebViewBrowserLinkBehavior : BehaviorBase<WebView>
    {
        /// <summary>
        /// Bindable, so a view model command can be supplied through a binding.
        /// </summary>
        public static readonly BindableProperty OnLinkExecuteCommandProperty =
            BindableProperty.Create(nameof(OnLinkExecuteCommand), typeof(DelegateCommand), typeof(WebViewBrowserLinkBehavior));

        public DelegateCommand OnLinkExecuteCommand
        {
            get => (DelegateCommand)GetValue(OnLinkExecuteCommandProperty);
            set => SetValue(OnLinkExecuteCommandProperty, value);
        }

        protected override void OnAttachedTo(WebView webView)
        {
            base.OnAttachedTo(webView);
            webView.Navigating += WebViewOnNavigating;
        }

        protected override void OnDetachingFrom(WebView webView)
        {
            base.OnDetachingFrom(webView);
            webView.Navigating -= WebViewOnNavigating;
        }

        private void WebViewOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // A match anywhere in the URL counts. Cancelling stops the page load, and the command
            // call does nothing when no command is bound.
            if (e.Url.Contains("ExecuteCommand"))
            {                
                e.Cancel = true;
                OnLinkExecuteCommand?.Execute();
            }
            else if (e.Url.StartsWith("openlink:http", StringComparison.InvariantCultureIgnoreCase))
            {
                e.Cancel = true;
                Browser.OpenAsync(e.Url.Replace("openlink:", string.Empty));
            }
        }
    }
}
