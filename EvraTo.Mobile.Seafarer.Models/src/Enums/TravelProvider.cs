namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    /// <summary>
    /// KeyValue mirrors the numeric value as text, and zero is undefined.
    /// </summary>
    public enum TravelProvider
    {
        [EnumValueData(Name = "V.Travel", KeyValue = "10")]
        VTravel = 10,

        [EnumValueData(Name = "External", KeyValue = "20")]
        External = 20,

        [EnumValueData(Name = "Fly2C", KeyValue = "30")]
        Fly2C = 30,

        /// <summary>
        /// Other is a provider the booking names itself.
        /// </summary>
        [EnumValueData(Name = "Other", KeyValue = "40")]
        Other = 40
    }
}
