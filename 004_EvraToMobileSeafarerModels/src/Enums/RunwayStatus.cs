namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum RunwayStatus
    {
        /// <summary>
        /// Starts at 1, so the following members are 2 and 3, and 0 is undefined.
        /// </summary>
        DoesNotExist = 1,
        Incomplete,
        Complete
    }
}
