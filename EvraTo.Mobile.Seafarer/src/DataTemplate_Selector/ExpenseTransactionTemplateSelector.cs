/*
 * Chooses the template for an ExpenseHeaderViewModel by ExpenseCount: exactly one expense uses
 * SingleItemTemplate, and more than one uses ListTemplate. A count of zero or below, a null item
 * or another type returns no template, since both null-conditional comparisons are then false.
 */
using EvraTo.Mobile.Seafarer.ViewModels.DataModel;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.DataTemplate_Selector
{
   public class ExpenseTransactionTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ListTemplate { get; set; }

        public DataTemplate SingleItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var payslipDetail = item as ExpenseHeaderViewModel;
            if (payslipDetail?.ExpenseCount == 1)
            {
                return SingleItemTemplate;
            }
            else if (payslipDetail?.ExpenseCount > 1)
            {
                return ListTemplate;
            }
            return null;
        }
    }
}
