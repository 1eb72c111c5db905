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
            InitializeComponent();
        }

        /// <summary>
        /// Same runtime XAML loading as the bank details page. Each field stays null if its named
        /// element is absent.
        /// </summary>
        private void InitializeComponent()
        {
            this.LoadFromXaml(typeof(DocumentsAttachmentListPage));

            this.documentList = ((global::DLToolkit.Forms.Controls.FlowListView)this.FindByName("documentList"));
            this.ControlActivityIndicator = ((global::EvraTo.Mobile.Seafarer.CustomControls.ProgressIndicator)this.FindByName("ControlActivityIndicator"));
            this.maximumAttachment = ((global::Xamarin.Forms.Label)this.FindByName("maximumAttachment"));
        }
    }
}
