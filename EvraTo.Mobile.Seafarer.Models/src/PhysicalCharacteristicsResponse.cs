namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Reply to an update of the physical characteristics.
    /// </summary>
    public class PhysicalCharacteristicsResponse
    {
        public bool OperationSuccess { get; set; }

        public int RecordsAffected { get; set; }

        public PhysicalCharacteristics Result { get; set; }
    }
}
