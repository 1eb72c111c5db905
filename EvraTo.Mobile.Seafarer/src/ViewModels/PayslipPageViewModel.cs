/*
 * Lists payslips and lets each one be downloaded to the device or sent by e-mail. On navigation it
 * reads an optional comma-separated "Id" parameter, fetches all payslips through the crew service,
 * and keeps either all of them or only those whose ETTId is in that list. The download and e-mail
 * commands take a PayslipDetail, check data connectivity, call the crew service and report the
 * outcome through the status fields inherited from the base view model (StatusVisibility,
 * SuccessVisibility, UpdateFailed, StatusText), which CloseStatusCommand hides again. Busy is
 * raised during each operation, and all three commands observe it so they are disabled while it is
 * true.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class PayslipPageViewModel : SeafarerBaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        private readonly IFileDownloader _downloader;
        private readonly ICrewService _crewService;
        private readonly IDocumentService _documentService;
        private readonly ISettingService _settingService;

        /// <summary>
        /// Replaced as a whole on each load rather than changed in place, so SetProperty raises one
        /// change notification per load.
        /// </summary>
        private List<PayslipDetail> _payslips;
        /// <summary>
        /// Ids parsed from the "Id" navigation parameter, where null means no filter. It is
        /// reassigned only when that parameter is present, so a list from an earlier navigation
        /// stays in force otherwise.
        /// </summary>
        private List<string> _idList;
        private bool _payslipNotAvailable;
        private DelegateCommand<PayslipDetail> _downloadTapCommand;
        private DelegateCommand _closeStatusCommand;
        /// <summary>
        /// Starts as "pdf" and is then overwritten by the extension of the downloaded payslip's
        /// file name, which Path.GetExtension returns with its leading dot; DownloadDocument uses
        /// it to choose the MIME type.
        /// </summary>
        private string _documentExtension;
        /// <summary>
        /// Used by both download and e-mail; each one sets it before use, in a different format.
        /// </summary>
        private string _documentFileName;
        private DelegateCommand<PayslipDetail> _emailTapCommand;

        public List<PayslipDetail> Payslips
        {
            get => _payslips;
            set => SetProperty(ref _payslips, value);
        }
        public bool PayslipNotAvailable
        {
            get => _payslipNotAvailable;
            set => SetProperty(ref _payslipNotAvailable, value);
        }
        /// <summary>
        /// Each command is created once, on first access; ObservesProperty raises CanExecuteChanged
        /// whenever Busy changes, so every button disables during any operation.
        /// </summary>
        public DelegateCommand CloseStatusCommand => _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(CloseStatusCommandAction, () => !Busy).ObservesProperty(() => Busy));
        /// <summary>
        /// The parameter check means a binding that passes null leaves the command disabled.
        /// </summary>
        public DelegateCommand<PayslipDetail> DownloadTapCommand => _downloadTapCommand ?? (_downloadTapCommand = new DelegateCommand<PayslipDetail>(DownloadDocument, obj => !Busy && obj != null).ObservesProperty(() => Busy));
        public DelegateCommand<PayslipDetail> EmailTapCommand => _emailTapCommand ?? (_emailTapCommand = new DelegateCommand<PayslipDetail>(EmailDocument, obj => !Busy && obj != null).ObservesProperty(() => Busy));

        public PayslipPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator, ICrewService crewService, IPageDialogService pageDialogService, IFileDownloader downloadService, IDocumentService documentService, ISettingService settingService)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _crewService = crewService;
            _dialogService = pageDialogService;
            _documentService = documentService;
            _downloader = downloadService;
            _documentExtension = "pdf";
            _settingService = settingService;
        }

        public async override void OnNavigatedTo(NavigationParameters parameters)
        {
            List<string> keys = new List<string> { "Payslip", "NoPayslipMessage" };
            SetSelectedLanguageByKey(keys);
            base.OnNavigatedTo(parameters);
            if (parameters.ContainsKey("Id"))
            {
                String id = parameters["Id"] as string;
                _idList = new List<string>();
                // Splitting "12,15" gives "12" and "15". Entries are not trimmed, so "12, 15"
                // yields " 15", which matches no ETTId exactly.
                _idList = id.Split(',').ToList<string>();
            }
            // OnNavigatedTo is async void, so navigation returns before the payslips arrive;
            // errors are handled inside GetSeafarerPayslipDetail.
            await GetSeafarerPayslipDetail();
        }

        /// <summary>
        /// Hides the status panel. The panel follows an e-mailed payslip, so no file is opened.
        /// </summary>
        private void CloseStatusCommandAction()
        {
            try
            {
                Busy = true;
                StatusVisibility = false;
            }
            catch (Exception e)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, e, true);
                IsPopUpDisplayed = false;
            }
            // Busy is reset after the try/catch, so it clears whether or not hiding the panel
            // threw.
            Busy = false;
        }

        private async Task NavigateToPdfViewer(string pdfFilePath)
        {
            try
            {
                // When the session has ended nothing is opened, and the finally block still clears
                // Busy.
                if (App.IsSessionOut)
                    return;
                Busy = true;
                NavigationParameters navigationParameters = new NavigationParameters();
                // PdfViewerPageViewModel.OnNavigatedTo reads this key and imports the file it
                // names.
                navigationParameters.Add("PdfFilePath", pdfFilePath);
                await Navigation.NavigateAsync("PdfViewerPage", navigationParameters);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Fetches the payslip file from the crew service, saves it through the file downloader and
        /// offers to open it; a failed save or a missing file is reported through the status panel.
        /// </summary>
        private async void DownloadDocument(PayslipDetail payslip)
        {
            try
            {
                // This check runs before any permission prompt or service call, and a missing
                // connection ends the method after an alert.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "Information");
                    IsPopUpDisplayed = false;
                    return;
                }
                // Permission is requested only when it is not already granted, and the method
                // carries on whatever the user answers.
                if (Device.RuntimePlatform == Device.Android)
                {
                    var storagePermission = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
                    if (storagePermission != PermissionStatus.Granted)
                    {
                        await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                    }
                }
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var photosPermission = await CrossPermissions.Current.CheckPermissionStatusAsync<PhotosPermission>();
                    if (photosPermission != PermissionStatus.Granted)
                    {
                        await CrossPermissions.Current.RequestPermissionAsync<PhotosPermission>();
                    }
                }

                Busy = true;
                Stream DownloadedFile = null;
                // A payslip without an ETTId cannot be fetched: the alert is shown, DownloadedFile
                // stays null, and the else branch below also shows the unavailable status.
                if (payslip.ETTId != null)
                {
                    _documentExtension = Path.GetExtension(payslip.ETT_FileName);
                    // InvokeAsync runs the service call and passes its result to the callback,
                    // which is the only place DownloadedFile is assigned.
                    await InvokeAsync(() => _crewService.DownloadPayslip(payslip.ETTId, GetCurrentCancellationToken(), AppName, AppVersionString, GetDeviceInfo(), GetIP(), GetDeviceOS()), result => { DownloadedFile = result; });
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.DownloadError, "OK");
                    IsPopUpDisplayed = false;
                }
                if (DownloadedFile != null)
                {
                    // The using block disposes the service stream after the downloader has written
                    // it.
                    using (Stream fileToProcess = DownloadedFile)
                    {
                        // An EndDate in March gives "Payslip_March_" followed by its four-digit
                        // year, with the month name in the current culture; without an EndDate,
                        // ETTDesc is used. The ETT_FileName extension, such as .pdf, is appended
                        // when saving.
                        _documentFileName = payslip.EndDate != null ? string.Format("Payslip_{0:MMMM}_{0:yyyy}", payslip.EndDate) : payslip.ETTDesc;
                        Busy = true;
                        // DownloadFile returns the saved path, and a null or blank result is
                        // treated as a failed write.
                        string filedownloaded = await _downloader.DownloadFile(fileToProcess, _documentFileName + Path.GetExtension(payslip.ETT_FileName), Path.GetExtension(payslip.ETT_FileName));
                        // Clearing Busy here enables the commands again while the prompt below is
                        // open.
                        Busy = false;

                        if (!string.IsNullOrWhiteSpace(filedownloaded))
                        {
                            UpdateFailed = false;
                            var response = await _dialogService.DisplayAlertAsync(SeafarerResources.DownloadSuccessfull, "Would you like to view the document", "Yes", "No");
                            if (response)
                            {
                                string mimeType = string.Empty;
                                // The MIME type comes from _documentExtension set above, which is
                                // the ETT_FileName extension including its dot.
                                mimeType = FileExtensionString.GetMimeTypeForExtension(_documentExtension);
                                _downloader.ShowMediaFile(filedownloaded, mimeType);
                            }
                        }
                        else
                        {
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
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Sends a payslip to the address stored in the latest user's settings once the user
        /// confirms it. Success starts false and is set only from the service result, so a
        /// cancelled prompt, a missing setting or a missing ETTId all end in the failure status.
        /// </summary>
        private async void EmailDocument(PayslipDetail payslip)
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "Information");
                    IsPopUpDisplayed = false;
                    return;
                }
                Busy = true;
                bool Success = false;
                if (payslip.ETTId != null)
                {
                    var email = await _settingService.GetSettingForLatestUser();
                    // Here the extension is part of the formatted name, for example
                    // "Payslip_March_" plus the year plus ".pdf", while the ETTDesc fallback gets
                    // no extension.
                    _documentFileName = payslip.EndDate != null ? string.Format("Payslip_{0:MMMM}_{0:yyyy}{1}", payslip.EndDate, Path.GetExtension(payslip.ETT_FileName)) : payslip.ETTDesc;
                    if (email != null)
                    {
                        var response = await _dialogService.DisplayAlertAsync("Email Request", string.Format("Payslip will be sent to your registered email only:\n {0} ", email.SettingValue), "Ok", "Cancel");

                        if (response)
                        {
                            // The request carries the same address that was shown in the prompt,
                            // so the address the user confirmed is the one the service receives.
                            var emailPayslip = new EmailPayslipDetail { ETTId = payslip.ETTId, EndDate = payslip.EndDate, Email = email.SettingValue, Filename = _documentFileName };
                            await InvokeAsync(() => _crewService.EmailPayslip(emailPayslip, GetCurrentCancellationToken()), result => { Success = result; });
                        }
                    }
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.EmailSentFailed, "OK");
                    IsPopUpDisplayed = false;
                }
                if (Success)
                {
                    StatusVisibility = true;
                    SuccessVisibility = true;
                    UpdateFailed = false;
                    StatusText = SeafarerResources.EmailSentSuccessfully;
                }
                else
                {
                    StatusVisibility = true;
                    SuccessVisibility = false;
                    UpdateFailed = true;
                    StatusText = SeafarerResources.EmailSentFailed;

                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
            }
        }
        /// <summary>
        /// Loads every payslip from the crew service and narrows the list to _idList when one
        /// exists. It returns false when IsConnectionEnabled is false or an exception occurs, and
        /// true otherwise; OnNavigatedTo does not use the value.
        /// </summary>
        private async Task<bool> GetSeafarerPayslipDetail()
        {
            try
            {
                Busy = true;
                // Without a connection, Payslips and PayslipNotAvailable keep their previous
                // values, and the finally block still clears Busy.
                if (!IsConnectionEnabled)
                    return false;
                List<PayslipDetail> payslips = null;
                await InvokeAsync(() => _crewService.GetSeafarerPayslipDetail(GetCurrentCancellationToken()), result => { payslips = result; });
                if (payslips != null && payslips.Any())
                {
                    if (_idList != null && _idList.Any())
                    {
                        // If no ETTId matches, Payslips becomes an empty list while
                        // PayslipNotAvailable stays false.
                        Payslips = payslips.Where(x => _idList.Contains(x.ETTId)).ToList<PayslipDetail>();
                    }
                    else
                    {
                        Payslips = payslips;
                    }
                    PayslipNotAvailable = false;
                }
                else
                {
                    // A null or empty result does not reset Payslips, so items from an earlier
                    // load stay bound while the message is shown.
                    PayslipNotAvailable = true;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                Busy = false;
                return false;
            }
            finally
            {
                Busy = false;
            }
            return true;
        }
    }
}
