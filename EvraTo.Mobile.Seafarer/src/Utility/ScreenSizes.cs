/*
 * Sizes run from 1 to 5; NotSet is 6, so the default 0 names no member.
 */
namespace EvraTo.Mobile.Seafarer.Utility
{
    public enum ScreenSizes
    {
        ExtraSmall = 1,
        Small = 2,
        Medium = 3,
        Large = 4,
        ExtraLarge = 5,
        NotSet = 6,
    }
}
