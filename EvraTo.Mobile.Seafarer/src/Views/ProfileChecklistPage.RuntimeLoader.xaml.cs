using Telerik.XamarinForms.Common.Data;

using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Views
{
  /// <summary>
  /// Partial class for view <see cref="Views.ProfileChecklistPage"/>.
  /// </summary>
  public partial class ProfileChecklistPage
  {
    /// <summary>
    /// Loads the xaml for the view.
    /// </summary>
    #line 9 "Views/ProfileChecklistPage.xaml"
    private void __InitComponentRuntime()
    {
      // The type argument selects which markup resource is applied; its elements exist only after
      // this call.
      Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::EvraTo.Mobile.Seafarer.Views.ProfileChecklistPage));
    }
  }
}
