/*
 * Maps the inputfeedback SQLite table, one row holding an email, a set id and whether feedback was
 * given. As a BindableBase, each setter raises PropertyChanged through SetProperty when the value
 * changes.
 */
using Prism.Mvvm;
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("inputfeedback")]
    public class InputFeedBack : BindableBase
    {
        private int _id;
        private string _emailId;
        private string _setId;
        private bool _feedbackgiven;

        /// <summary>
        /// SettingId has no Column attribute, so its column takes the name SettingId, and SQLite
        /// assigns it as an auto-increment key.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int SettingId
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        [MaxLength(200)]
        [Column("emailid")]
        public string EmailID
        {
            get { return _emailId; }
            set { SetProperty(ref _emailId, value); }
        }


        [MaxLength(200)]
        [Column("setid")]
        public string SetID
        {
            get { return _setId; }
            set { SetProperty(ref _setId, value); }
        }

        [MaxLength(200)]
        [Column("feedbackgiven")]
        public bool FeedBackGiven
        {
            get { return _feedbackgiven; }
            set { SetProperty(ref _feedbackgiven, value); }
        }
    }
}
