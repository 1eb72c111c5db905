namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    /// <summary>
    /// Represents StatusTask ID.
    /// </summary>
    public enum TaskGroupType
    {
        /// <summary>
        /// Represents Existing Group.
        /// </summary>
        [EnumValueData(Name = "0", KeyValue = "ExistingGroup")]
        ExistingGroup = 0,

        /// <summary>
        /// Represents Miscellaneous Group.
        /// </summary>
        [EnumValueData(Name = "999", KeyValue = "Other")]
        Other = 999,

        /// <summary>
        /// Represents Completed group.
        /// </summary>
        [EnumValueData(Name = "1000", KeyValue = "Completed")]
        Completed = 1000,
    }
}
