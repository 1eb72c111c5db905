/*
 * A full expense submission: the inherited header fields plus the list of detail lines.
 */
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class AddExpenseRequest : AddExpenseHeaderRequest
    {
        public List<AddExpenseDetailRequest> ExpenseDetails { get; set; }
    }
}
