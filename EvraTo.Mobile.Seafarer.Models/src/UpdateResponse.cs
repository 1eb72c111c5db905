/*
 * Generic update reply with a typed Result; OperationSuccess always reads true, whatever is
 * assigned.
 */
using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class UpdateResponse<T>
    {
        public bool OperationSuccess
        {
            get { return true; }
            set { }
        }

        public int? RecordsAffected { get; set; }

        public T Result { get; set; }
    }
}
