// Stand-in for Telerik's PDF viewer (Telerik.XamarinForms.PdfViewer): the document source on a plain view; nothing is
// drawn.
using System;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Import;
using Telerik.Windows.Documents.Fixed.Model;
using Xamarin.Forms;

namespace Telerik.XamarinForms.PdfViewer
{
    /// <summary>
    /// Draws nothing and never raises its two events, unlike Telerik's viewer, which renders the
    /// document's pages.
    /// </summary>
    public class RadPdfViewer : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(DocumentSource), typeof(RadPdfViewer));

        public event EventHandler<PasswordNeededEventArgs> SourcePasswordNeeded;

        public event EventHandler<SourceExceptionEventArgs> SourceException;

        public DocumentSource Source
        {
            get => (DocumentSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }

    public abstract class DocumentSource
    {
    }

    public class FixedDocumentSource : DocumentSource
    {
        public FixedDocumentSource(RadFixedDocument document)
        {
            Document = document;
        }

        public RadFixedDocument Document { get; }
    }

    public class SourceExceptionEventArgs : EventArgs
    {
    }
}
