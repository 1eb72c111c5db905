/*
 * Code-behind for a BaseViewMasterDetail page whose constructor only loads its compiled XAML
 * layout.
 */
using Telerik.XamarinForms.Barcode;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrCodePage : BaseViewMasterDetail
    {
        public QrCodePage()
        {
            // Named XAML elements stay unset until this call.
            InitializeComponent();
        }
    }
}
