/*
 * Code-behind for a page derived from BaseViewMasterDetail, with XAML compiled ahead of time; its
 * constructor only builds the XAML-declared layout.
 */
using Prism.Ioc;
using System.CodeDom.Compiler;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlannedAssignmentsPage : BaseViewMasterDetail
    {
        public PlannedAssignmentsPage()
        {
            InitializeComponent();
        }
    }
}
