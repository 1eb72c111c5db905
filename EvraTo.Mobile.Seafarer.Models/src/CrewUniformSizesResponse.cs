/*
 * Defines a crew member's uniform sizes in two shapes: CrewUniformSizes, which is stored in a
 * local SQLite table and filled from JSON, and CrewUniformSizesResponse, which carries the same
 * fields for JSON alone. Both hold a BoilerSuitSizes record with one string for each size from
 * small to XXXL. In the stored shape, SQLiteNetExtensions links the two tables through
 * BoilerSuitSizesId. Only its WithChildren calls load or save the nested record, while plain
 * SQLite-net calls touch just the foreign key column. Every size is kept as a string, so any
 * numeric check or conversion has to happen where the values are used.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("crewuniformsizes")]
    public class CrewUniformSizes
    {
        /// <summary>
        /// Row key that SQLite assigns on insert and writes back to this property.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int CrewUniformSizesId { get; set; }

        /// <summary>
        /// Ties the stored row to a crew member so that sizes for more than one crew member can
        /// share the table. It has no JsonProperty, so JSON binds it by its own name.
        /// </summary>
        [Column("crewid")]
        public string CrewId { get; set; }

        [JsonProperty("ChestSizeCm")]
        [Column("chestsizecm")]
        public string ChestSizeCm { get; set; }

        [JsonProperty("WaistSizeCm")]
        [Column("waistsizecm")]
        public string WaistSizeCm { get; set; }

        [JsonProperty("CapSizeCm")]
        [Column("capsizecm")]
        public string CapSizeCm { get; set; }

        [JsonProperty("SweaterSizeCm")]
        [Column("sweatersizecm")]
        public string SweaterSizeCm { get; set; }

        [JsonProperty("InsideLegSizeCm")]
        [Column("insidelegsizecm")]
        public string InsideLegSizeCm { get; set; }

        [JsonProperty("ShoeSizeCm")]
        [Column("shoesizecm")]
        public string ShoeSizeCm { get; set; }

        [JsonProperty("ShoeWidth")]
        [Column("shoewidth")]
        public string ShoeWidth { get; set; }

        [JsonProperty("BoilerSuitSize")]
        [Column("boilersuitsize")]
        public string BoilerSuitSize { get; set; }

        [JsonProperty("BoilerSuitSizeDescription")]
        [Column("boilersuitsizedescription")]
        public string BoilerSuitSizeDescription { get; set; }

        /// <summary>
        /// Foreign key to the boilersuitsizes row. SQLiteNetExtensions sets it from
        /// AvailableBoilerSuitSizes when saving with children and uses it to load that record back.
        /// </summary>
        [ForeignKey(typeof(BoilerSuitSizes))]
        public int BoilerSuitSizesId { get; set; }
        /// <summary>
        /// Filled from the response's AvailableBoilerSuitSizes object. In SQLite it is not a column
        /// of this table and is reached only through BoilerSuitSizesId.
        /// </summary>
        [JsonProperty("AvailableBoilerSuitSizes")]
        [OneToOne]
        public BoilerSuitSizes AvailableBoilerSuitSizes { get; set; }

        [JsonProperty("CollarSizeCm")]
        [Column("collarsizecm")]
        public string CollarSizeCm { get; set; }
    }

    /// <summary>
    /// Keeps one string per size label in its own row, so each uniform record can point to one set
    /// of sizes.
    /// </summary>
    [Table("boilersuitsizes")]
    public class BoilerSuitSizes
    {
        [PrimaryKey, AutoIncrement]
        public int BoilerSuitSizesId { get; set; }

        [Column("small")]
        public string Small { get; set; }

        [Column("medium")]
        public string Medium { get; set; }

        [Column("large")]
        public string Large { get; set; }

        [Column("xl")]
        public string XL { get; set; }

        [Column("xxl")]
        public string XXL { get; set; }

        [Column("xxxl")]
        public string XXXL { get; set; }
    }

    /// <summary>
    /// Has the same fields as CrewUniformSizes but no SQLite attributes, row key or crew id, so it
    /// serves only for JSON exchange.
    /// </summary>
    public class CrewUniformSizesResponse
    {
        [JsonProperty("ChestSizeCm")]
        public string ChestSizeCm { get; set; }

        [JsonProperty("WaistSizeCm")]
        public string WaistSizeCm { get; set; }

        [JsonProperty("CapSizeCm")]
        public string CapSizeCm { get; set; }

        [JsonProperty("SweaterSizeCm")]
        public string SweaterSizeCm { get; set; }

        [JsonProperty("InsideLegSizeCm")]
        public string InsideLegSizeCm { get; set; }

        [JsonProperty("ShoeSizeCm")]
        public string ShoeSizeCm { get; set; }

        [JsonProperty("ShoeWidth")]
        public string ShoeWidth { get; set; }

        [JsonProperty("BoilerSuitSize")]
        public string BoilerSuitSize { get; set; }

        [JsonProperty("BoilerSuitSizeDescription")]
        public string BoilerSuitSizeDescription { get; set; }
        [JsonProperty("AvailableBoilerSuitSizes")]
        public BoilerSuitSizes AvailableBoilerSuitSizes { get; set; }

        [JsonProperty("CollarSizeCm")]
        public string CollarSizeCm { get; set; }
    }
}
