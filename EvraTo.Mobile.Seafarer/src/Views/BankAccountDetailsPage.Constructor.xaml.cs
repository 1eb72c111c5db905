/*
 * Constructs the bank account details page from its compiled XAML.
 */
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BankAccountDetailsPage : BaseViewMasterDetail
    {
        public BankAccountDetailsPage()
        {
            // Loads the compiled XAML; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
