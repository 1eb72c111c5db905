namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum CrewDocCloudUploadStatus
    {
        /// <summary>
        /// Zero is Failed, so an unset field of this type reads as Failed.
        /// </summary>
        ReadyForProcessing = -1,
        Processing = -2,
        Failed = 0,
        InCloud = 1,
        InFileSystem = 3,
        Deleted = 4,
        LocalFileNotFound = 5,

        /// <summary>
        /// The names the document upload reads: requested before the file is sent, uploaded once
        /// it is stored in the cloud and error when that failed.
        /// </summary>
        requested = ReadyForProcessing,
        uploaded = InCloud,
        error = Failed
    }
}
