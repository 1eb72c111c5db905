namespace EvraTo.Mobile.Seafarer.Converters
{
    /// <summary>
    /// The pages' name for InverseBoolConverter: true gives false, anything else true.
    /// </summary>
    public class BooleanInversionConverter : InverseBoolConverter
    {
    }
}
