/*
 * Page code-behind hosting a Telerik PDF viewer, with handlers for the viewer's password-needed
 * and source-exception events.
 */
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Import;
using Telerik.XamarinForms.PdfViewer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PdfViewerPage : BaseView
    {
        public PdfViewerPage()
        {
            // Creates the XAML-declared controls, including the viewer that raises these events.
            InitializeComponent();
        }

        void pdfViewer_SourcePasswordNeeded(object sender, PasswordNeededEventArgs e)
        {
            // Answers the password request in code rather than prompting the user.
            e.Password = "";
        }

        void pdfViewer_SourceException(object sender, SourceExceptionEventArgs e)
        {
        }
	}
}
