/*
 * Loads a PDF from a local path, passed in through navigation, into a Telerik fixed document and
 * exposes it as PdfSource for a viewer to bind. OnNavigatedTo reads the "PdfFilePath" parameter,
 * which the payslip view model supplies, and hands it to ImportFixedDocument.
 */
using Prism.Events;
using Prism.Navigation;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Import;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.XamarinForms.PdfViewer;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using System;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Interface;
using Plugin.Media.Abstractions;
using System.IO;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class PdfViewerPageViewModel : SeafarerBaseViewModel
    {
        private DocumentSource _pdfSource;
        public DocumentSource PdfSource
        {
            get { return _pdfSource; }
            set { SetProperty(ref _pdfSource, value); }
        }
        public PdfViewerPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator)
                            : base(exService, securityService, navigationService, eventAggregator)
        {
        }

        /// <summary>
        /// Any exception, such as a missing file or unreadable PDF, is caught here, so PdfSource
        /// keeps its earlier value and the page stays open.
        /// </summary>
        private void ImportFixedDocument(string pdfFilePath)
        {
            try
            {
                PdfFormatProvider formatProvider = new PdfFormatProvider();
                using (Stream input = File.OpenRead(pdfFilePath))
                {
                    PdfImportSettings settings = new PdfImportSettings();
                    settings.DocumentUnhandledException += (s, a) =>
                    {
                        return;
                    };
                    formatProvider.ImportSettings = settings;
                    RadFixedDocument document = formatProvider.Import(input);
                    // PdfSource is replaced only when the import succeeds, and it is set before
                    // the file stream is disposed.
                    PdfSource = new FixedDocumentSource(document);
                }
            }
            catch (Exception)
            {
            }
        }
        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters.ContainsKey("PdfFilePath"))
            {
                // The value is read as an object and turned into a string with ToString; when the
                // key is absent, PdfSource stays null.
                var PdfFilePath = parameters["PdfFilePath"];
                ImportFixedDocument(PdfFilePath.ToString());
            }
        }
    }
}
