/*
 * Maps the isnotificationreadtable SQLite table, holding an IsRead flag under an auto-increment
 * NotificationId key.
 */
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("isnotificationreadtable")]
    public class IsNotificationReadTable
    {
        [PrimaryKey, AutoIncrement]
        public int NotificationId { get; set; }

        [Column("isread")]
        public bool IsRead { get; set; }
    }
}
