/*
 * Holds the input for a companion request and derives from Prism's BindableBase so that it can
 * notify bindings.
 */
using Prism.Mvvm;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class CompanionRequest : BindableBase
    {
        public string CrwId { get; set; }
        public string Forename { get; set; }
        public string Surname { get; set; }
        public string CompanionCustomerId { get; set; }
        /// <summary>
        /// Only MobilePhone raises PropertyChanged, through SetProperty, which stores the value and
        /// notifies only when it differs from the current one; the other properties change
        /// silently.
        /// </summary>
        private string _mobilePhone;
        public string MobilePhone
        {
            get { return _mobilePhone; }
            set { SetProperty(ref _mobilePhone, value); }
        }

        public string Email { get; set; }
        public string CcxId { get; set; }

        public string MobilePhoneCountry { get; set; }


    }
}
