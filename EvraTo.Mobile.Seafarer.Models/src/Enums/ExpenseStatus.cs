namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum ExpenseStatus
    {
        /// <summary>
        /// The numbers are not contiguous and zero is not a member, so an unset field holds an
        /// undefined value.
        /// </summary>
        Draft = 3,
        Submitted = 5,
        CorrectionRequired = 7,
        Approved = 8,
        Processed = 9,
        Rejected = 10,
        Validate = 11,
        InProcess = 12,
        SentForPayment = 14,

        /// <summary>
        /// The statuses the expense screens read besides the ones above. Submited and Processing
        /// are the screens' names for Submitted and InProcess.
        /// </summary>
        Submited = Submitted,
        Processing = InProcess,
        Archived = 15,
        BOReimbursement = 16,
        Cancelled = 17,
        Closed = 18,
        Forwarded = 19,
        InReview = 20,
        InitialApproved = 21,
        Paid = 22,
        Return = 23,
        UserActionRequired = 24,
        Verified = 25
    }
}
