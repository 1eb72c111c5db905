using Prism.Navigation;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Views
{
    /// <summary>
    /// Base of the app's pages: hands Prism's navigation callbacks on to overridable members, so a
    /// page can read the parameters it is opened with.
    /// </summary>
    public class BaseView : ContentPage, IInitialize, INavigatingAware
    {
        public virtual void Initialize(INavigationParameters parameters)
        {
        }

        void INavigatingAware.OnNavigatingTo(NavigationParameters parameters)
        {
            OnNavigatingTo(parameters);
        }

        protected virtual void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
