/*
 * Expense category with an integer id and a display name.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class ExpenseCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
