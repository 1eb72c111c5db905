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
        SentForPayment = 14
    }
}
