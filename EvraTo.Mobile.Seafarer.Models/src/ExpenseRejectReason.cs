/*
 * Holds one expense rejection reason as settable properties with no behaviour, including whether
 * resubmission is allowed, plus creation and update times.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class ExpenseRejectReason
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public bool AllowResubmission { get; set; }
        public bool RejectionType { get; set; }
        public System.DateTime CreatedOn { get; set; }
        public System.DateTime UpdatedOn { get; set; }     
    }
}
