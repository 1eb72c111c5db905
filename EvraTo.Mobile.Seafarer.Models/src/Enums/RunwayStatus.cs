namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum RunwayStatus
    {
        /// <summary>
        /// Starts at 1, so the following members are 2 and 3, and 0 is undefined.
        /// </summary>
        DoesNotExist = 1,
        Incomplete,
        Complete,

        /// <summary>
        /// The names the gangway screen reads for the same three answers: NoAccess hides the
        /// gangway, Edit asks the crew member to complete it and View opens the completed one.
        /// </summary>
        NoAccess = DoesNotExist,
        Edit = Incomplete,
        View = Complete
    }
}
