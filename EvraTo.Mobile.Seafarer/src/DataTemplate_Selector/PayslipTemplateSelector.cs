/*
 * Chooses a payslip row template: a PayslipDetail whose VesselName is null, empty or whitespace
 * gets FileTemplate, otherwise VesselTemplate. Items must be PayslipDetail, because the direct
 * cast throws for any other type.
 */
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.DataTemplate_Selector
{
    public class PayslipTemplateSelector : DataTemplateSelector
    {
        public DataTemplate VesselTemplate { get; set; }

        public DataTemplate FileTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var payslipDetail = (PayslipDetail)item;

            return string.IsNullOrWhiteSpace(payslipDetail.VesselName) ? FileTemplate : VesselTemplate;
        }
    }
}
