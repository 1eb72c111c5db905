/*
 * sqlite-net entity stored in the table "appsetting", one row per saved favourite. Every property
 * goes through BindableBase.SetProperty, so the same object that is read from the database can
 * also be bound in the UI.
 */
using SQLite;
using Prism.Mvvm;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// sqlite-net maps this class to "appsetting", not to a table named after the class.
    /// </summary>
    [Table("appsetting")]
    public class AppFavourite : BindableBase
    {
        private int _id;
        private string _favType;
        private string _favId;
        private string _favKindName;
        private string _favFilterContext;

        /// <summary>
        /// AutoIncrement lets SQLite assign the key on insert, and sqlite-net then writes the new
        /// id back through this setter.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int SettingId
        {
            get
            {
                return _id;
            }

            set
            {
                SetProperty(ref _id, value);
            }
        }

        /// <summary>
        /// MaxLength only sets the declared column size when sqlite-net creates the table; SQLite
        /// does not enforce it, so longer strings are still stored.
        /// </summary>
        [MaxLength(20), Column("favtype")]
        public string FavType
        {
            get
            {
                return _favType;
            }

            set
            {
                SetProperty(ref _favType, value);
            }
        }

        [MaxLength(20), Column("favid")]
        public string FavId
        {
            get
            {
                return _favId;
            }

            set
            {
                SetProperty(ref _favId, value);
            }
        }

        [MaxLength(200), Column("favkindname")]
        public string FavKindName
        {
            get
            {
                return _favKindName;
            }

            set
            {
                SetProperty(ref _favKindName, value);
            }
        }

        /// <summary>
        /// Column fixes the stored lowercase name, so renaming the property does not rename the
        /// column.
        /// </summary>
        [MaxLength(200), Column("favfiltercontext")]
        public string FavFilterContext
        {
            get
            {
                return _favFilterContext;
            }

            set
            {
                SetProperty(ref _favFilterContext, value);
            }
        }
    }
}
