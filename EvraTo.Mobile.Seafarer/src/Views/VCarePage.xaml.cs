/*
 * A drawer detail page built from compiled XAML when the constructor runs.
 */
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VCarePage : BaseViewMasterDetail
    {
        public VCarePage()
        {
            InitializeComponent();
        }
    }
}
