/*
 * Lookup rows that are read from REST JSON and stored locally in SQLite. There are five classes,
 * each mapped to its own table. Each class pairs a local auto-increment key with string fields
 * whose column names and JSON names both match the property name. SafetyOperation, SafetyUnsafeAct
 * and SafetyUnsafeCondition share one shape ending in LookupCode. The two tooltip classes instead
 * carry ReportTypeId and Hint. Every setter goes through Prism's SetProperty, so bound views
 * refresh on change.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// REST BACKED : The below dtos are for Safety Observation lookups.
    /// It is all from one table in the backend and the queries to return each of the lookups
    /// are different but ultimately just return a list of the same object.
    /// These are used for lookups for when creating a safety observation.
    /// </summary>

    [Table("SafetyOperation")]
    public class SafetyOperation : BindableBase
    {
        /// <summary>
        /// Backing field for Id. It is nullable so a row built from JSON can carry no key until it
        /// is stored.
        /// </summary>
        public int? _id;

        private string _identifier;

        private string _description;

        private string _longDescription;

        private string _lookupCode;

        /// <summary>
        /// Id exists only locally. JsonIgnore keeps it out of the REST payload, and as an
        /// AutoIncrement primary key sqlite-net assigns it when the row is inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("Id"), JsonIgnore]
        public int? Id
        {
            get => this._id;
            set => SetProperty(ref _id, value);
        }

        /// <summary>
        /// The Column and JsonProperty strings repeat the property name. Renaming the C# property
        /// therefore leaves the stored column and the wire name unchanged. Editing the Column
        /// string breaks reads of tables that already exist, and editing the JsonProperty string
        /// breaks mapping from the REST payload.
        /// </summary>
        [Column("Identifier"), JsonProperty("Identifier")]
        public string Identifier
        {
            get { return _identifier; }
            set { SetProperty(ref _identifier, value); }
        }

        [Column("Description"), JsonProperty("Description")]
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        [Column("LongDescription"), JsonProperty("LongDescription")]
        public string LongDescription
        {
            get { return _longDescription; }
            set { SetProperty(ref _longDescription, value); }
        }


        /// <summary>
        /// LookupCode is stored as opaque text. Nothing in this class checks or interprets it.
        /// </summary>
        [Column("LookupCode"), JsonProperty("LookupCode")]
        public string LookupCode
        {
            get { return _lookupCode; }
            set { SetProperty(ref _lookupCode, value); }
        }
    }

    /// <summary>
    /// Same fields and mappings as SafetyOperation, but kept in its own SafetyUnsafeAct table.
    /// </summary>
    [Table("SafetyUnsafeAct")]
    public class SafetyUnsafeAct : BindableBase
    {

        public int? _id;

        private string _identifier;

        private string _description;

        private string _longDescription;

        private string _lookupCode;

        /// <summary>
        /// Local-only key, handled the same way as SafetyOperation.Id: ignored in JSON and assigned
        /// by SQLite on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("Id"), JsonIgnore]
        public int? Id
        {
            get => this._id;
            set => SetProperty(ref _id, value);
        }

        [Column("Identifier"), JsonProperty("Identifier")]
        public string Identifier
        {
            get { return _identifier; }
            set { SetProperty(ref _identifier, value); }
        }

        [Column("Description"), JsonProperty("Description")]
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        [Column("LongDescription"), JsonProperty("LongDescription")]
        public string LongDescription
        {
            get { return _longDescription; }
            set { SetProperty(ref _longDescription, value); }
        }


        [Column("LookupCode"), JsonProperty("LookupCode")]
        public string LookupCode
        {
            get { return _lookupCode; }
            set { SetProperty(ref _lookupCode, value); }
        }
    }

    /// <summary>
    /// The third class with the SafetyOperation shape, with its rows kept in the
    /// SafetyUnsafeCondition table.
    /// </summary>
    [Table("SafetyUnsafeCondition")]
    public class SafetyUnsafeCondition : BindableBase
    {

        public int? _id;

        private string _identifier;

        private string _description;

        private string _longDescription;

        private string _lookupCode;

        /// <summary>
        /// Local-only key, ignored in JSON and assigned by SQLite on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("Id"), JsonIgnore]
        public int? Id
        {
            get => this._id;
            set => SetProperty(ref _id, value);
        }

        [Column("Identifier"), JsonProperty("Identifier")]
        public string Identifier
        {
            get { return _identifier; }
            set { SetProperty(ref _identifier, value); }
        }

        [Column("Description"), JsonProperty("Description")]
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        [Column("LongDescription"), JsonProperty("LongDescription")]
        public string LongDescription
        {
            get { return _longDescription; }
            set { SetProperty(ref _longDescription, value); }
        }


        [Column("LookupCode"), JsonProperty("LookupCode")]
        public string LookupCode
        {
            get { return _lookupCode; }
            set { SetProperty(ref _lookupCode, value); }
        }
    }

    /// <summary>
    /// This tooltip row differs from the three classes above. It adds ReportTypeId and Hint and has
    /// no LookupCode.
    /// </summary>
    [Table("SafetyVesselTooltipLookUp")]
    public class SafetyVesselTooltipLookUp : BindableBase
    {

        public int? _id;

        private string _reportTypeId;

        private string _identifier;

        private string _description;

        private string _longDescription;

        private string _hint;

        [PrimaryKey, AutoIncrement, Column("Id"), JsonIgnore]
        public int? Id
        {
            get => this._id;
            set => SetProperty(ref _id, value);
        }

        /// <summary>
        /// ReportTypeId is held as a string, not a number, in both the column and the JSON.
        /// </summary>
        [Column("ReportTypeId"), JsonProperty("ReportTypeId")]
        public string ReportTypeId
        {
            get { return _reportTypeId; }
            set { SetProperty(ref _reportTypeId, value); }
        }

        [Column("Identifier"), JsonProperty("Identifier")]
        public string Identifier
        {
            get { return _identifier; }
            set { SetProperty(ref _identifier, value); }
        }

        [Column("Description"), JsonProperty("Description")]
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        [Column("LongDescription"), JsonProperty("LongDescription")]
        public string LongDescription
        {
            get { return _longDescription; }
            set { SetProperty(ref _longDescription, value); }
        }

        /// <summary>
        /// Hint is a plain text column. This class does not format or check it.
        /// </summary>
        [Column("Hint"), JsonProperty("Hint")]
        public string Hint
        {
            get { return _hint; }
            set { SetProperty(ref _hint, value); }
        }
    }

    /// <summary>
    /// Same fields and mappings as SafetyVesselTooltipLookUp, stored in a separate
    /// SafetyOfficeTooltipLookUp table. Only the order in which the members are declared differs.
    /// </summary>
    [Table("SafetyOfficeTooltipLookUp")]
    public class SafetyOfficeTooltipLookUp : BindableBase
    {
        private string _reportTypeId;

        public int? _id;

        private string _identifier;

        private string _description;

        private string _longDescription;

        private string _hint;

        [Column("ReportTypeId"), JsonProperty("ReportTypeId")]
        public string ReportTypeId
        {
            get { return _reportTypeId; }
            set { SetProperty(ref _reportTypeId, value); }
        }

        /// <summary>
        /// Local-only key, ignored in JSON and assigned by SQLite on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("Id"), JsonIgnore]
        public int? Id
        {
            get => this._id;
            set => SetProperty(ref _id, value);
        }

        [Column("Identifier"), JsonProperty("Identifier")]
        public string Identifier
        {
            get { return _identifier; }
            set { SetProperty(ref _identifier, value); }
        }

        [Column("Description"), JsonProperty("Description")]
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        [Column("LongDescription"), JsonProperty("LongDescription")]
        public string LongDescription
        {
            get { return _longDescription; }
            set { SetProperty(ref _longDescription, value); }
        }

        [Column("Hint"), JsonProperty("Hint")]
        public string Hint
        {
            get { return _hint; }
            set { SetProperty(ref _hint, value); }
        }

    }
}
