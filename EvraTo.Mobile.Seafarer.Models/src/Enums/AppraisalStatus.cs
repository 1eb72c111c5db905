namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    /// <summary>
    /// Represents status of crew appraisal.
    /// </summary>
    public enum AppraisalStatus
    {
        /// <summary>
        /// Represents completed status.
        /// </summary>
        [EnumValueData(Name = "Completed", KeyValue = "2")]
        Completed = 2,

        /// <summary>
        /// Represents awaiting seafarer confirmation status.
        /// </summary>
        [EnumValueData(Name = "Awaiting Seafarer Confirmation", KeyValue = "4")]
        AwaitingSeafarerConfirmation = 4,

        /// <summary>
        /// Represents awaiting office review status.
        /// </summary>
        [EnumValueData(Name = "Awaiting Office Review", KeyValue = "5")]
        AwaitingOfficeReview = 5,

        /// <summary>
        /// Represents rejected status.
        /// </summary>
        [EnumValueData(Name = "Rejected", KeyValue = "6")]
        Rejected = 6,

        /// <summary>
        /// Represents the appraisal still with the master.
        /// </summary>
        [EnumValueData(Name = "With Master", KeyValue = "1")]
        WithMaster = 1,

        /// <summary>
        /// Represents the appraisal in status check.
        /// </summary>
        [EnumValueData(Name = "Status Check", KeyValue = "3")]
        StatusCheck = 3,
    }
}
