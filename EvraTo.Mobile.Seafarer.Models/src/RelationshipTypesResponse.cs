namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A relationship type of a next of kin; Value is its id and Text its name.
    /// </summary>
    public class RelationshipTypesResponse
    {
        public string Value { get; set; }

        public string Text { get; set; }
    }
}
