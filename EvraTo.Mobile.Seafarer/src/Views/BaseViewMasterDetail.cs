namespace EvraTo.Mobile.Seafarer.Views
{
    /// <summary>
    /// Base of the pages shown as the detail of the master (drawer) page.
    /// </summary>
    public class BaseViewMasterDetail : BaseView
    {
    }
}
