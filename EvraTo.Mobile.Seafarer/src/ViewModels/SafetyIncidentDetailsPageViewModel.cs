/*
 * Shows one safety incident received under the "Incident" navigation parameter. It derives from
 * that incident whether the cancel option and the violated-rules list are shown. Cancelling asks
 * for confirmation, sends the Base64-encoded incident id to the security service, and reports the
 * result through the base status properties; CloseStatusCommand then hides the status and leaves
 * the page. Viewing the attachment checks connectivity and platform permissions. It then fetches
 * the stream from the crew service, saves it with the file downloader and opens the saved file by
 * its MIME type. Busy disables all three commands while one of these runs.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Utility;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class SafetyIncidentDetailsPageViewModel : SeafarerBaseViewModel
    {
        #region private Members
        private readonly ISecurityService _securityService;
        private readonly IPageDialogService _dialogService;
        private readonly IFileDownloader _downloadService;
        private readonly ICrewService _crewService;
        private SafetyIncident _safetyIncident;
        private Stream _downloadedFile;
        private bool _showCancelSafetyIncident;
        private string _operationType;
        private string _observationDescription;
        private int _vrulesListHeight;
        private bool _showVRules;
        private string _seafarerName;
        private DelegateCommand _viewAttachmentTap;
        private DelegateCommand _cancelSafetyIncidentTappedCommand;
        private DelegateCommand _closeStatusCommand;
        #endregion

        #region BINDABLE PROPERTIES
        public SafetyIncident SafetyIncident
        {
            get => _safetyIncident;
            set => SetProperty(ref _safetyIncident, value);
        }
        public Stream DownloadedFile
        {
            get => _downloadedFile;
            set => SetProperty(ref _downloadedFile, value);
        }
        public bool ShowCancelSafetyIncident
        {
            get => _showCancelSafetyIncident;
            set => SetProperty(ref _showCancelSafetyIncident, value);
        }
        public string OperationType
        {
            get => _operationType;
            set => SetProperty(ref _operationType, value);
        }
        public string ObservationDescription
        {
            get => _observationDescription;
            set => SetProperty(ref _observationDescription, value);
        }
        public int VrulesListHeight
        {
            get => _vrulesListHeight;
            set => SetProperty(ref _vrulesListHeight, value);
        }
        public bool ShowVRules
        {
            get => _showVRules;
            set => SetProperty(ref _showVRules, value);
        }
        public string SeafarerName
        {
            get => _seafarerName;
            set => SetProperty(ref _seafarerName, value);
        }
        /// <summary>
        /// Passes isDownload false, so a saved file opens without a prompt. With no attachment, the
        /// id is null and DownloadFile shows its download error before any request.
        /// </summary>
        public DelegateCommand ViewAttachmentTap => _viewAttachmentTap ?? (_viewAttachmentTap = new DelegateCommand(async () => await DownloadFile(false, SafetyIncident?.Attachment?.Id), () => !Busy).ObservesProperty(() => Busy));
        public DelegateCommand CancelSafetyIncidentTappedCommand => _cancelSafetyIncidentTappedCommand ?? (_cancelSafetyIncidentTappedCommand = new DelegateCommand(async () => await CancelSafetyIncident(), () => !Busy).ObservesProperty(() => Busy));
        public DelegateCommand CloseStatusCommand => _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(async () => await CloseStatusCommandAction(), () => !Busy).ObservesProperty(() => Busy));
        #endregion

        #region Constructor
        public SafetyIncidentDetailsPageViewModel
           (
           IExceptionService exService,
           ISecurityService securityService,
           INavigationService navigationService,
           IEventAggregator eventAggregator,
           IFileDownloader downloadService,
           ICrewService crewService,
           IPageDialogService dialogService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _securityService = securityService;
            _dialogService = dialogService;
            _crewService = crewService;
            _downloadService = downloadService;
        }
        #endregion

        #region Command Impl
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            // set any relevant properties (used both at construction and when resuming an existing instance of the view model)
            base.OnNavigatingTo(parameters);
            List<string> keys = new List<string>()
            {
                "ReportedSafetyObservationDetail",
                "Location",
                "Type",
                "ObservationDate",
                "ReviewedBy",
                "WorkStopped",
                "PotentialConsequence",
                "Observation",
                "Action",
                "Help",
                "SelectedCategoryForObservation",
                "View",
                "ViolatedVRules",
                "CancelText"
            };
            SetSelectedLanguageByKey(keys);

            try
            {
                // Without an Incident parameter, the incident, flags and name keep whatever values
                // they already had.
                if (parameters.ContainsKey("Incident"))
                {
                    SafetyIncident = parameters.GetValue<SafetyIncident>("Incident");
                    // The comparison is case-insensitive: a status named "Original Report" shows
                    // the cancel option, and a null status or name hides it.
                    ShowCancelSafetyIncident = SafetyIncident?.Status?.Name?.ToLower() == "original report";
                    ShowVRules = SafetyIncident?.Rules != null && SafetyIncident?.Rules.Count > 0;
                    // Each rule gets 100 units of list height: 3 rules give 300, and a null or
                    // empty list gives 0 and hides the list.
                    VrulesListHeight = SafetyIncident?.Rules == null || SafetyIncident?.Rules.Count <= 0 ? 0 : SafetyIncident.Rules.Count * 100;

                    // Only read when an incident was passed; a stored value that is not a string
                    // yields a null name through the as cast.
                    if (Application.Current.Properties.ContainsKey("FullName"))
                        SeafarerName = Application.Current.Properties["FullName"] as string;
                }

            }
            catch (Exception ex)
            {

            }
        }
        public async Task CancelSafetyIncident()
        {
            try
            {
                // Answering No closes the prompt and changes nothing.
                var result = await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "Are you sure you want to cancel this Safety Observation", "Yes", "No");
                if (result)
                {
                    bool res = false;
                    Dictionary<string, object> Params = new Dictionary<string, object>
                {
                    { "EncodedId", Convert.ToBase64String(Encoding.UTF8.GetBytes(SafetyIncident.Id)) }
                };
                    // The service result is captured into res; the success status below is shown
                    // only when it is true. Exceptions are swallowed silently.
                    await InvokeAsync(() => _securityService.CancelSafetyIncident(Params, GetCurrentCancellationToken()), (data) => { res = data; });
                    // The four status properties report the outcome, with the success text when
                    // res is true and the failure text otherwise.
                    StatusVisibility = true;
                    SuccessVisibility = res;
                    UpdateFailed = !res;
                    StatusText = res ? "Canceled Reported Safety observation" : "Could not cancel Reported Safety observation";
                }
            }
            catch (Exception ex)
            {

            }
        }
        private async Task CloseStatusCommandAction()
        {
            try
            {
                // Busy is cleared before navigating, so the commands become usable again even when
                // GoBackAsync throws. The line after the catch clears it once more.
                Busy = false;
                StatusVisibility = false;
                await Navigation.GoBackAsync();
            }
            catch (Exception exception)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, exception);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }
        #endregion
        #region privatemethod
        private async Task DownloadFile(bool isDownload, string id)
        {
            try
            {
                // Without a data connection, the user is told so and nothing is fetched or saved.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "Information");
                    IsPopUpDisplayed = false;
                    return;
                }

                // Storage permission on Android and photos permission on iOS are requested only
                // when not already granted.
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
                // Busy stays true until the finally block clears it, however the method ends.
                Busy = true;

                // The check reads the incident's attachment rather than the id argument, so a
                // missing attachment shows the download error and makes no request.
                if (SafetyIncident?.Attachment != null)
                {
                    // The stream returned by the crew service is stored in DownloadedFile and
                    // tested just below.
                    await InvokeAsync(() => _crewService.DownloadAttachment(GetCurrentCancellationToken(), id, AppName, AppVersionString, GetDeviceInfo(), GetIP(), GetDeviceOS()), (result) => DownloadedFile = result);
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.DownloadError, "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                if (DownloadedFile != null)
                {
                    // The using block disposes the downloaded stream once the file downloader has
                    // finished with it.
                    using (Stream fileToProcess = DownloadedFile)
                    {
                        Busy = true;
                        // Name and extension come from the attachment, so "report.pdf" passes
                        // ".pdf". A blank returned path counts as a failed save.
                        string filedownloaded = await _downloadService.DownloadFile(fileToProcess, SafetyIncident?.Attachment.Filename, Path.GetExtension(SafetyIncident?.Attachment.Filename));
                        Busy = false;
                        if (!string.IsNullOrWhiteSpace(filedownloaded))
                        {
                            bool value = false;

                            // Only a true isDownload asks before opening; otherwise the saved file
                            // opens at once.
                            if (isDownload)
                            {
                                value = await _dialogService.DisplayAlertAsync(SeafarerResources.DownloadSuccessfull, SeafarerResources.ViewDocumentQuestion, SeafarerResources.Yes, SeafarerResources.No);
                            }
                            else
                            {
                                value = true;
                            }

                            if (value)
                            {
                                OpenFile(filedownloaded);
                            }
                        }
                        else
                        {
                            // A failed save and a missing stream both show the failure status and
                            // differ only in StatusText.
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
            catch (Exception exception)
            {
                // IsPopUpDisplayed is true only while Exception.Error handles the failure.
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, exception);
                IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
            }
        }
        /// <summary>
        /// The MIME type comes from the saved path's extension, and the path and type go to the
        /// file downloader for display.
        /// </summary>
        private void OpenFile(string filepath)
        {
            string fileType = string.Empty;
            fileType = FileExtensionString.GetMimeTypeForExtension(Path.GetExtension(filepath));
            _downloadService.ShowMediaFile(filepath, fileType);
        }
        #endregion
    }
}
