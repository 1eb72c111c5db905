/*
 * Builds the page from its XAML, then gives rulesList a template that makes each item's cell with
 * CreateIncidentItemCell.
 */
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SafetyIncidentDetailsPage : BaseViewMasterDetail
    {
        public SafetyIncidentDetailsPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates rulesList.
            rulesList.ItemTemplate = new DataTemplate(CreateIncidentItemCell);
        }
    }
}
