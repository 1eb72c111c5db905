/*
 * Kinds of additional data on a task. SystemUrlLink is 0 and the others run from 10 to 60.
 */
namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum AdditionalDataType
    {
        SystemUrlLink,
        Information = 10,
        ContactDetails = 20,
        Appointment = 30,
        Document = 40,
        HelloSignContract = 50,
        AcceptReject = 60
    }
}
