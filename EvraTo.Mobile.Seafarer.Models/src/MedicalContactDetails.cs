/*
 * Holds a contact person's names, text, address, numbers and e-mail; with no Table attribute,
 * SQLite-net names its table after the class.
 */
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Contact person of an appointment or medical task.
    /// </summary>
    public class MedicalContactDetails
    {
        /// <summary>
        /// SQLite assigns Id on insert, so new rows need not set it.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Firstname { get; set; }

        public string Surname { get; set; }

        public string Text { get; set; }

        public string Address { get; set; }

        public string Number { get; set; }

        public string AlternateNumber { get; set; }

        public string EmailAddress { get; set; }
    }
}
