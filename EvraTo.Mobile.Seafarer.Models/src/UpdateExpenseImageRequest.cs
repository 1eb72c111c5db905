/*
 * Request body that edits the notes of one image on an expense line, or cancels it.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class UpdateExpenseImageRequest
    {
        public string Notes { get; set; }
        public bool IsCancelled { get; set; }
        public int ExpenseDetailId { get; set; }
        public int Id { get; set; }
    }
}
