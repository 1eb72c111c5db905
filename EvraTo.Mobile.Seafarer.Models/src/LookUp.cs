/*
 * Defines lookup entries in two forms. Lookup is a bindable item whose setters raise
 * PropertyChanged through SetProperty, and LookupDto is a plain shape with an identifier,
 * description and sequence number.
 */
using Newtonsoft.Json;
using Prism.Mvvm;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class Lookup : BindableBase
    {
        private string _Identifier;
        private string _Description;
        private string _LongDescription;
        private string _LookupCode;
        private bool _isSelected;

        public string Identifier
        {
            get { return _Identifier; }
            set { SetProperty(ref _Identifier, value); }
        }

        public string Description
        {
            get { return _Description; }
            set { SetProperty(ref _Description, value); }
        }

        public string LongDescription
        {
            get { return _LongDescription; }
            set { SetProperty(ref _LongDescription, value); }
        }

        public string LookupCode
        {
            get { return _LookupCode; }
            set { SetProperty(ref _LookupCode, value); }
        }

        /// <summary>
        /// IsSelected is UI-only selection state and is left out of JSON.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }

    public class LookupDto
    {
        public string Identifier { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Only LookupDto carries Sequence; Lookup has no such field.
        /// </summary>
        public int Sequence { get; set; }
    }
}
