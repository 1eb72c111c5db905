/*
 * Upload outcomes; PoorInternet is 0 and so the default, and Success is 2.
 */
namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public enum DocUploadStatus
    {
        PoorInternet,
        FileTooBig,
        Success
    }
}
