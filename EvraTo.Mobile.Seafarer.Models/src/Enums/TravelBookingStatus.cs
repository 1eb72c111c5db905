/*
 * Travel booking states, each tagged with EnumValueData giving a display name and its number as a
 * string key, so both can be read from the attribute.
 */
namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum TravelBookingStatus
    {
        /// <summary>
        /// Values run from 10 to 70 in steps of 10, and no member is 0.
        /// </summary>
        [EnumValueData(Name = "Booking Inprogress", KeyValue = "10")]
        BookingInprogress = 10,

        [EnumValueData(Name = "Confirmed", KeyValue = "20")]
        Confirmed = 20,

        [EnumValueData(Name = "Issued", KeyValue = "30")]
        Issued = 30,

        [EnumValueData(Name = "Refund Pending", KeyValue = "40")]
        RefundPending = 40,

        [EnumValueData(Name = "Cancelled ", KeyValue = "50")]
        Cancelled = 50,

        [EnumValueData(Name = "Approval Required", KeyValue = "60")]
        ApprovalRequired = 60,

        [EnumValueData(Name = "Change Pending", KeyValue = "70")]
        ChangePending = 70
    }
}
