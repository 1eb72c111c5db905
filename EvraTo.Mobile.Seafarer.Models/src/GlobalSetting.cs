/*
 * Holds app-wide settings in one class that is both the JSON shape and the globalsetting SQLite
 * row: help and VMS links, a VMS display flag, an access code expiry and store links. Each
 * property's Column and JsonProperty names are identical, so a deserialized object maps straight
 * onto the table's columns.
 */
using Newtonsoft.Json;
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("globalsetting")]
  public  class GlobalSetting
    {
        [PrimaryKey]
        [Column("Id")]
        [JsonProperty("Id")]
        public string Id { get; set; }

        [Column("SeafarerMobile_DocUploadHelpUrl")]
        [JsonProperty("SeafarerMobile_DocUploadHelpUrl")]
        public string SeafarerMobile_DocUploadHelpUrl { get; set; }

        [Column("SeafarerMobile_VmsUrl")]
        [JsonProperty("SeafarerMobile_VmsUrl")]
        public string SeafarerMobile_VmsUrl { get; set; }
        
        /// <summary>
        /// ShowVmsContent is kept as a string, not a bool.
        /// </summary>
        [Column("SeafarerMobile_ShowVmsContent")]
        [JsonProperty("SeafarerMobile_ShowVmsContent")]
        public string SeafarerMobile_ShowVmsContent { get; set; }

        /// <summary>
        /// AccessCodeExpiry is nullable, so a missing value stays null rather than zero.
        /// </summary>
        [Column("AccessCodeExpiry")]
        [JsonProperty("AccessCodeExpiry")]
        public int? AccessCodeExpiry { get; set; }
        
        
        [Column("SeafarerMobileShipmoneyPlayStore")]
        [JsonProperty("SeafarerMobileShipmoneyPlayStore")]
        public string SeafarerMobileShipmoneyPlayStore { get; set; }

        [Column("SeafarerMobileShipmoneyAppStore")]
        [JsonProperty("SeafarerMobileShipmoneyAppStore")]
        public string SeafarerMobileShipmoneyAppStore { get; set; }
    }
}
