using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Overview of the crew member with counters (Items), kept locally by crew id.
    /// </summary>
    [Table("crewmemberoverview")]
    public class CrewMemberOverview
    {
        [PrimaryKey]
        public string PCN { get; set; }

        public string CrewId { get; set; }

        public string FriendlyStatus { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Item> Items { get; set; }
    }
}
