/*
 * Lower-case switch options, numbered from 0 for availability to 4 for others.
 */
namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public enum SelectedSwitchEnum
    {
        availability,
        contractDuration,
        vessel,
        rank,
        others
    }
}
