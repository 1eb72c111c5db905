/*
 * Lets the user pick a gallery photo, edit it, shrink it and upload it as the crew profile photo.
 * OnNavigatedTo loads localized strings and subscribes PickDocumentFromGallery to
 * GalleryUploadEvent. GalleryCommand opens the gallery, and the chosen image reaches that handler
 * through the event, which shows it in the image editor. The editor's saved file path comes back
 * through SaveImageCommand to FinalizeCrop, which resizes and possibly compresses the image,
 * stores it in _byteImageCollection and replaces the editor with the save button.
 * SaveProfilePhotoCommand base64-encodes the first stored image, sends it to the crew service and
 * shows a success or failure status, and CloseStatusCommand then navigates to
 * ProfileChecklistPage.
 */
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Event;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Models.Enums;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class ProfilePhotoUploadPageViewModel : SeafarerBaseViewModel
    {
        #region Variables      
        private IMediaService _mediaService;
        private readonly IEventAggregator _eventAggregator;
        private IImageCompressionService _imageCompressionService;
        private IPageDialogService _pageDialogService;
        private readonly ICrewService _crewService;
        /// <summary>
        /// Set to true when a gallery image arrives and back to false once FinalizeCrop has stored
        /// the edited image.
        /// </summary>
        private bool showImageEditor = false;
        /// <summary>
        /// Becomes true only after FinalizeCrop has added an image, so the upload is offered only
        /// when there is something to send.
        /// </summary>
        private bool showSaveButton = false;
        /// <summary>
        /// Holds images ready for upload; FinalizeCrop adds entries marked IsFromScanbot, and
        /// UploadProfilePhoto sends only the first entry.
        /// </summary>
        private ObservableCollection<MediaModel> _byteImageCollection = new ObservableCollection<MediaModel>();
        #endregion


        #region CTOR
        public ProfilePhotoUploadPageViewModel(IExceptionService exService, ISecurityService securityService
            , IImageCompressionService imageCompressionService, INavigationService navigationService
            , IEventAggregator eventAggregator, ITaskService taskService, IMediaService mediaService, ICrewService crewService,IDocumentService documentService
            , IPageDialogService pageDialogService, IAppSettings appSettings, IFileDownloader fileDownloader) : base(exService, securityService, navigationService, eventAggregator)
        {
            _mediaService = mediaService;
            _eventAggregator = eventAggregator;
            _imageCompressionService = imageCompressionService;
            _pageDialogService = pageDialogService;
            _crewService = crewService;
        }
        #endregion

        #region Properties        
        private ImageSource _docImageSource;
        public ImageSource DocImageSource
        {
            get { return _docImageSource; }
            set { SetProperty(ref _docImageSource, value); }
        }

        public bool ShowImageEditor
        {
            get { return showImageEditor; }
            set { SetProperty(ref showImageEditor, value); }
        }

        public bool ShowSaveButton
        {
            get { return showSaveButton; }
            set { SetProperty(ref showSaveButton, value); }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        #endregion

        #region Commands
        private DelegateCommand _galleryCommand;
        public DelegateCommand GalleryCommand =>
            _galleryCommand ?? (_galleryCommand = new DelegateCommand(GalleryAction, () => !Busy).ObservesProperty(() => Busy).ObservesCanExecute(() => AllowNavigation));

        private DelegateCommand<string> _saveImageCommand;
        /// <summary>
        /// Receives the file path that the image editor saved; this command is not gated by Busy.
        /// </summary>
        public DelegateCommand<string> SaveImageCommand => _saveImageCommand ?? (_saveImageCommand = new DelegateCommand<string>((filepath) => FinalizeCrop(filepath)));

        private DelegateCommand _saveProfilePhotoCommand;
        public DelegateCommand SaveProfilePhotoCommand => _saveProfilePhotoCommand ?? (_saveProfilePhotoCommand = new DelegateCommand(async () => await UploadProfilePhoto()));

        private DelegateCommand _closeStatusCommand;
        public DelegateCommand CloseStatusCommand => _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(async () => await CloseStatusCommandAction(), () => !Busy).ObservesProperty(() => Busy));
        #endregion

        #region Page Navigation        
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            List<string> keys = new List<string>() {
                "Free", "UploadProfilePhoto", "ButtonOk", "Undo", "Reset", "Crop", "Back", "Apply", "Save", "Done"
                , "SomeoneToTakePhoto", "TakePhotoInstructionLine1", "TakePhotoInstructionLine2", "TakePhotoInstructionLine3"
                , "GuidelinesPoseandVisuals", "ProfilePhotoGuidelines1", "ProfilePhotoGuidelines2", "ProfilePhotoGuidelines3", "ProfilePhotoGuidelines4"
                , "ProfilePhotoGuidelines5", "ProfilePhotoGuidelines6", "ProfilePhotoGuidelines7" ,"ProfilePhotoGuidelines8", "ProfilePhotoGuidelines9"
                , "ProfilePhotoGuidelines10" , "UploadFromGallery", "Save", "ProfilePhotoUploadedSuccessfully", "ProfilePhotoUploadFailed"

            };
            SetSelectedLanguageByKey(keys);

            // Unsubscribing before subscribing keeps a repeated navigation to this page from
            // registering the handler twice and processing each pick twice.
            _eventAggregator.GetEvent<GalleryUploadEvent>().Unsubscribe(PickDocumentFromGallery);
            _eventAggregator.GetEvent<GalleryUploadEvent>().Subscribe(PickDocumentFromGallery);
        }

        private async void GalleryAction()
        {
            Busy = true;
            // Busy stays true while the gallery is open; the picked images arrive through
            // GalleryUploadEvent, whose handler clears Busy again.
            await _mediaService.OpenGallery(1, false);
            Busy = false;
        }
        #endregion

        #region Methods                
        /// <summary>
        /// Handles the gallery result: it shows a new image in the editor, then stops listening to
        /// further GalleryUploadEvent messages.
        /// </summary>
        private async void PickDocumentFromGallery(List<MediaModel> images)
        {
            //To prevent recursive call on session out
            if (App.IsSessionOut)
                return;

            if (_byteImageCollection == null)
                _byteImageCollection = new ObservableCollection<MediaModel>();

            if (images != null)
            {

                foreach (var item in images)
                {
                    // Only entries not marked IsFromScanbot count as duplicates, and FinalizeCrop
                    // marks all of its entries, so images stored after editing never block a new
                    // pick. When several images arrive, the last non-duplicate one ends up in
                    // DocImageSource.
                    var fileExist = _byteImageCollection.Where(f => f.FileName == item.FileName && !f.IsFromScanbot).FirstOrDefault();
                    if (fileExist == null)
                    {
                        // The factory creates a new MemoryStream each time the image source is
                        // read, so the byte array can be displayed more than once.
                        DocImageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(item.ImageBytes));
                        ShowImageEditor = true;
                    }
                }

                // Runs only when images is non-null, so a null delivery leaves both the
                // subscription and Busy unchanged. After a real delivery, later events are ignored
                // until the page is navigated to again.
                _eventAggregator.GetEvent<GalleryUploadEvent>().Unsubscribe(PickDocumentFromGallery);
                Busy = false;
            }
        }

        /// <summary>
        /// Takes the editor's output file, resizes it, and compresses it when it is still larger
        /// than 150,000 bytes. It then stores the result for upload and switches the view to the
        /// save button.
        /// </summary>
        void FinalizeCrop(string filepath)
        {
            // A blank path does nothing, so the editor stays visible.
            if (!string.IsNullOrWhiteSpace(filepath))
            {
                Busy = false;
                string imagePath = filepath;
                var filepathFileName = System.IO.Path.GetFileName(imagePath);
                var fileInfo = new System.IO.FileInfo(filepathFileName);
                var image = System.IO.File.ReadAllBytes(imagePath);

                DocImageSource = ImageSource.FromFile(imagePath);

                var newImage = image;
                // The resized bytes replace the original for upload; the original byte count is
                // kept in image for the status text.
                newImage = _imageCompressionService.ResizeImage(image, 260, 340);
                Name = "before :" + newImage.Length.ToString();

                if (newImage.Length > 150000)
                {
                    //To decide compression level
                    var compres = (int)(140000.0 / newImage.Length * 100);
                    newImage = _imageCompressionService.CompressImage(newImage, filepath, compres);


                    var compressedSizeText = " first " + newImage.Length.ToString();
                    // The preview switches to the compressed bytes, and MediaModel.FileSource
                    // below takes this source.
                    DocImageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(newImage));
                    // Name shows the chosen percent together with the original and compressed byte
                    // counts.
                    Name = "per " + compres.ToString() + " before :" + image.Length.ToString() + compressedSizeText + "  second :" + newImage.Length.ToString();
                }

                /* Show Upload button, hide image editor */
                _byteImageCollection.Add(new MediaModel()
                {
                    FileName = filepathFileName,
                    FilePath = imagePath,
                    ImageBytes = newImage,
                    FileSource = DocImageSource,
                    IsFromScanbot = true
                });
                ShowImageEditor = false;
                ShowSaveButton = true;
            }
        }
        #endregion

        #region Command Actions 

        /// <summary>
        /// Uploads the first stored image as a base64 string with its file name and extension. It
        /// then sets the status flags and text that the status view binds to.
        /// </summary>
        private async Task UploadProfilePhoto()
        {
            try
            {
                if(App.IsSessionOut)
                    return;
                       
                // When offline it shows an alert and returns before Busy is set, so the commands
                // stay enabled.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.CommonNoInternetConenction, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                Busy = true;
                Result<CrwPicsRequest> picUpload = null;
                CrwPicsRequest crwPics = new CrwPicsRequest();
                // Uses only the first entry, which is the earliest image stored by FinalizeCrop.
                crwPics.FileName = _byteImageCollection.FirstOrDefault().FileName;
                crwPics.Base64Image = Convert.ToBase64String(_byteImageCollection.FirstOrDefault().ImageBytes);
                // Path.GetExtension returns the extension including its dot, for example ".jpg".
                crwPics.FileType = System.IO.Path.GetExtension(crwPics?.FileName);
                // The result reaches picUpload only through the callback. If the callback never
                // runs, picUpload stays null and the failure branch below is taken.
                await InvokeAsync(() => _crewService.UploadCrewProfilePhoto(crwPics, GetCurrentCancellationToken()), result =>
                {
                    picUpload = result;
                }, errorCallback: null);

                if(picUpload != null && picUpload.Success)
                {
                    StatusVisibility = true;
                    SuccessVisibility = true;
                    UpdateFailed = false;
                    StatusText = GetDynamicStringByKey("ProfilePhotoUploadedSuccessfully");      
                }
                else
                {
                    StatusVisibility = true;
                    SuccessVisibility = false;
                    UpdateFailed = true;
                    // A server-supplied error message takes precedence; otherwise the localized
                    // ProfilePhotoUploadFailed text is shown.
                    StatusText = picUpload?.Error?.ErrorMessage != null ? picUpload?.Error?.ErrorMessage : GetDynamicStringByKey("ProfilePhotoUploadFailed"); 
                }
                Busy = false;
            }
            catch (Exception ex)
            {
                // Clearing Busy before reporting the error re-enables the Busy-gated commands.
                Busy = false;
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }


        private async Task CloseStatusCommandAction()
        {
            try
            {
                Busy = true;
                // Busy stays true during navigation so the close command cannot be tapped twice.
                await Navigation.NavigateAsync(PageLibrary.GetPageWithPageRoot("ProfileChecklistPage"));
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            // Runs after both the success and the exception path, so Busy is always cleared.
            Busy = false;
        }
        #endregion
    }


}
