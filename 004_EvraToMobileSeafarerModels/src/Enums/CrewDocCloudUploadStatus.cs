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
        LocalFileNotFound = 5
    }
}
