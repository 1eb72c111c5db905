/*
 * Maps one row of the SQLite table PotentialConsequence and one JSON object with the same field
 * names, so a record read with Newtonsoft.Json can be stored by sqlite-net as is. Each property is
 * backed by a private field and set through Prism's SetProperty, which stores the value and raises
 * PropertyChanged only when it differs, so bound views refresh on change. Column and JSON names
 * match the property names exactly.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("PotentialConsequence")]
    public class PotentialConsequence : Prism.Mvvm.BindableBase
    {
        private string _iAD_ID;
        /// <summary>
        /// The string IAD_ID is the table's primary key, so each stored record needs a distinct
        /// value, and sqlite-net does not generate it.
        /// </summary>
        [PrimaryKey]
        [Column("IAD_ID")]
        [JsonProperty("IAD_ID")]
        public string IAD_ID
        {
            get => _iAD_ID;
            set => SetProperty(ref _iAD_ID, value);
        }

        private string _iAD_Descr;
        [Column("IAD_Descr")]
        [JsonProperty("IAD_Descr")]
        public string IAD_Descr
        {
            get => _iAD_Descr;
            set => SetProperty(ref _iAD_Descr, value);
        }

        private string _iAD_Abbr;
        [Column("IAD_Abbr")]
        [JsonProperty("IAD_Abbr")]
        public string IAD_Abbr
        {
            get => _iAD_Abbr;
            set => SetProperty(ref _iAD_Abbr, value);
        }

        /// <summary>
        /// Non-nullable, so a record whose JSON omits this value keeps 0.
        /// </summary>
        private int _iAD_Order;
        [Column("IAD_Order")]
        [JsonProperty("IAD_Order")]
        public int IAD_Order
        {
            get => _iAD_Order;
            set => SetProperty(ref _iAD_Order, value);
        }

        private string _iAD_Devision;
        [Column("IAD_Devision")]
        [JsonProperty("IAD_Devision")]
        public string IAD_Devision
        {
            get => _iAD_Devision;
            set => SetProperty(ref _iAD_Devision, value);
        }

        /// <summary>
        /// sqlite-net stores this bool as an integer column holding 0 or 1.
        /// </summary>
        private bool _iAD_Deleted;
        [Column("IAD_Deleted")]
        [JsonProperty("IAD_Deleted")]
        public bool IAD_Deleted
        {
            get => _iAD_Deleted;
            set => SetProperty(ref _iAD_Deleted, value);
        }

        private string _iAD_Addit;
        [Column("IAD_Addit")]
        [JsonProperty("IAD_Addit")]
        public string IAD_Addit
        {
            get => _iAD_Addit;
            set => SetProperty(ref _iAD_Addit, value);
        }

        private string _iAD_UpdatedBy;
        [Column("IAD_UpdatedBy")]
        [JsonProperty("IAD_UpdatedBy")]
        public string IAD_UpdatedBy
        {
            get => _iAD_UpdatedBy;
            set => SetProperty(ref _iAD_UpdatedBy, value);
        }

        /// <summary>
        /// Nullable so a NULL column or a null JSON value reads back as null rather than
        /// DateTime.MinValue.
        /// </summary>
        private DateTime? _iAD_UpdatedOn;
        [Column("IAD_UpdatedOn")]
        [JsonProperty("IAD_UpdatedOn")]
        public DateTime? IAD_UpdatedOn
        {
            get => _iAD_UpdatedOn;
            set => SetProperty(ref _iAD_UpdatedOn, value);
        }

        private string _iAD_LngDescr;
        [Column("IAD_LngDescr")]
        [JsonProperty("IAD_LngDescr")]
        public string IAD_LngDescr
        {
            get => _iAD_LngDescr;
            set => SetProperty(ref _iAD_LngDescr, value);
        }

        /// <summary>
        /// Uses the IDA_ prefix unlike its neighbours; the column and JSON names are spelled the
        /// same way, so renaming either side alone would stop the value mapping.
        /// </summary>
        private string _iDA_Parent;
        [Column("IDA_Parent")]
        [JsonProperty("IDA_Parent")]
        public string IDA_Parent
        {
            get => _iDA_Parent;
            set => SetProperty(ref _iDA_Parent, value);
        }

        private string _iDA_Hint;
        [Column("IDA_Hint")]
        [JsonProperty("IDA_Hint")]
        public string IDA_Hint
        {
            get => _iDA_Hint;
            set => SetProperty(ref _iDA_Hint, value);
        }

        private string _iMD_ID;
        [Column("IMD_ID")]
        [JsonProperty("IMD_ID")]
        public string IMD_ID
        {
            get => _iMD_ID;
            set => SetProperty(ref _iMD_ID, value);
        }
    }
}
