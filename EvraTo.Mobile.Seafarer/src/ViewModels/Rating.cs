/*
 * Ratings spaced ten apart, from Bad at 10 to Good at 30; 0 names none.
 */
namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public enum Rating
    {
        Bad = 10,
        Ok = 20,
        Good = 30,
    }
}
