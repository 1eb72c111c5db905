/*
 * Edit permission for a view model; AllowChanges is 0 and therefore the default.
 */
namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public enum ViewModelEditState
    {
        AllowChanges,
        ReadOnly
    }
}
