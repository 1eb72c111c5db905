/*
 * Shows the pages a seafarer has captured for one document and lets them delete pages or go back
 * for more. On submit it merges the images into a PDF and uploads it. OnNavigatingTo reads the
 * captured images and a metadata bag from the navigation parameters, filling DocUploadList and the
 * private fields that SubmitAction later uses to build its request. SubmitAction draws one A4 page
 * per image with Telerik's fixed-document API and hands the PDF to the file downloader. It then
 * sends the PDF by one of three calls: COVID vaccine upload, attachment to an existing record, or
 * new crew document. After a successful upload started from the task details page,
 * MarkTaskComplete must succeed before NavigateToStatusPage runs; other successful uploads
 * navigate straight away.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telerik.Documents.Primitives;
using Telerik.Windows.Documents.Extensibility;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed.Model.Editing;
using Telerik.Windows.Documents.Fixed.Model.Editing.Flow;
using Telerik.Windows.Documents.Media;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using Xamarin.Forms;
using Size = Telerik.Documents.Primitives.Size;
using Thickness = Telerik.Documents.Primitives.Thickness;
using Unit = Telerik.Windows.Documents.Media.Unit;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class DocUploadListPageViewModel : SeafarerBaseViewModel
    {
        #region Properties
        /// <summary>
        /// A4 in device-independent pixels. MmToDip converts millimetres at 96 DIP per inch, so 210
        /// × 297 mm is about 793.7 × 1122.5.
        /// </summary>
        public static readonly Size PageSize = new Size(Unit.MmToDip(210), Unit.MmToDip(297));
        /// <summary>
        /// A 10 mm margin on every side, about 37.8 DIP each.
        /// </summary>
        public static readonly Thickness Margins = new Thickness(Unit.MmToDip(10));
        /// <summary>
        /// Drawable area left inside the margins, about 718.1 × 1046.9 DIP. Each image is inserted
        /// at this size and its block is drawn within it.
        /// </summary>
        public static readonly Size RemainingPageSize = new Size(
            PageSize.Width - Margins.Left - Margins.Right,
            PageSize.Height - Margins.Top - Margins.Bottom);

        /// <summary>
        /// Pages shown in the list. OnNavigatingTo replaces the whole collection, and
        /// DeleteImageAction edits it in place. The submit command is enabled only while it holds
        /// at least one item.
        /// </summary>
        private ObservableCollection<DocumentUploadList> _docUploadList = new ObservableCollection<DocumentUploadList>();
        public ObservableCollection<DocumentUploadList> DocUploadList
        {
            get { return _docUploadList; }
            set { SetProperty(ref _docUploadList, value); }
        }

        private DocumentUploadList _docUploadListSelectedItem;
        public DocumentUploadList DocUploadListSelectedItem
        {
            get { return _docUploadListSelectedItem; }
            set { SetProperty(ref _docUploadListSelectedItem, value); }
        }


        /// <summary>
        /// Localized page-count text, built from either the singular or the plural resource format.
        /// </summary>
        private string _docListCount;
        public string DocListCount
        {
            get { return _docListCount; }
            set { SetProperty(ref _docListCount, value); }
        }

        /// <summary>
        /// Last response from any of the three upload calls, stored before its success is checked.
        /// </summary>
        private UploadCrewDocumentResponse _uploadCrewDocumentResponse;
        public UploadCrewDocumentResponse UploadCrewDocumentResponse
        {
            get { return _uploadCrewDocumentResponse; }
            set { SetProperty(ref _uploadCrewDocumentResponse, value); }
        }


        private DelegateCommand _backNavigateCommand;
        private DelegateCommand _addMoreCommand;
        private DelegateCommand<DocumentUploadList> _deleteImageCommand;
        private DelegateCommand _submitCommand;
        private IDocumentService _documentService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Receives the exported PDF stream and file name in SubmitAction, before any upload call.
        /// </summary>
        private IFileDownloader downloader;
        /// <summary>
        /// Document type from the metadata. Its Name, Id, DocMaxImage and DocRequires flags drive
        /// the file name, the page limit and which fields go into the upload requests.
        /// </summary>
        private DocumentDetailsResponse _documentTypeSelecteItem;
        private CountriesResponse _selectedCountry;
        private string _documentNumber;
        private string _issuedPlace;
        private string _issuedDate;
        private string _issuedBy;
        private string _expiryDate;
        /// <summary>
        /// Metadata bag passed under "docMetaData". It is kept because NavigateToStatusPage reads
        /// the completion page and its parameters from it.
        /// </summary>
        private NavigationParameters _paramMetaData;
        /// <summary>
        /// When this equals "TasksDetailsPage", the page shows the task template, adds the task id
        /// to the request and marks the task complete after the upload.
        /// </summary>
        private string _pageName;
        private Tasks _selectedTask;
        private bool _isDocUploadTemplateVisible;
        private bool _isTaskTemplateVisible;
        private bool _isUrlVisible;
        /// <summary>
        /// Set to true only by MarkTaskComplete after the status update succeeds. It gates the
        /// success navigation for task uploads and is passed to the status page as Result.
        /// </summary>
        private bool _isOperationPerformed;
        private string _url;
        private string _additionalInformation;
        /// <summary>
        /// Written by the InvokeAsync callback in MarkTaskComplete and read right after that call.
        /// </summary>
        private TaskStatusUpdateResponse status;
        private readonly ITaskService _taskService;
        private readonly IAppSettings _appSettings;
        private string _vaccineDate;
        private string _vaccineCompletedOn;
        private VaccineProvider _vaccineProvider;
        private VaccineType _vaccineType;
        /// <summary>
        /// Nullable because it is read with as, so a missing or non-bool "IsCovidVaccine" value
        /// gives null. Only a true value sends the vaccine upload.
        /// </summary>
        private bool? _isCovidVaccine;

        #endregion
        /// <summary>
        /// Stores the injected services; the exception, security, navigation and event services
        /// also go to the base class.
        /// </summary>
        public DocUploadListPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator, ITaskService taskService, IDocumentService documentService, IPageDialogService pageDialogService, IAppSettings appSettings, IFileDownloader fileDownloader) : base(exService, securityService, navigationService, eventAggregator)
        {
            _documentService = documentService;
            _pageDialogService = pageDialogService;
            _taskService = taskService;
            _eventAggregator = eventAggregator;
            _appSettings = appSettings;
            downloader = fileDownloader;
        }
        #region PropertyChanged
        /// <summary>
        /// This and IsTaskemplateVisible are set as an opposite pair in OnNavigatingTo, depending
        /// on the page name in the metadata.
        /// </summary>
        public bool IsDocUploadTemplateVisible
        {
            get { return _isDocUploadTemplateVisible; }
            set
            {
                SetProperty(ref _isDocUploadTemplateVisible, value);
            }
        }
        public bool IsTaskemplateVisible
        {
            get { return _isTaskTemplateVisible; }
            set { SetProperty(ref _isTaskTemplateVisible, value); }
        }
        public bool IsExternalLinkVisible
        {
            get { return _isUrlVisible; }
            set { SetProperty(ref _isUrlVisible, value); }
        }
        public Tasks SelectedTask
        {
            get { return _selectedTask; }
            set { SetProperty(ref _selectedTask, value); }
        }
        public string URL
        {
            get { return _url; }
            set { SetProperty(ref _url, value); }
        }


        public string AdditionalInformation
        {
            get { return _additionalInformation; }
            set { SetProperty(ref _additionalInformation, value); }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each command is created on first access and cached in its backing field.
        /// </summary>
        public DelegateCommand BackNavigateCommand => _backNavigateCommand ?? (_backNavigateCommand = new DelegateCommand(async () => await BackNavigateAction()));

        public DelegateCommand AddMoreCommand => _addMoreCommand ?? (_addMoreCommand = new DelegateCommand(async () => await AddMoreAction()));

        public DelegateCommand<DocumentUploadList> DeleteImageCommand => _deleteImageCommand ?? (_deleteImageCommand = new DelegateCommand<DocumentUploadList>(DeleteImageAction));

        /// <summary>
        /// Enabled only when not busy and at least one page is listed. AllowNavigation is observed
        /// only to re-run this check and is not part of the condition. Changes inside the
        /// collection don't raise DocUploadList, which is why DeleteImageAction raises it by hand.
        /// </summary>
        public DelegateCommand SubmitCommand => _submitCommand ?? (_submitCommand = new DelegateCommand(SubmitAction, () => !Busy && DocUploadList != null && DocUploadList.Count > 0)
        .ObservesProperty(() => Busy)
        .ObservesProperty(() => DocUploadList)
        .ObservesProperty(() => AllowNavigation));

        #endregion



        #region Functions

        /// <summary>
        /// Existing document record being rescanned, taken from the MissingScan parameter. When it
        /// is set, SubmitAction attaches the PDF to that record instead of creating a new document,
        /// and AddMoreAction passes it back.
        /// </summary>
        public MyDocuments DocumentToUpload
        {
            get;
            private set;
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // Resource keys used to localize the page's labels.
            List<string> localizeResorcesKeys = new List<string>()
            {
                "Dashboard","DocumentUpload",
                "ToBeCompleted","ExternalLinks",
                "AdditionalInformation","Addmore",
                "Submit"
            };

            SetSelectedLanguageByKey(localizeResorcesKeys);

            if (parameters != null)
            {
                // Both values are read with as, so a value of another type gives null and the
                // matching block below is skipped.
                ObservableCollection<MediaModel> imgByteArray = parameters["ByteImage"] as ObservableCollection<MediaModel>;
                _paramMetaData = parameters["docMetaData"] as NavigationParameters;

                if (_paramMetaData != null)
                {
                    // Copied into fields because SubmitAction and UploadCovidVaccineDoc build
                    // their requests from them later.
                    _documentTypeSelecteItem = _paramMetaData["DocType"] as DocumentDetailsResponse;
                    _selectedCountry = _paramMetaData["DocCountry"] as CountriesResponse;
                    _documentNumber = _paramMetaData["DocNumber"] as string;
                    _issuedPlace = _paramMetaData["IssuedPlace"] as string;
                    _issuedDate = _paramMetaData["IssuedDate"] as string;
                    _issuedBy = _paramMetaData["IssuedBy"] as string;
                    _expiryDate = _paramMetaData["ExpiryDate"] as string;
                    _pageName = _paramMetaData["PageName"] as string;
                    _vaccineProvider = _paramMetaData["SelectedVaccineProvider"] as VaccineProvider;
                    _vaccineType = _paramMetaData["SelectedVaccineType"] as VaccineType;
                    _vaccineDate = _paramMetaData["VaccineDate"] as string;
                    _vaccineCompletedOn = _paramMetaData["VaccineCompletedOn"] as string;
                    _isCovidVaccine = _paramMetaData["IsCovidVaccine"] as bool?;

                    // Task flow: show the task template and take the external link and extra
                    // information from the task's AdditionalData.
                    if(_pageName == "TasksDetailsPage")
                    {
                        SelectedTask = _paramMetaData["TaskDetail"] as Tasks;
                        IsTaskemplateVisible = true;
                        IsDocUploadTemplateVisible = false;
                        if (SelectedTask?.AdditionalData?.Count > 0)
                        {
                            // The link comes only from the first AdditionalData entry. The link
                            // row is shown only when that entry, its value and a non-blank URL are
                            // all present.
                            URL = SelectedTask.AdditionalData[0]?.Value?.Url;
                            if (SelectedTask.AdditionalData[0] != null
                                && SelectedTask.AdditionalData[0].Value != null 
                                && !string.IsNullOrWhiteSpace(URL))
                                IsExternalLinkVisible = true;
                            // Takes the text of the first entry whose TypeDescription is
                            // "information" in any letter case. It is null when no entry matches.
                            AdditionalInformation = SelectedTask?.AdditionalData?.Where(e => !string.IsNullOrWhiteSpace(e.TypeDescription) && e.TypeDescription?.ToLower() == "information")?.FirstOrDefault()?.Value?.Text;
                        }
                    }
                    else
                    {
                        IsTaskemplateVisible = false;
                        IsDocUploadTemplateVisible = true;
                    }
                }
                // Present when an existing document is being rescanned; it switches SubmitAction
                // to the attachment upload.
                if (parameters.ContainsKey(NavigationParams.MissingScan))
                {
                    DocumentToUpload = parameters.GetValue<MyDocuments>(NavigationParams.MissingScan);
                }

                // Without images, the list keeps its previous collection and count text.
                if (imgByteArray != null)
                {
                    var imageList = new List<DocumentUploadList>();
                    DocumentUploadList documentImage = null;

                    foreach (var file in imgByteArray)
                    {
                        documentImage = new DocumentUploadList();
                        documentImage.DocumentName = file.FileName;
                        documentImage.FilePath = file.FilePath;
                        documentImage.ImageBytes = file.ImageBytes;
                        // Each item carries the shared delete command, so its delete control
                        // removes that item through DeleteImageAction.
                        documentImage.DeleteImage = DeleteImageCommand;
                        // The factory opens a new MemoryStream over the bytes on every call, so
                        // each load of the image gets its own stream.
                        documentImage.DocImageSource = ImageSource.FromStream(() => new MemoryStream(file.ImageBytes));
                        documentImage.FileImageSource = file.FileSource;
                        documentImage.IsFromScanbot = file.IsFromScanbot;
                        imageList.Add(documentImage);
                    }

                    DocUploadList = new ObservableCollection<DocumentUploadList>(imageList);
                    // One page uses the singular format; zero or several use the plural one.
                    // Either way the count is format argument 0, so three pages fill it with 3.
                    if (DocUploadList.Count() == 1)
                    {
                        DocListCount = string.Format(SeafarerResources.DocListCountSingle, DocUploadList.Count());
                    }
                    else
                    {
                        DocListCount = string.Format(SeafarerResources.DocListCount, DocUploadList.Count());
                    }
                }
            }

        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        private ImageSource GetImageSource(byte[] image)
        {
            MemoryStream stream = new MemoryStream(image);
            return ImageSource.FromStream(() => stream);
        }
        #endregion


        #region Command functions

        private async Task BackNavigateAction()
        {
            // Does nothing once App.IsSessionOut is set.
            if (App.IsSessionOut) return;
            ClearNavigationStack(1, false);
            await Navigation.GoBackAsync();
        }

        private async Task AddMoreAction()
        {
            if (App.IsSessionOut) return;
            // Turns each listed item back into a MediaModel with the same fields OnNavigatingTo
            // read, so deleted pages are left out. DocImageSource is not carried; OnNavigatingTo
            // builds it again from ImageBytes.
            var imageCollection = DocUploadList.Select(img => new MediaModel()
            {
                FileName = img.DocumentName,
                FilePath = img.FilePath,
                ImageBytes = img.ImageBytes,
                IsFromScanbot = img.IsFromScanbot,
                FileSource = img.FileImageSource
            }).ToList();

            NavigationParameters param = new NavigationParameters()
           {
               { NavigationParams.MissingScan, DocumentToUpload },
                {"ImageCollection",imageCollection }
           };
            // Goes back rather than forward, passing the current pages and the record being
            // rescanned so the previous page can add to them.
            await Navigation.GoBackAsync(param);
        }

        private async void DeleteImageAction(DocumentUploadList param)
        {
            // A null item is ignored.
            if (param != null)
            {
                DocUploadList.Remove(param);
                // Removing an item doesn't raise DocUploadList, so it is raised here for
                // SubmitCommand's observer to re-check whether any pages remain.
                RaisePropertyChanged("DocUploadList");
                // Same singular/plural choice as in OnNavigatingTo; after the last page is
                // removed, the plural format shows 0.
                DocListCount = string.Format(DocUploadList.Count() == 1 ? SeafarerResources.DocListCountSingle : SeafarerResources.DocListCount, DocUploadList.Count());
            }
        }
        /// <summary>
        /// Validates the pages, builds and exports the PDF, then uploads it. The finally block
        /// clears Busy and restores AllowNavigation on every exit, including the early returns.
        /// </summary>
        private async void SubmitAction()
        {
            try
            {
                if (App.IsSessionOut) return;
                // The offline and over-limit checks return before Busy is set, so the command
                // stays enabled for another try.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.CommonNoInternetConenction, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                // For example, a type with DocMaxImage 2 and three listed pages shows the limit
                // message. A limit of 1 uses the singular message, and both are formatted with the
                // limit and the type name.
                if (DocUploadList.Count > _documentTypeSelecteItem.DocMaxImage)
                {
                    string message = _documentTypeSelecteItem.DocMaxImage == 1 ? SeafarerResources.DocMaxOneImageValidation : SeafarerResources.DocMaxImageValidation;
                    string docMaxImageMessage = string.Format(message, _documentTypeSelecteItem.DocMaxImage, _documentTypeSelecteItem.Name);

                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, docMaxImageMessage, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;

                    return;
                }

                // Disables the submit command and blocks navigation for the rest of the work.
                Busy = true;
                AllowNavigation = false;

                // Items without bytes are skipped, so they get no page.
                var documentSources = DocUploadList
                    .Select(p => p.ImageBytes)
                    .Where(image => image != null);

                var document = new RadFixedDocument();
                foreach (var source in documentSources)
                {
                    // One A4 page per image, with the editor moved to the top-left corner inside
                    // the margins.
                    var page = document.Pages.AddPage();
                    page.Size = PageSize;

                    var editor = new FixedContentEditor(page);
                    editor.Position.Translate(Margins.Left, Margins.Top);

                    var imageBlock = new Telerik.Windows.Documents.Fixed.Model.Editing.Block();
                    imageBlock.HorizontalAlignment = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment.Center;
                    imageBlock.VerticalAlignment = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.VerticalAlignment.Top;
                    // The image is inserted at the full drawable size, centred horizontally and
                    // aligned to the top of the block.
                    imageBlock.InsertImage(new MemoryStream(source), RemainingPageSize);

                    editor.DrawBlock(imageBlock, RemainingPageSize);
                }

                var provider = new PdfFormatProvider();
                // Sets the static JPEG converter on FixedExtensibilityManager, which the Telerik
                // PDF export uses for JPEG image data. It applies process-wide and must be in
                // place before Export runs.
                FixedExtensibilityManager.JpegImageConverter = new CustomJpegImageConverter();

                PdfExportSettings settings = new PdfExportSettings();
                settings.IsEncrypted = false;
                settings.ImageQuality = ImageQuality.Medium;
                provider.ExportSettings = settings;

                var byteArray = provider.Export(document);
                // An empty export ends the submit, and the finally block re-enables the page.
                if (byteArray.Length == 0)
                {
                    return;
                }

                // Runs of non-alphanumeric characters are stripped from the type name, and a local
                // timestamp in day, month, two-digit year, hour, minute order is appended. For
                // example, a type named "Seaman's Book" gives SeamansBook_ followed by ten digits
                // and .pdf.
                string fileName = string.Format("{0}_{1}.pdf", Regex.Replace(_documentTypeSelecteItem.Name, "[^0-9a-zA-Z]+", ""), DateTime.Now.ToString("ddMMyyHHmm"));
                var fileStream = new MemoryStream(byteArray);
                // The PDF goes to the downloader with ".pdf" as the extension before any upload
                // call.
                await downloader.DownloadFile(fileStream, fileName, Path.GetExtension(fileName));

                // Only an explicit true routes to the COVID vaccine upload; null or false falls
                // through.
                if (_isCovidVaccine.HasValue && _isCovidVaccine.Value)
                {
                    // The vaccination upload is awaited, so Busy and AllowNavigation stay set
                    // until it finishes, and its exceptions are caught by this try.
                    await UploadCovidVaccineDoc(byteArray, fileName);
                    return;
                }

                // A rescan of an existing record sends only the file, the crew id and the record
                // and task ids, without the type metadata.
                if (DocumentToUpload != null)
                {
                    UploadAttachmentRequest attachmentRequest = new UploadAttachmentRequest()
                    {
                        Base64FileContent = Convert.ToBase64String(byteArray),
                        CrewDocumentRecordId = DocumentToUpload.CrewDocumentId,
                        CrewId = _appSettings.CrewId,
                        FileName = fileName,
                        TaskId = DocumentToUpload.TaskId,
                        DocumentType = "Personal",
                        DocumentCategory = "CrewDocument"
                    };

                    // The callback receives the service result. On success from the task page, the
                    // task must be marked complete before the status page opens; if that fails,
                    // the user stays on this page.
                    await this.InvokeAsync(() => _documentService.UploadCrewAttachment(attachmentRequest, GetCurrentCancellationToken()), async (ucdr) =>
                    {
                        UploadCrewDocumentResponse = ucdr;

                        if (ucdr != null)
                        {
                            if (ucdr.OperationSuccess)
                            {
                                if(_pageName == "TasksDetailsPage")
                                {
                                    await MarkTaskComplete();
                                    if (_isOperationPerformed)
                                    {
                                        await NavigateToStatusPage(DocUploadStatus.Success);
                                    }
                                    return;
                                }
                                await NavigateToStatusPage(DocUploadStatus.Success);
                            }
                            else
                            {
                                IsPopUpDisplayed = true;
                                // Shows the server's error message when present, otherwise the
                                // generic retry text.
                                string errorMessage = string.IsNullOrWhiteSpace(ucdr.ErrorMessage) ? SeafarerResources.TryAgain : ucdr.ErrorMessage;
                                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, errorMessage, SeafarerResources.ButtonOk);
                                IsPopUpDisplayed = false;
                            }
                        }
                        else
                        {
                            IsPopUpDisplayed = true;
                            await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                            IsPopUpDisplayed = false;
                        }
                    });
                }
                else
                {
                    // New document upload: the request carries the type id, description and
                    // number, plus country, dates, place and issuer as the type's DocRequires
                    // flags ask.
                    UploadDocumentRequest request = new UploadDocumentRequest();
                    request.Base64FileContent = Convert.ToBase64String(byteArray);

                    Dictionary<string, string> inputParams = new Dictionary<string, string>();
                    inputParams.Add("FileName", fileName);
                    request.FileName = fileName;
                    inputParams.Add("Comments", string.Empty);
                    request.Comments = string.Empty;
                    inputParams.Add("Description", _documentTypeSelecteItem.Name);
                    request.Description = _documentTypeSelecteItem.Name;
                    inputParams.Add("CrewId", _appSettings.CrewId);
                    request.CrewId = _appSettings.CrewId;
                    inputParams.Add("DocumentTypeId", _documentTypeSelecteItem.Id.ToString());
                    request.DocumentTypeId = _documentTypeSelecteItem.Id.ToString();
                    inputParams.Add("DocumentNumber", _documentNumber);
                    request.DocumentNumber = _documentNumber;
                    inputParams.Add("FromMobile", "True");
                    request.FromMobile = true;
                    request.DocumentType = "Personal";
                    request.DocumentCategory = "CrewDocument";

                    // Each optional field is added only when the document type asks for it, so the
                    // matching metadata value is needed only in that case.
                    if (_documentTypeSelecteItem.DocRequiresCountry)
                    {
                        inputParams.Add("CountryId", _selectedCountry.Id);
                        request.CountryId = _selectedCountry.Id;
                    }

                    if (_documentTypeSelecteItem.DocRequiresIssueDates)
                    {
                        inputParams.Add("IssueDate", _issuedDate);
                        // Dates arrive as strings in the metadata and are converted with
                        // ToDateTime for the request.
                        request.IssueDate = _issuedDate.ToDateTime();
                    }

                    if (_documentTypeSelecteItem.DocRequiresExpiry)
                    {
                        inputParams.Add("ExpiryDate", _expiryDate);
                        request.ExpiryDate = _expiryDate.ToDateTime();
                    }

                    if (_documentTypeSelecteItem.DocRequiresPlace)
                    {
                        inputParams.Add("IssuePlace", _issuedPlace);
                        request.IssuePlace = _issuedPlace;
                    }

                    if (_documentTypeSelecteItem.DocRequiresIssuedBy)
                    {
                        inputParams.Add("IssuedBy", _issuedBy);
                        request.IssuedBy = _issuedBy;
                    }

                    // Uploads started from the task page carry the selected task's Id.
                    if (_pageName == "TasksDetailsPage")
                    {
                        inputParams.Add("TaskId", SelectedTask.Id);
                        request.TaskId = SelectedTask.Id;
                    }

                    await this.InvokeAsync(() => _documentService.UploadCrewDocument(request, GetCurrentCancellationToken()), async (ucdr) =>
                    {
                        UploadCrewDocumentResponse = ucdr;

                        if (ucdr != null)
                        {
                            if (ucdr.OperationSuccess)
                            {
                                if (_pageName == "TasksDetailsPage")
                                {
                                    await MarkTaskComplete();
                                    if (_isOperationPerformed)
                                    {
                                        await NavigateToStatusPage(DocUploadStatus.Success);
                                    }
                                    return;
                                }
                                await NavigateToStatusPage(DocUploadStatus.Success);
                            }
                            else
                            {
                                IsPopUpDisplayed = true;
                                string errorMessage = string.IsNullOrWhiteSpace(ucdr.ErrorMessage) ? SeafarerResources.TryAgain : ucdr.ErrorMessage;
                                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, errorMessage, SeafarerResources.ButtonOk);
                                IsPopUpDisplayed = false;
                            }
                        }
                        else
                        {
                            IsPopUpDisplayed = true;
                            await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                            IsPopUpDisplayed = false;
                        }
                    });
                }
            }

            catch (Exception ex)
            {
                // Compares the exception message with "GatewayTimeout", the enum member's name. On
                // a match the status page opens with PoorInternet, and the error is still reported
                // afterwards.
                if (ex.Message == HttpStatusCode.GatewayTimeout.ToString())
                {
                    await NavigateToStatusPage(DocUploadStatus.PoorInternet);
                }
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns.
                Busy = false;
                AllowNavigation = true;
            }
        }

        /// <summary>
        /// Builds the COVID vaccine request from the same type flags as the regular upload. It
        /// takes the issue date from the vaccination completion date and adds a CovidVaccine
        /// record, with no number, expiry or issuer fields.
        /// </summary>
        private async Task UploadCovidVaccineDoc(byte[] byteArray, string fileName)
        {
            UploadCovidDocumentRequest request = new UploadCovidDocumentRequest();
            request.Base64FileContent = Convert.ToBase64String(byteArray);

            Dictionary<string, string> inputParams = new Dictionary<string, string>();
            inputParams.Add("FileName", fileName);
            request.FileName = fileName;
            inputParams.Add("CrewId", _appSettings.CrewId);
            request.CrewId = _appSettings.CrewId;
            inputParams.Add("DocumentTypeId", _documentTypeSelecteItem.Id.ToString());
            request.DocumentTypeId = _documentTypeSelecteItem.Id.ToString();
            request.DocumentType = "Personal";
            request.DocumentCategory = "CrewDocument";

            if (_documentTypeSelecteItem.DocRequiresCountry)
            {
                inputParams.Add("CountryId", _selectedCountry.Id);
                request.CountryId = _selectedCountry.Id;
            }

            if (_documentTypeSelecteItem.DocRequiresIssueDates)
            {
                inputParams.Add("IssueDate", _vaccineCompletedOn.ToDateTime().ToString());
                request.IssueDate = _vaccineCompletedOn.ToDateTime();
            }

            if (_documentTypeSelecteItem.DocRequiresPlace)
            {
                inputParams.Add("IssuePlace", _issuedPlace);
                request.IssuePlace = _issuedPlace;
            }

            if (_pageName == "TasksDetailsPage")
            {
                inputParams.Add("TaskId", SelectedTask.Id);
                request.TaskId = SelectedTask.Id;
            }

            // The vaccine record is attached only when a provider and a completion date are known.
            // In that case IssueDate is set from the completion date whatever
            // DocRequiresIssueDates says.
            if (_vaccineProvider != null && _vaccineCompletedOn != null)
            {
                request.IssueDate = _vaccineCompletedOn.ToDateTime();
                CovidVaccine covidVaccine = new CovidVaccine();
                // Provider Id and type Identifier are parsed as integers, so a non-numeric value
                // throws, and SubmitAction's catch reports it.
                covidVaccine.ProviderId = int.Parse(_vaccineProvider.Id);
                covidVaccine.TypeId = int.Parse(_vaccineType.Identifier);
                // VaccineDate is optional and left unset when blank.
                if (!string.IsNullOrWhiteSpace(_vaccineDate))
                {
                    covidVaccine.VaccineDate = _vaccineDate.ToDateTime();
                }
                covidVaccine.VaccineCompletedOn = _vaccineCompletedOn.ToDateTime();
                request.CovidVaccine = covidVaccine;
            }

            // Handles the response the same way as the other two uploads.
            await this.InvokeAsync(() => _documentService.UploadCovidVaccineDocument(request, GetCurrentCancellationToken()), async (ucdr) =>
            {
                UploadCrewDocumentResponse = ucdr;

                if (ucdr != null)
                {
                    if (ucdr.OperationSuccess)
                    {
                        if (_pageName == "TasksDetailsPage")
                        {
                            await MarkTaskComplete();
                            if (_isOperationPerformed)
                            {
                                await NavigateToStatusPage(DocUploadStatus.Success);
                            }
                            return;
                        }
                        await NavigateToStatusPage(DocUploadStatus.Success);
                    }
                    else
                    {
                        IsPopUpDisplayed = true;
                        string errorMessage = string.IsNullOrWhiteSpace(ucdr.ErrorMessage) ? SeafarerResources.TryAgain : ucdr.ErrorMessage;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, errorMessage, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                    }
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
            });
        }

        /// <summary>
        /// Reads the completion page and its parameters from _paramMetaData, so it relies on
        /// OnNavigatingTo having received "docMetaData". Result passes _isOperationPerformed, which
        /// stays false for uploads that didn't mark a task complete, even on success.
        /// </summary>
        private async Task NavigateToStatusPage(DocUploadStatus docUploadStatus)
        {
            NavigationParameters navParams = new NavigationParameters()
            {
                { NavigationParams.OnCompletePage, _paramMetaData[NavigationParams.OnCompletePage] },
                { NavigationParams.OnCompletePageParameters, _paramMetaData[NavigationParams.OnCompletePageParameters] },
                { "UploadStatus", docUploadStatus },
                { "Result", _isOperationPerformed }
            };
            await Navigation.NavigateAsync(nameof(PageLibrary.DocumentUploadStatus), navParams);
        }

        /// <summary>
        /// Marks the selected task complete by its RecipientId and sets _isOperationPerformed on
        /// success; callers read that flag to decide whether to navigate.
        /// </summary>
        private async Task MarkTaskComplete()
        {
            try
            {
                // An offline return here leaves the flag false, so the caller stays on the page.
                // Busy and AllowNavigation are then left for SubmitAction's finally to reset.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }
                AllowNavigation = false;
                Busy = true;
                // The enum value is sent as its integer.
                int TaskStatusVal = Convert.ToInt32(TaskStatus.Completed);
                Busy = true;
                // The callback stores the response in status, which is read right after the call.
                await this.InvokeAsync(() => _taskService.UpdateTaskStatus(GetCurrentCancellationToken(), SelectedTask.RecipientId, TaskStatusVal),
                   (TaskStatusUpdateResponse result) => status = result);
                if (status.OperationSuccess)
                {
                    _isOperationPerformed = true;
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, status.ErrorMessage, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
                Busy = false;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            // Reached after success, failure or a caught exception; SubmitAction's finally sets
            // both flags again afterwards.
            AllowNavigation = true;
            Busy = false;
        }
        #endregion

    }

}
