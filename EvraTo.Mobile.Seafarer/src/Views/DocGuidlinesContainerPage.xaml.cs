/*
 * Code-behind for a compiled XAML page, based on BaseView, whose constructor only builds its
 * markup.
 */
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocGuidlinesContainerPage : BaseView
    {
	    public DocGuidlinesContainerPage()
	    {
            // Elements named in the XAML are only set after this call.
            InitializeComponent();
	    }
    }
}
