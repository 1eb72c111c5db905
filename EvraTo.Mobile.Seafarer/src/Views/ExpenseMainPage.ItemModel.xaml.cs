/*
 * Loads the expense page's XAML layout on construction and defines a plain data holder for one
 * entry's name, description, attachment flag, category number and status.
 */
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.ViewModels.AdminPanel;
using EvraTo.Mobile.Seafarer.ViewModels.Expense;
using EvraTo.Mobile.Seafarer.ViewModels.Expense_Report;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class ExpenseMainPage : BaseViewMasterDetail
    {
        public ExpenseMainPage() : base()
        {
            // Builds the XAML-defined controls; elements named in the markup stay null until this
            // call runs.
            InitializeComponent();
        }
    }
    public class Item
    {
        public string Name { get; set; }
        public string Description { get; set; }

        public bool HasAttachment { get; set; }
        public int ExpenseCategoryId { get; set; }
        public string Status { get; set; }
    }
}
