/*
 * Kinds of additional data on a message, numbered 0 to 2.
 */
namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum MessageAdditionalDataType
    {
        SystemUrlLink,
        Ids,
        Jobforms
    }
}
