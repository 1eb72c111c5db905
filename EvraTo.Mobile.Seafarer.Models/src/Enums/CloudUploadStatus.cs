/*
 * Cloud upload states of a file: Processing 0, InCloud 1, Failed 2, Deleted 4.
 */
namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum CloudUploadStatus
    {
        Processing,
        InCloud,
        Failed,
        Deleted = 4
    }
}
