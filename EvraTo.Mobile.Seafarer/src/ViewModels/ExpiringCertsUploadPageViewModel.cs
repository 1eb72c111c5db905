using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Event;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Takes the pages of a document with the camera or from the gallery, lets each camera photo be
    /// cropped, and hands the pages on: back to the page that opened it ("From" or
    /// "isFromBankDetails"), or forward to DocUploadListPage with the document's metadata.
    /// </summary>
    public class ExpiringCertsUploadPageViewModel : SeafarerBaseViewModel
    {
        #region Variables
        private readonly IMediaService _mediaService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPageDialogService _pageDialogService;
        private NavigationParameters _docMetaData;
        private bool _returnImages;
        private bool _showImageEditor;
        private ImageSource _docImageSource;
        private string _guidlines;
        private ObservableCollection<DocumentUploadList> _docUploadList = new ObservableCollection<DocumentUploadList>();
        #endregion

        #region CTOR
        public ExpiringCertsUploadPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService,
            IEventAggregator eventAggregator, IMediaService mediaService, IPageDialogService pageDialogService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _mediaService = mediaService;
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The photo being cropped in the image editor.
        /// </summary>
        public ImageSource DocImageSource
        {
            get { return _docImageSource; }
            set { SetProperty(ref _docImageSource, value); }
        }

        public bool ShowImageEditor
        {
            get { return _showImageEditor; }
            set { SetProperty(ref _showImageEditor, value); }
        }

        /// <summary>
        /// The upload guidelines of the chosen document type.
        /// </summary>
        public string Guidlines
        {
            get { return _guidlines; }
            set { SetProperty(ref _guidlines, value); }
        }

        /// <summary>
        /// The pages taken so far, in order.
        /// </summary>
        public ObservableCollection<DocumentUploadList> DocUploadList
        {
            get { return _docUploadList; }
            set { SetProperty(ref _docUploadList, value); }
        }

        /// <summary>
        /// The existing document record whose scan is being completed, if any.
        /// </summary>
        public MyDocuments DocumentToUpload { get; private set; }
        #endregion

        #region Commands
        private DelegateCommand _cameraCommand;
        public DelegateCommand CameraCommand => _cameraCommand ?? (_cameraCommand = new DelegateCommand(async () => await OpenScanner(), () => !Busy).ObservesProperty(() => Busy));

        private DelegateCommand _uploadCommand;
        public DelegateCommand UploadCommand => _uploadCommand ?? (_uploadCommand = new DelegateCommand(async () => await GalleryAction(), () => !Busy).ObservesProperty(() => Busy));

        private DelegateCommand<string> _saveImageCommand;
        public DelegateCommand<string> SaveImageCommand => _saveImageCommand ?? (_saveImageCommand = new DelegateCommand<string>(filepath => FinalizeCrop(filepath)));

        private DelegateCommand<DocumentUploadList> _deleteImageCommand;
        public DelegateCommand<DocumentUploadList> DeleteImageCommand => _deleteImageCommand ?? (_deleteImageCommand = new DelegateCommand<DocumentUploadList>(DeleteImageAction));

        /// <summary>
        /// Enabled once at least one page is taken.
        /// </summary>
        private DelegateCommand _photoDoneCommand;
        public DelegateCommand PhotoDoneCommand => _photoDoneCommand ?? (_photoDoneCommand = new DelegateCommand(async () => await PhotoDoneAction(),
            () => !Busy && DocUploadList != null && DocUploadList.Count > 0).ObservesProperty(() => Busy).ObservesProperty(() => DocUploadList));
        #endregion

        #region Page Navigation
        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            List<string> keys = new List<string>()
            {
                "TakeAphoto", "UploadFromGallery", "Undo", "Reset", "Crop", "Apply", "Save", "Done", "Free"
            };
            SetSelectedLanguageByKey(keys);

            // One handler per event, however often the page is returned to.
            _eventAggregator.GetEvent<GalleryUploadEvent>().Unsubscribe(AddImages);
            _eventAggregator.GetEvent<GalleryUploadEvent>().Subscribe(AddImages);
            _eventAggregator.GetEvent<CameraCaptureEvent>().Unsubscribe(CameraCapture);
            _eventAggregator.GetEvent<CameraCaptureEvent>().Subscribe(CameraCapture);

            if (parameters == null)
                return;

            // The metadata is kept from the first arrival; a return from DocUploadListPage ("Add
            // more") brings only the pages and the scan record.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                _docMetaData = parameters;
                _returnImages = parameters.ContainsKey("From") || parameters.ContainsKey("isFromBankDetails");
                Guidlines = parameters.ContainsKey("Guidlines") ? parameters["Guidlines"] as string : null;
            }
            if (parameters.ContainsKey(NavigationParams.MissingScan))
                DocumentToUpload = parameters.GetValue<MyDocuments>(NavigationParams.MissingScan);
            if (parameters.ContainsKey("ImageCollection"))
            {
                DocUploadList = new ObservableCollection<DocumentUploadList>();
                AddImages(parameters["ImageCollection"] as List<MediaModel>);
            }
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            _eventAggregator.GetEvent<GalleryUploadEvent>().Unsubscribe(AddImages);
            _eventAggregator.GetEvent<CameraCaptureEvent>().Unsubscribe(CameraCapture);
        }
        #endregion

        #region Methods
        private async Task OpenScanner()
        {
            try
            {
                Busy = true;
                await CrossMedia.Current.Initialize();
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("NoCamera"), GetDynamicStringByKey("NoCameraAvailable"), GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
                    return;
                }

                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
                if (file != null)
                {
                    DocImageSource = ImageSource.FromStream(() => file.GetStream());
                    ShowImageEditor = true;
                }
            }
            catch (Exception)
            {
                // The platform camera is tried instead; its photo arrives through CameraCaptureEvent.
                try
                {
                    await _mediaService.TakePhoto();
                }
                catch (Exception ex)
                {
                    IsPopUpDisplayed = true;
                    Exception.Error(GetType().Name, ex, false);
                    IsPopUpDisplayed = false;
                }
            }
            finally
            {
                Busy = false;
            }
        }

        private async Task GalleryAction()
        {
            Busy = true;
            await _mediaService.OpenGallery(5, true);
            Busy = false;
        }

        /// <summary>
        /// A photo from the platform camera goes to the image editor for cropping.
        /// </summary>
        private void CameraCapture(List<MediaModel> images)
        {
            var image = images?.LastOrDefault();
            if (image?.ImageBytes == null)
                return;
            DocImageSource = ImageSource.FromStream(() => new MemoryStream(image.ImageBytes));
            ShowImageEditor = true;
        }

        /// <summary>
        /// Adds gallery picks (or pages handed back) to the list; a file already listed from the
        /// gallery is not added twice.
        /// </summary>
        private void AddImages(List<MediaModel> images)
        {
            if (App.IsSessionOut || images == null)
                return;
            foreach (var file in images)
            {
                if (!file.IsFromScanbot && DocUploadList.Any(f => !f.IsFromScanbot && f.FilePath == file.FilePath))
                    continue;
                DocUploadList.Add(new DocumentUploadList
                {
                    DocumentName = file.FileName,
                    FilePath = file.FilePath,
                    ImageBytes = file.ImageBytes,
                    DeleteImage = DeleteImageCommand,
                    DocImageSource = ImageSource.FromStream(() => new MemoryStream(file.ImageBytes)),
                    FileImageSource = file.FileSource,
                    IsFromScanbot = file.IsFromScanbot
                });
            }
            RaisePropertyChanged(nameof(DocUploadList));
            Busy = false;
        }

        /// <summary>
        /// Called by the page with the file the image editor saved; the cropped photo becomes the
        /// next page.
        /// </summary>
        private void FinalizeCrop(string filepath)
        {
            if (string.IsNullOrWhiteSpace(filepath))
                return;
            byte[] image = File.ReadAllBytes(filepath);
            // Each crop is saved over the same file, so every page is kept under its own name.
            string fileName = $"Page{DocUploadList.Count + 1}_{DateTime.Now:yyyyMMddHHmmss}.jpg";
            AddImages(new List<MediaModel>
            {
                new MediaModel
                {
                    FileName = fileName,
                    FilePath = Path.Combine(Path.GetDirectoryName(filepath), fileName),
                    ImageBytes = image,
                    FileSource = ImageSource.FromStream(() => new MemoryStream(image)),
                    IsFromScanbot = true
                }
            });
            ShowImageEditor = false;
        }

        private void DeleteImageAction(DocumentUploadList param)
        {
            if (param == null)
                return;
            DocUploadList.Remove(param);
            RaisePropertyChanged(nameof(DocUploadList));
        }

        /// <summary>
        /// Hands the pages on: back to the calling page, or on to DocUploadListPage with the
        /// metadata it uploads them with.
        /// </summary>
        private async Task PhotoDoneAction()
        {
            if (App.IsSessionOut)
                return;
            var byteImage = new ObservableCollection<MediaModel>(DocUploadList.Select(img => new MediaModel
            {
                FileName = img.DocumentName,
                FilePath = img.FilePath,
                ImageBytes = img.ImageBytes,
                FileSource = img.FileImageSource,
                IsFromScanbot = img.IsFromScanbot
            }));
            var param = new NavigationParameters { { "ByteImage", byteImage } };
            if (_returnImages)
            {
                // The bank wizard gets back the details it handed over with the images, and goes on
                // from there.
                if (_docMetaData.ContainsKey("BankDetails"))
                    param.Add("BankDetails", _docMetaData["BankDetails"]);
                await Navigation.GoBackAsync(param);
                return;
            }
            param.Add("docMetaData", _docMetaData);
            if (DocumentToUpload != null)
                param.Add(NavigationParams.MissingScan, DocumentToUpload);
            await Navigation.NavigateAsync("DocUploadListPage", param);
        }
        #endregion
    }
}
