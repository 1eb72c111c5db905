/*
 * Code-behind for a page whose layout is compiled from XAML and which inherits from
 * BaseViewMasterDetail; its only logic is loading that layout in the constructor.
 */
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Navigation;


namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentsAttachmentListPage : BaseViewMasterDetail
    {
        public DocumentsAttachmentListPage()
        {
            // Builds the controls declared in the page's XAML, so named elements stay null until
            // this call returns.
            InitializeComponent();
        }
    }
}
