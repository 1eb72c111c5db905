using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// One stored setting: a name and its text value. Rows share the "appsetting" table with
    /// AppFavourite, so a name may repeat (for example one "emailName" row per login) and the
    /// newest row is the current one.
    /// </summary>
    [Table("appsetting")]
    public class AppSetting
    {
        [PrimaryKey, AutoIncrement]
        public int SettingId { get; set; }

        [MaxLength(200), Column("settingname")]
        public string SettingName { get; set; }

        [Column("settingvalue")]
        public string SettingValue { get; set; }
    }
}
