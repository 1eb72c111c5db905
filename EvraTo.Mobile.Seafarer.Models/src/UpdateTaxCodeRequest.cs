/*
 * Request body carrying a tax code and its origin.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class UpdateTaxCodeRequest
    {
        public string TaxCode { get; set; }
        public string TaxOrigin { get; set; }
    }
}
