/*
 * An issue classification for a report, read from JSON, stored as a row of the SQLite table
 * ReportClassification and bound to views. Every property writes through Prism's SetProperty, so
 * bound views hear of each change. Two properties are handled apart: TypeDescription is stored but
 * kept out of JSON, and IsSelected is kept out of the table.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using SQLite;
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("ReportClassification")]
    public class ReportClassification : BindableBase
    {
        /// <summary>
        /// Backing fields for the properties below. Only the property setters raise
        /// PropertyChanged, so a write straight to a field updates no bound view.
        /// </summary>
        public string _id;
        public string _reportTypeId;
        public string _name;
        public string _shortCode;
        public string _severity;
        public string _description;
        public string _descriptionPAX;
        public string _type;
        public string _typeDescription;
        public bool _isSelected;

        /// <summary>
        /// Issue identifier.
        /// </summary>
        [JsonProperty("Id")]
        [PrimaryKey]
        [Column("Id")]
        public string Id
        {
            get { return _id; }
            // SetProperty stores the value and raises PropertyChanged only when it differs from
            // the current one. Id is also the SQLite primary key, so each stored row needs its own
            // Id.
            set { SetProperty(ref _id, value); }
        }

        /// <summary>
        /// Type of occurence identifier
        /// </summary>
        [JsonProperty("ReportTypeId")]
        [Column("ReportTypeId")]
        public string ReportTypeId
        {
            get { return _reportTypeId; }
            set { SetProperty(ref _reportTypeId, value); }
        }

        /// <summary>
        /// Title of the issue.
        /// </summary>
        [JsonProperty("Name")]
        [Column("Name")]
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        /// <summary>
        /// Short code of the issue.
        /// </summary>
        [JsonProperty("ShortCode")]
        [Column("ShortCode")]
        public string ShortCode
        {
            get { return _shortCode; }
            set { SetProperty(ref _shortCode, value); }
        }

        /// <summary>
        /// Severify(low, medium, high).
        /// </summary>
        [JsonProperty("Severity")]
        [Column("Severity")]
        public string Severity
        {
            get { return _severity; }
            set { SetProperty(ref _severity, value); }
        }

        /// <summary>
        /// Description of the issue.
        /// </summary>
        [JsonProperty("Description")]
        [Column("Description")]
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        /// <summary>
        /// Same pattern as Description, under the JSON and column name DescriptionPAX.
        /// </summary>
        [JsonProperty("DescriptionPAX")]
        [Column("DescriptionPAX")]
        public string DescriptionPAX
        {
            get { return _descriptionPAX; }
            set { SetProperty(ref _descriptionPAX, value); }
        }

        /// <summary>
        /// Defines what this repotr is.
        /// </summary>
        [JsonProperty("Type")]
        [Column("Type")]
        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        /// <summary>
        /// Description of the type
        /// </summary>
        [Column("TypeDescription")]
        [JsonIgnore]
        public string TypeDescription
        {
            get { return _typeDescription; }
            set { SetProperty(ref _typeDescription, value); }
        }


        /// <summary>
        /// Ignore keeps this out of the SQLite table, so a reloaded row comes back unselected. It
        /// has no JsonIgnore, so Json.NET still serializes it.
        /// </summary>
        [Ignore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }
}
