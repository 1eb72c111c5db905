using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A document attached to an assignment (certificate, letter...), with the dates it was read
    /// and downloaded. FilePath is where the app saved it.
    /// </summary>
    public class AttachmentDetail
    {
        public string ATD_ID { get; set; }

        public string ATS_DESC { get; set; }

        public string ATD_Notes { get; set; }

        public DateTime? ATD_CreatedOn { get; set; }

        public DateTime? ATD_ReadBySF { get; set; }

        public DateTime? ATD_DownloadBySF { get; set; }

        public DateTime? ATD_LastDownloadBySF { get; set; }

        public string ETT_ID { get; set; }

        public string ETT_Desc { get; set; }

        public string ETT_FileName { get; set; }

        public string FilePath { get; set; }
    }
}
