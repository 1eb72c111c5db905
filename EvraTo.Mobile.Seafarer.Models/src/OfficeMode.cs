using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Office mode choice of the device: when on, the session ends after a minute idle and the
    /// login e-mail is not prefilled.
    /// </summary>
    [Table("officemode")]
    public class OfficeMode
    {
        [PrimaryKey, AutoIncrement]
        public int SettingId { get; set; }

        [Column("officemodevalue")]
        public bool OfficeModeValue { get; set; }
    }
}
