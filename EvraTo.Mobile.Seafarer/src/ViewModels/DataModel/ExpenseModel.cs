/*
 * Async callback taking an expense header and an item, and returning a Task to await.
 */
using System.Threading.Tasks;

namespace EvraTo.Mobile.Seafarer.ViewModels.DataModel
{
    public delegate Task NavigateAddExpenseItemDelegate(ExpenseHeaderViewModel expenseHeader, ExpenseItemViewModel msg); 
}
