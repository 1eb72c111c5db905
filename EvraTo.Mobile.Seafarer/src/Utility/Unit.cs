/*
 * Time units, numbered implicitly from 0 for Year through 2 for Day.
 */
namespace EvraTo.Mobile.Seafarer.Utility
{
    public enum Unit
    {
        Year,
        Month,
        Day
    }
}
