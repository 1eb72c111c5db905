/*
 * Backs a page that lists document and certificate attachments, lets the user filter and sort
 * them, and downloads or opens a chosen file. On navigation, one of three loaders fetches
 * attachments into a static master list: by comma-separated ids from a notification, by service
 * id, or the user's own documents. The filter and sort option lists are then built from that list.
 * Every filter or sort change rebuilds the bound MyDocumentsList from the master list. Both tap
 * commands share one download routine that saves the stream, records the download date through the
 * crew service, stores the local path in a setting keyed by attachment id, and opens the file
 * through OpenFile.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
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
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class DocumentAndCertPageViewModel : SeafarerBaseViewModel
    {
        #region Declarations

        ICrewService? _crewService;
        IPageDialogService? _dialogService;
        IFileDownloader? _downloadService;
        ISettingService? _settingService;
        /// <summary>
        /// Master list from the last load. It is static, so every instance of this view model
        /// shares it. Each loader clears it before fetching, and UpdateList always filters and
        /// sorts from it rather than from MyDocumentsList.
        /// </summary>
        static List<AttachmentDetail>? ActualMyDocumentList;
        /// <summary>
        /// The displayed list, replaced as a whole on every update rather than edited in place.
        /// </summary>
        ObservableCollection<AttachmentDetail> _myDocumentsList;
        /// <summary>
        /// Stream set by the download callback; DownloadDocument disposes it once the file has been
        /// saved.
        /// </summary>
        Stream? _downloadedFile = null;
        private bool IsFromNotificationMessage = false;

        DelegateCommand? _closeStatusCommand;
        /// <summary>
        /// Extension of the last requested file, kept so CloseStatusCommandAction can pick a MIME
        /// type.
        /// </summary>
        string? _documentExtension;
        DelegateCommand<AttachmentDetail>? _downloadCommand;
        DelegateCommand<AttachmentDetail>? _viewDownloadCommand;

        public ObservableCollection<AttachmentDetail> MyDocumentsList
        {
            get { return _myDocumentsList; }
            set { SetProperty(ref _myDocumentsList, value); }
        }

        public Stream DownloadedFile
        {
            get
            {
                return _downloadedFile!;
            }
            set
            {
                SetProperty(ref _downloadedFile, value);
            }
        }

        #region DelegateCommand
        /// <summary>
        /// Commands are created on first access and cached. The close command can run only while
        /// not Busy, and ObservesProperty re-evaluates that whenever Busy changes. The tap commands
        /// pass the tapped item on and assume it is non-null. DownloadTapCommand asks before
        /// opening the file; ViewDownloadTapCommand opens it straight away.
        /// </summary>
        public DelegateCommand CloseStatusCommand => _closeStatusCommand ??= new DelegateCommand(CloseStatusCommandAction, () => !Busy).ObservesProperty(() => Busy);
        public DelegateCommand<AttachmentDetail> DownloadTapCommand => _downloadCommand ??= new DelegateCommand<AttachmentDetail>((x) => DownloadDocument(x!, true));
        public DelegateCommand<AttachmentDetail> ViewDownloadTapCommand => _viewDownloadCommand ??= new DelegateCommand<AttachmentDetail>((x) => DownloadDocument(x!, false));
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Stores the services and hooks the base filter and sort events, so either choice rebuilds
        /// the list. A failure here is reported through the exception service rather than thrown.
        /// </summary>
        public DocumentAndCertPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator, ICrewService crewService, IPageDialogService pageDialogService, ISettingService setting, IFileDownloader downloadService) : base(exService, securityService, navigationService, eventAggregator)
        {
            try
            {
                _crewService = crewService;
                _dialogService = pageDialogService;
                _settingService = setting;
                _downloadService = downloadService;
                FilterSelected += DocumentAndCertPageViewModel_FilterSelected;
                SortSelected += DocumentAndCertPageViewModel_SortSelected;
            }
            catch (Exception ex)
            {
                Exception.Error(GetType().Name, ex);
            }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Loads the localized strings for the listed keys, then picks one loader. If both the
        /// notification key and an Id key are present, those attachments are loaded, with Id split
        /// on commas ("12,15" gives ["12","15"]). Otherwise a ServiceId loads that service's
        /// attachments, and failing that the user's own documents are loaded. Filter options are
        /// built last because they come from the list the loader filled.
        /// </summary>
        public async override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            var Keys = new List<string>() { "Filterby", "ButtonOk", "CancelText", "Orderby", "Attachments", "Download", "View", "Error", "DownloadError", "No", "Yes", "ViewDocumentQuestion", "DownloadSuccessfull" };
            SetSelectedLanguageByKey(Keys);
            if (parameters.ContainsKey("IsFromNotificationMessage"))
            {
                IsFromNotificationMessage = parameters.GetValue<bool>("IsFromNotificationMessage");
            }
            if (parameters.ContainsKey(NavigationParams.NotificationMessage) && parameters.ContainsKey("Id"))
            {
                await GetAttactmentDetailsById(parameters["Id"].ToString()!.Split(','));
            }
            else if (parameters.ContainsKey(NavigationParams.ServiceId))
            {
                await GetServiceAttactmentDetails(parameters[NavigationParams.ServiceId].ToString()!);
            }
            else
                await GetMyDocumentsDetails();
            SetFilterAndSortOption();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sort options are fixed at name A-Z, name Z-A and issue date. Filter options are the
        /// distinct ATS_DESC values in load order, with the all-attachments entry at index 0, so
        /// descriptions [Visa, Passport, Visa] give [All, Visa, Passport]. With no master list,
        /// FilterOptionList becomes null.
        /// </summary>
        private void SetFilterAndSortOption()
        {
            SortOptionList = new List<string> { SeafarerResources.AttachmentTypeNameAtoZ, SeafarerResources.AttachmentTypeZtoA, SeafarerResources.IssueDateWithDcapital };
            List<string>? filterList = ActualMyDocumentList?.Select(x => x.ATS_DESC).Distinct().ToList();
            filterList?.Insert(0, SeafarerResources.AllAttachment);
            FilterOptionList = filterList != null ? new List<string>(filterList) : null;
        }

        /// <summary>
        /// Rebuilds the displayed list from the master list. It filters by exact ATS_DESC match
        /// unless no filter or the all-attachments entry is chosen. It then sorts by ATS_DESC
        /// descending for Z-A, by ATD_CreatedOn ascending for issue date, and by ATS_DESC ascending
        /// in every other case. It relies on the master list having been loaded.
        /// </summary>
        private void UpdateList()
        {
            List<AttachmentDetail>? documents = null;
            if (SelectedFilterOption.IsNotNullOrWhiteSpace() && SelectedFilterOption != SeafarerResources.AllAttachment)
            {
                documents = ActualMyDocumentList?.Where(x => x.ATS_DESC.Equals(SelectedFilterOption)).ToList();
            }
            else
            {
                documents = ActualMyDocumentList?.ToList();
            }
            if (SelectedSortOption.IsNotNullOrWhiteSpace())
            {
                if (SelectedSortOption.Equals(SeafarerResources.AttachmentTypeZtoA))
                {
                    MyDocumentsList = new ObservableCollection<AttachmentDetail>(documents!.OrderByDescending(x => x.ATS_DESC)!);
                }
                else if (SelectedSortOption.Equals(SeafarerResources.IssueDateWithDcapital))
                {
                    MyDocumentsList = new ObservableCollection<AttachmentDetail>(documents!.OrderBy(x => x.ATD_CreatedOn)!);
                }
                else
                {
                    MyDocumentsList = new ObservableCollection<AttachmentDetail>(documents!.OrderBy(x => x.ATS_DESC)!);
                }
            }
            else
            {
                MyDocumentsList = new ObservableCollection<AttachmentDetail>(documents!.OrderBy(x => x.ATS_DESC)!);
            }
        }

        /// <summary>
        /// function to get attachment detail api response
        /// </summary>
        /// <returns></returns>
        private async Task<bool> GetServiceAttactmentDetails(string serviceId)
        {
            try
            {
                Busy = true;
                if (!IsConnectionEnabled)
                    return false;
                // The result reaches ActualMyDocumentList only through the callback, so the static
                // list is cleared first and a failed call shows no documents of an earlier load.
                // The method returns false when offline or when documents were loaded, and true
                // when the call came back empty or threw.
                ActualMyDocumentList = null;
                // The master list is assigned only inside the result callback, so it stays null if
                // that callback does not run.
                await InvokeAsync(() => _crewService!.GetServiceAttachmentDetailAsync(serviceId, GetCurrentCancellationToken()), ((List<AttachmentDetail> result) => ActualMyDocumentList = result));
                if (ActualMyDocumentList != null && ActualMyDocumentList.Count > 0)
                {
                    if (ActualMyDocumentList.Count > 0)
                    {
                        // The list is first shown unsorted; then the sort is reset to A-Z and
                        // UpdateList replaces it, keeping whatever filter was already selected.
                        MyDocumentsList = new ObservableCollection<AttachmentDetail>(ActualMyDocumentList!);
                        SelectedSortOption = SeafarerResources.AttachmentTypeNameAtoZ;
                        UpdateList();
                        return false;
                    }
                    else
                        return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                // IsPopUpDisplayed is held true only while the error is being reported.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
                Busy = false;
                return true;
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Same flow as the service loader, but fetches attachments for an array of ids. It also
        /// returns false for a null id array, and like the others returns true when nothing came
        /// back or the call threw.
        /// </summary>
        private async Task<bool> GetAttactmentDetailsById(string[] Id)
        {
            try
            {
                Busy = true;
                if (!IsConnectionEnabled)
                    return false;
                if (Id == null)
                    return false;

                ActualMyDocumentList = null;
                await InvokeAsync(() => _crewService!.GetAttactmentDetailsById(Id, GetCurrentCancellationToken()), ((List<AttachmentDetail> result) => ActualMyDocumentList = result));
                if (ActualMyDocumentList != null && ActualMyDocumentList.Count > 0)
                {
                    if (ActualMyDocumentList.Count > 0)
                    {
                        MyDocumentsList = new ObservableCollection<AttachmentDetail>(ActualMyDocumentList!);
                        SelectedSortOption = SeafarerResources.AttachmentTypeNameAtoZ;
                        UpdateList();
                        return false;
                    }
                    else
                        return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
                Busy = false;
                return true;
            }
            finally
            {
                Busy = false;
            }
        }


        /// <summary>
        /// Both base events rebuild the displayed list from the master list using the current
        /// filter and sort choices.
        /// </summary>
        private void DocumentAndCertPageViewModel_SortSelected()
        {
            UpdateList();
        }

        private void DocumentAndCertPageViewModel_FilterSelected()
        {
            UpdateList();
        }

        /// <summary>
        /// function to get attachment detail api response
        /// </summary>
        /// <returns></returns>
        private async Task<bool> GetMyDocumentsDetails()
        {
            try
            {
                Busy = true;
                if (!IsConnectionEnabled)
                    return false;
                ActualMyDocumentList = null;
                await InvokeAsync(() => _crewService!.GetAttachmentDetailAsync(GetCurrentCancellationToken()), ((List<AttachmentDetail> result) => ActualMyDocumentList = result));
                if (ActualMyDocumentList != null && ActualMyDocumentList.Count > 0)
                {
                    if (ActualMyDocumentList.Count > 0)
                    {
                        MyDocumentsList = new ObservableCollection<AttachmentDetail>(ActualMyDocumentList!);
                        SelectedSortOption = SeafarerResources.AttachmentTypeNameAtoZ;
                        UpdateList();
                        return false;
                    }
                    else
                        return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
                Busy = false;
                return true;
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Shared by both tap commands: with isDownload true it asks after saving whether to open
        /// the file, with false it opens it without asking. The steps run in order: connectivity,
        /// platform permission, download stream, save to device, record download date, remember
        /// local path, then open. Errors inside the body end in the catch, and Busy is cleared in
        /// finally.
        /// </summary>
        private async void DownloadDocument(AttachmentDetail myDocuments, bool isDownload)
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService!.DisplayAlertAsync(SeafarerResources.Error, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "Information");
                    IsPopUpDisplayed = false;
                    return;
                }

                // Android asks for storage access and iOS for photos access, each only when not
                // already granted.
                if (Device.RuntimePlatform == "Android")
                {
                    var storagePermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    if (storagePermission != PermissionStatus.Granted)
                    {
                        await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    }
                }


                if (Device.RuntimePlatform == "iOS")
                {
                    var photosPermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Photos);
                    if (photosPermission != PermissionStatus.Granted)
                    {
                        await CrossPermissions.Current.RequestPermissionsAsync(Permission.Photos);
                    }
                }

                Busy = true;
                // An attachment with no ETT_ID cannot be fetched, so the user gets the download
                // error alert instead.
                if (myDocuments.ETT_ID != null)
                {
                    // The extension is saved before the download so CloseStatusCommandAction can
                    // use it later.
                    _documentExtension = Path.GetExtension(myDocuments.ETT_FileName);
                    await InvokeAsync(() => _crewService!.DownloadAttachment(GetCurrentCancellationToken(), myDocuments.ETT_ID, AppName, AppVersionString!, GetDeviceInfo(), GetIP(), GetDeviceOS()), ((Stream result) => DownloadedFile = result));
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _dialogService!.DisplayAlertAsync(GetDynamicStringByKey("Error"), GetDynamicStringByKey("DownloadError"), "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                if (DownloadedFile != null)
                {
                    // The using block disposes the downloaded stream once the file has been
                    // written.
                    using (Stream fileToProcess = DownloadedFile!)
                    {
                        Busy = true;
                        // The file is saved under the description plus the original extension, so
                        // ETT_Desc "Passport" with ETT_FileName "scan.pdf" gives "Passport.pdf".
                        // An empty or blank returned path means the save failed.
                        string filedownloaded = await _downloadService!.DownloadFile(fileToProcess, myDocuments.ETT_Desc + Path.GetExtension(myDocuments.ETT_FileName), Path.GetExtension(myDocuments.ETT_FileName));
                        Busy = false;
                        if (!string.IsNullOrWhiteSpace(filedownloaded))
                        {
                            UpdateFailed = false;
                            bool status = false;
                            myDocuments.FilePath = filedownloaded;
                            // The first download fills ATD_DownloadBySF and later ones fill only
                            // ATD_LastDownloadBySF, so the first date is kept.
                            if (myDocuments.ATD_DownloadBySF == null)
                            {
                                myDocuments.ATD_DownloadBySF = DateTime.Now;
                            }
                            else
                            {
                                myDocuments.ATD_LastDownloadBySF = DateTime.Now;
                            }
                            await InvokeAsync(() => _crewService!.UpdateAttachmentDownloadDate(myDocuments, GetCurrentCancellationToken()), (result) =>
                            {
                                status = result;
                            });
                            // If the update was not confirmed, both download dates are cleared on
                            // the local item.
                            if (!status)
                            {
                                myDocuments.ATD_DownloadBySF = null;
                                myDocuments.ATD_LastDownloadBySF = null;
                            }

                            // The saved path is stored in a setting named by ATD_ID, added the
                            // first time and updated afterwards. OpenFile reads the path back from
                            // this setting, so this must finish before it runs.
                            var appsetting = await _settingService!.GetSetting(myDocuments.ATD_ID);

                            if (appsetting == null)
                            {
                                await _settingService.AddSetting(new AppSetting() { SettingName = myDocuments.ATD_ID, SettingValue = myDocuments.FilePath });
                            }
                            else
                            {
                                appsetting.SettingValue = myDocuments.FilePath;
                                await _settingService.UpdateSetting(appsetting);
                            }

                            bool value = false;

                            if (isDownload)
                            {
                                value = await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("DownloadSuccessfull"), GetDynamicStringByKey("ViewDocumentQuestion"),
                                        GetDynamicStringByKey("Yes"), GetDynamicStringByKey("No"));
                            }
                            else
                            {
                                value = true;
                            }

                            if (value)
                            {
                                OpenFile(myDocuments);
                            }
                        }
                        else
                        {
                            // The status banner is shown in its failure state, and the message
                            // distinguishes a failed save from a missing stream below.
                            StatusVisibility = true;
                            SuccessVisibility = false;
                            UpdateFailed = true;
                            StatusText = SeafarerResources.DownloadFailure;
                        }
                    }
                }
                else
                {
                    StatusVisibility = true;
                    SuccessVisibility = false;
                    UpdateFailed = true;
                    StatusText = SeafarerResources.DownloadFileUnavailable;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Reads the file path back from the setting keyed by ATD_ID and stamps ATD_ReadBySF with
        /// the current time. It sends the item through the crew service, then opens the file with
        /// the MIME type derived from the path's extension.
        /// </summary>
        private async void OpenFile(AttachmentDetail filedownloaded)
        {
            var filepath = (await _settingService!.GetSetting(filedownloaded.ATD_ID)).SettingValue;
            filedownloaded.ATD_ReadBySF = DateTime.Now;
            bool status = false;
            await InvokeAsync(() => _crewService!.UpdateAttachmentReadDate(filedownloaded, GetCurrentCancellationToken()), (result) =>
            {
                status = result;
            });
            string mimeType = string.Empty;
            mimeType = FileExtensionString.GetMimeTypeForExtension(Path.GetExtension(filepath));
            _downloadService!.ShowMediaFile(filepath, mimeType);
        }

        /// <summary>
        /// Hides the status banner. When SuccessVisibility is set, it opens media with an empty
        /// path and the MIME type of the last requested extension. Busy is cleared after the try,
        /// so it is reset whether or not that step threw.
        /// </summary>
        private void CloseStatusCommandAction()
        {
            try
            {
                Busy = true;
                StatusVisibility = false;
                if (SuccessVisibility)
                {
                    string mimeType = string.Empty;
                    mimeType = FileExtensionString.GetMimeTypeForExtension(_documentExtension!);
                    _downloadService!.ShowMediaFile(string.Empty, mimeType);
                }
            }
            catch (Exception e)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, e);
                IsPopUpDisplayed = false;
            }
            Busy = false;
            return;
        }

        #endregion
    }
}
