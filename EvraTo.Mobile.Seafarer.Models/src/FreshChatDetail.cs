/*
 * Maps the freshchatdetail SQLite table, storing one RestoreId for each ExternalId primary key.
 */
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("freshchatdetail")]
    public class FreshChatDetail
    {
        [PrimaryKey]
        [Column("externalid")]
        public string ExternalId { get; set; }

        [Column("restoreid")]
        public string RestoreId { get; set; }
    }
}
