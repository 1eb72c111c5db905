// Stand-in for AndroidX.Browser.CustomTabs.CustomTabsIntent of Xamarin.AndroidX.Browser: opens a web address in the
// device's browser as a Custom Tab, a browser view over the app, through a VIEW intent that says how to show it.
using Android.Content;

namespace AndroidX.Browser.CustomTabs
{
    public sealed class CustomTabsIntent : Java.Lang.Object
    {
        private const string ExtraTitleVisibility = "android.support.customtabs.extra.TITLE_VISIBILITY";
        private const string ExtraToolbarColor = "android.support.customtabs.extra.TOOLBAR_COLOR";

        private CustomTabsIntent(Intent intent)
        {
            Intent = intent;
        }

        /// <summary>
        /// The VIEW intent that opens the Custom Tab.
        /// </summary>
        public Intent Intent { get; }

        public void LaunchUrl(Context context, Android.Net.Uri url)
        {
            Intent.SetData(url);
            context.StartActivity(Intent);
        }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly Intent _intent = new Intent(Intent.ActionView);

            public Builder SetShowTitle(bool showTitle)
            {
                _intent.PutExtra(ExtraTitleVisibility, showTitle ? 1 : 0);
                return this;
            }

            public Builder SetToolbarColor(int color)
            {
                _intent.PutExtra(ExtraToolbarColor, color);
                return this;
            }

            public CustomTabsIntent Build() => new CustomTabsIntent(_intent);
        }
    }
}
