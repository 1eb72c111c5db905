using Prism.Mvvm;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Document type responses.
    /// </summary>
    [Table("documenttyperesponses")]
    public class DocumentTypeResponses : BindableBase
    {
        /// <summary>
        /// The Id string is the primary key of the documenttyperesponses table. BindableBase lets
        /// bound views update when Id or Name change.
        /// </summary>
        private string _id;
        private string _name;

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [PrimaryKey]
        [Column("id")]
        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [Column("name")]
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
    }
}
