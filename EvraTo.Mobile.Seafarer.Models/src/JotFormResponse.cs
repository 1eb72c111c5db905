/*
 * Carries a form's Id, JotFrmId, FrmTitle and Url as plain strings.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class JotFormResponse
    {

        public string Id { get; set; }


        public string JotFrmId { get; set; }


        public string FrmTitle { get; set; }


        public string Url { get; set; }

    }
}
