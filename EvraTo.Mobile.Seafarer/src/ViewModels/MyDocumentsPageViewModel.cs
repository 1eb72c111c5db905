/*
 * Drives a documents page: it loads the user's documents, lets them narrow the list with one
 * filter and one sort choice, and lets them download a document or open the page for uploading
 * one. OnNavigatingTo builds the localized option lists, restores or resets the filter, then
 * fetches every document into a static master list. The visible list is always rebuilt from that
 * master list: UpdateFilterList replaces MyDocumentsList, then UpdateOrderOfList reorders it, so
 * filtering must run before sorting. Tapping an option only marks it; ApplyFilterCommand commits
 * the marks. A download saves the returned stream through IFileDownloader and shows a status;
 * closing a successful status opens the file.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Messages;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// View model behind the documents page; the filter and sort popup, the download status banner
    /// and the upload navigation all share the option lists and the master list held here.
    /// </summary>
    public class MyDocumentsPageViewModel : SeafarerBaseViewModel
    {
        #region Property       
        /// <summary>
        /// Extension of the most recently requested download, kept so CloseStatusCommandAction can
        /// pick a MIME type after the status is dismissed.
        /// </summary>
        private string _documentExtension;
        private DelegateCommand _closeStatusCommand;
        private readonly IPageDialogService _dialogService;
        private readonly ICrewService _crewService;
        /// <summary>
        /// Nullable flag for the empty state: OnNavigatingTo sets it to false and
        /// FilterNotificationMessages sets it from whether the filtered list has any items.
        /// </summary>
        bool? _documentsNotAvailable;
        /// <summary>
        /// Unfiltered documents from the last fetch; static, so every instance of this view model
        /// reads and overwrites the same list. Filtering always starts from here, never from
        /// MyDocumentsList.
        /// </summary>
        static List<MyDocuments> ActualMyDocumentList;
        private MyDocuments _selectedDocument;
        private ObservableCollection<MyDocuments> _myDocumentsList;
        private ObservableCollection<string> _filterByList;
        private List<string> _orderByList;
        private string _selectedFilter;
        private string _selectedOrder;
        private DelegateCommand<MyDocuments> _downloadTapCommand;
        bool _isDataLoaded;
        private IFileDownloader downloader;
        /// <summary>
        /// Stream returned by the last download call; DownloadDocument disposes it with a using
        /// block after it is saved.
        /// </summary>
        private Stream _downloadedFile;
        List<string> expiryFilterList;
        private DelegateCommand<MyDocuments> _navigateToUploadDocumentCommand;
        string selectedFilterMessage;
        private DelegateCommand _toggleAdvanceFilterCommand;
        bool IsFromNotificationMessage;
        /// <summary>
        /// Navigation parameters carrying the current filter under "DocumentFilter", which
        /// OnNavigatingTo reads back when the user returns to this page.
        /// </summary>
        NavigationParameters _parameters;
        bool isViewPopupOpen;
        private FontImageSource filterImageSource;
        bool isFilterApplied;
        List<Lookup> _documentfilterOptionList;
        List<Lookup> _documentOptionList;
        private DelegateCommand _applyFilterCommand;
        private DelegateCommand _resetFilterCommand;
        private DelegateCommand _clearSearchCommand;
        private DelegateCommand _closeViewMorePopCommand;
        private DelegateCommand<Lookup> _categoryTappedCommand;
        private DelegateCommand<Lookup> _FilterTappedCommand;
        #endregion

        #region Property Members

        public bool IsDataLoaded
        {
            get
            {
                return _isDataLoaded;
            }
            set
            {
                SetProperty(ref _isDataLoaded, value);
            }
        }

        /// <summary>
        /// Gets or sets the _selected document
        /// </summary>
        public MyDocuments SelectedDocument
        {
            get
            {
                return _selectedDocument;
            }
            set
            {
                SetProperty(ref _selectedDocument, value);
            }
        }
        public bool? DocumentsNotAvailable
        {
            get
            {
                return _documentsNotAvailable;
            }
            set
            {
                SetProperty(ref _documentsNotAvailable, value);
            }
        }

        /// <summary>
        /// Contains the list of documents shown
        /// </summary>
        public ObservableCollection<MyDocuments> MyDocumentsList
        {
            get
            {
                return _myDocumentsList;
            }
            set
            {
                SetProperty(ref _myDocumentsList, value);
            }
        }
        public ObservableCollection<string> FilterByList
        {
            get
            {
                return _filterByList;
            }
            set
            {
                SetProperty(ref _filterByList, value);
            }
        }

        public List<string> OrderByList
        {
            get
            {
                return _orderByList;
            }
            set
            {
                SetProperty(ref _orderByList, value);
            }
        }
        public string SelectedFilter
        {
            get
            {
                return _selectedFilter;
            }
            set
            {
                SetProperty(ref _selectedFilter, value);
            }
        }

        public string SelectedFilterMessage 
        { 
            get => selectedFilterMessage; 
            set=> SetProperty(ref selectedFilterMessage, value); 
        }
        public List<string> ExpiryFilterList 
        { 
            get => expiryFilterList; 
            set=> SetProperty(ref expiryFilterList, value); 
        }

        public string SelectedOrder
        {
            get
            {
                return _selectedOrder;
            }
            set
            {
                SetProperty(ref _selectedOrder, value);
            }
        }

        public Stream DownloadedFile
        {
            get
            {
                return _downloadedFile;
            }
            set
            {
                SetProperty(ref _downloadedFile, value);
            }
        }
        public string ExpiryFilter { get; set; }

        #endregion

        #region Commands

        /// <summary>
        /// Enabled only while not Busy; ObservesProperty makes the button re-check that condition
        /// each time Busy changes.
        /// </summary>
        public DelegateCommand CloseStatusCommand => _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(CloseStatusCommandAction, () => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand<MyDocuments> DownloadTapCommand =>
            _downloadTapCommand ?? (_downloadTapCommand = new DelegateCommand<MyDocuments>(DownloadDocument));

        public DelegateCommand<MyDocuments> NavigateToUploadDocumentCommand =>
            _navigateToUploadDocumentCommand ?? (_navigateToUploadDocumentCommand = new DelegateCommand<MyDocuments>(NavigateToUploadDocument));

        /// <summary>
        /// Opens or closes the filter and sort popup and switches the filter icon colour to match.
        /// </summary>
        public DelegateCommand ToggleAdvanceFilterCommand => _toggleAdvanceFilterCommand ?? (_toggleAdvanceFilterCommand = new DelegateCommand(
            () => ToggleAdvanceFilter(), () => !Busy).ObservesProperty(() => Busy));
        /// <summary>
        /// Commits the options marked in the popup, refilters and re-sorts the list, then closes
        /// the popup.
        /// </summary>
        public DelegateCommand ApplyFilterCommand => _applyFilterCommand ?? (_applyFilterCommand = new DelegateCommand(
            () => FilterNotificationMessages(true), () => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// Recomputes the visible list from the option marks. SelectedFilter comes from the first
        /// marked filter option; if none is marked, it falls back to the option whose Description
        /// equals ExpiryFilter. SelectedOrder comes from the first marked sort option, falling back
        /// to the localized expiry date label. Filtering must run first, because UpdateOrderOfList
        /// sorts whatever UpdateFilterList just put in MyDocumentsList.
        /// </summary>
        private void FilterNotificationMessages(bool closeAdvanceFilter = false)
        {
            IsFilterApplied = false;
            SelectedFilter = DocumentFilterOptionList.Where(x => x.IsSelected).FirstOrDefault()?.Description ?? DocumentFilterOptionList.Where(x => x.Description == ExpiryFilter).FirstOrDefault().Description;
            UpdateFilterList();
            SelectedOrder = DocumentSortOptionList.Where(x => x.IsSelected).FirstOrDefault()?.Description ?? GetDynamicStringByKey("ExpiryDateWithDcapital");
            UpdateOrderOfList();
            UpdateFilterIcon();

            // A null or empty result after filtering turns on the empty-state message.
            if (MyDocumentsList == null || !MyDocumentsList.Any()) //if no document is available after filter is applied
                DocumentsNotAvailable = true;
            else
                DocumentsNotAvailable = false;
            // ApplyFilterCommand passes true to close the popup; the load path passes false so the
            // popup state is left alone.
            if (closeAdvanceFilter)
                CloseAdvanceFilter();
        }

        public DelegateCommand ResetFilterCommand => _resetFilterCommand ?? (_resetFilterCommand = new DelegateCommand(
            () => ResetFilter(), () => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// Enabled when not Busy or when the popup is already closed; both properties are observed,
        /// so a change to either re-evaluates the condition.
        /// </summary>
        public DelegateCommand CloseViewMorePopCommand => _closeViewMorePopCommand ?? (_closeViewMorePopCommand = new DelegateCommand(
            () => CloseAdvanceFilter(), () => !Busy || !IsViewPopupOpen).ObservesProperty(() => Busy).ObservesProperty(()=> IsViewPopupOpen));

        /// <summary>
        /// Single choice among filter options: every option with a different Description is
        /// unmarked and the tapped one is marked. The list is not refiltered until Apply; IsDirty
        /// records the pending change.
        /// </summary>
        public DelegateCommand<Lookup> FilterTappedCommand => _FilterTappedCommand ?? (_FilterTappedCommand = new DelegateCommand<Lookup>((obj) =>
        {
            DocumentFilterOptionList.ForEach(x => { if (x.Description != obj.Description) x.IsSelected = false; });
            obj.IsSelected = true;
            IsDirty = true;
        },
            (obj) => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// Same single-choice marking as the filter command, applied to the sort options; the sort
        /// itself waits for Apply.
        /// </summary>
        public DelegateCommand<Lookup> SortTappedCommand => _categoryTappedCommand ?? (_categoryTappedCommand = new DelegateCommand<Lookup>((obj) =>
        {
            DocumentSortOptionList.ForEach(x => { if (x.Description != obj.Description) x.IsSelected = false; });
            obj.IsSelected = true;
            IsDirty = true;
        },
            (obj) => !Busy).ObservesProperty(() => Busy));

        #endregion

        /// <summary>
        /// Keeps the crew, dialog and file download services for the load and download paths; any
        /// exception during assignment is logged and does not fail construction.
        /// </summary>
        public MyDocumentsPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator, ICrewService crewService, IPageDialogService pageDialogService, IFileDownloader downloadService)
        : base(exService, securityService, navigationService, eventAggregator)
        {
            try
            {
                _crewService = crewService;
                _dialogService = pageDialogService;
                downloader = downloadService;
            }
            catch (Exception ex)
            {
                Exception.Error(this.GetType().Name, ex);
            }

        }
        /// <summary>
        /// Load sequence: localize labels, rebuild both option lists, reset or preselect the
        /// filter, then await the fetch. IsDataLoaded becomes true only after the fetch returns,
        /// and Busy is cleared in finally even when an exception is logged.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            try
            {
                base.OnNavigatingTo(parameters);
                // These keys cover every label that GetDynamicStringByKey reads in this class,
                // including all filter and sort option texts and the hint messages.
                var keys = new List<string> { "DocAndCert", "NoDocumentMessage", "IssueDate", "Expires", "Country", "Provider", "VaccineDate", "CompletedOn",
                        "IssuedPlace", "VALIDATION", "MissingText", "Attachments", "Add", "Upload", "Download",
                        "FilterDocuments", "Orderby", "Reset", "Apply","AddOrUploadDocumentOrAttachment","DocumentAwaitingByTeam",
                        "UploadAttachment","PleaseAddDocument","AllDocuments","AwaitingValidation","Expired","Expiring","Missing","ExpiryDateWithDcapital",
                        "IssueDateWithDcapital","FilteredByWithColon","DocumentNameAtoZ","DocumentNameZtoA"
                };

                SetSelectedLanguageByKey(keys);

                if (parameters.ContainsKey("IsFromNotificationMessage"))
                {
                    IsFromNotificationMessage = parameters.GetValue<bool>("IsFromNotificationMessage");
                }
                DocumentsNotAvailable = false;

                IsDataLoaded = false;
                // Rebuilt on every navigation, so earlier marks are lost. Descriptions hold
                // localized text, and every later match (tap, reset, filter, sort) compares
                // against that localized text.
                DocumentFilterOptionList = new List<Lookup> {
                    new Lookup{Description = GetDynamicStringByKey("AllDocuments")},
                    new Lookup{Description = GetDynamicStringByKey("Expired")},
                    new Lookup{Description = GetDynamicStringByKey("Expiring")},
                    new Lookup{Description = GetDynamicStringByKey("AwaitingValidation")},
                    new Lookup{Description = GetDynamicStringByKey("Missing")}
                    };

                // Sort options in display order: expiry date, issue date, name A to Z, name Z to
                // A, each wrapped in a Lookup.
                DocumentSortOptionList = new List<string>
                    {
                      GetDynamicStringByKey("ExpiryDateWithDcapital"),
                      GetDynamicStringByKey("IssueDateWithDcapital"),
                      GetDynamicStringByKey("DocumentNameAtoZ"),
                      GetDynamicStringByKey("DocumentNameZtoA")
                    }.Select(x => new Lookup { Description = x }).ToList();

                // IsFilterApplied is false on this path, so the defaults are restored. That runs a
                // filter over whatever the static master list holds before the fetch below; when
                // it is null, All Documents shows an empty list.
                if (!IsFilterApplied)
                {
                    ResetFilter();
                }
                // A returning page can pass a filter label; it becomes the selected filter and is
                // also kept in ExpiryFilter as the fallback used by FilterNotificationMessages. An
                // option is marked only when its localized Description equals the passed text
                // exactly.
                if (parameters != null && parameters.ContainsKey("DocumentFilter"))
                {
                    ExpiryFilter = parameters["DocumentFilter"].ToString();
                    SelectedFilter = ExpiryFilter;
                    DocumentFilterOptionList.ForEach(x =>
                    {
                        if (x.Description == SelectedFilter)
                            x.IsSelected = true;
                        else
                            x.IsSelected = false;
                    });
                }

                await GetMyDocumentsDetails();
                IsDataLoaded = true;
            }
            catch (Exception e)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, e);
                IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
            }
        }

        public bool IsViewPopupOpen 
        { 
            get => isViewPopupOpen; 
            set=> SetProperty(ref isViewPopupOpen, value); 
        }
        public FontImageSource FilterImageSource 
        {
            get => filterImageSource;
            set => SetProperty(ref filterImageSource, value);
        }
        public bool IsFilterApplied 
        {
            get => isFilterApplied;
            private set => SetProperty(ref isFilterApplied, value);
        }
        /// <summary>
        /// White icon while the popup is open, black when it is closed; ToggleAdvanceFilter and
        /// CloseAdvanceFilter call this after changing IsViewPopupOpen.
        /// </summary>
        private void UpdateFilterIcon()
        {
            if (IsViewPopupOpen)
                FilterImageSource = GetFilterImageSource(Color.White);
            else 
                FilterImageSource = GetFilterImageSource(Color.Black);
        }

        public List<Lookup> DocumentFilterOptionList
        {
            get => _documentfilterOptionList;
            set
            {
                SetProperty(ref _documentfilterOptionList, value);
            }
        }

        public List<Lookup> DocumentSortOptionList
        {
            get => _documentOptionList;
            set
            {
                SetProperty(ref _documentOptionList, value);
            }
        }
        /// <summary>
        /// Restores the defaults: All Documents as the filter and Expiry Date as the sort. It marks
        /// only the matching options, clears IsFilterApplied and the icon colour, then filters
        /// before sorting, as FilterNotificationMessages does.
        /// </summary>
        private void ResetFilter()
        {
            SelectedFilter = GetDynamicStringByKey("AllDocuments");
            DocumentFilterOptionList.ForEach(x =>
            {

                if (x.Description == GetDynamicStringByKey("AllDocuments"))
                    x.IsSelected = true;
                else
                    x.IsSelected = false;
            });

            SelectedOrder = GetDynamicStringByKey("ExpiryDateWithDcapital");
            DocumentSortOptionList.ForEach(x =>
            {
                if (x.Description == GetDynamicStringByKey("ExpiryDateWithDcapital"))
                    x.IsSelected = true;
                else
                    x.IsSelected = false;
            });

            IsFilterApplied = false;
            FilterImageSource = GetFilterImageSource(Color.Black);
            UpdateFilterList();
            UpdateOrderOfList();
        }
        /// <summary>
        /// Builds the filter icon from the FontAwesomeSolidFontFamily application resource at size
        /// 20 in the given colour; the resource must exist or the lookup throws.
        /// </summary>
        FontImageSource GetFilterImageSource(Color color)
        {
            return new FontImageSource
            {
                Color = color, // use the appropriate Color here
                FontFamily = (string)Application.Current.Resources["FontAwesomeSolidFontFamily"],
                Glyph = "\uf1de",
                Size = 20
            };
        }
        private void CloseAdvanceFilter()
        {
            IsViewPopupOpen = false;
            UpdateFilterIcon();
        }
        private void ToggleAdvanceFilter()
        {
            IsViewPopupOpen =! IsViewPopupOpen;
            UpdateFilterIcon();
        }
        /// <summary>
        /// Does nothing once the session has ended. Otherwise it passes this page name and the
        /// current filter as completion parameters, so the target page can return here and
        /// OnNavigatingTo restores the filter. A document with IsMissingScan goes under the
        /// MissingScan key; any other goes under "Document". Both open DocumentMetaDataPage.
        /// </summary>
        private async void NavigateToUploadDocument(MyDocuments obj)
        {
            try
            {
                if (App.IsSessionOut)
                    return;

                Busy = true;
                NavigationParameters parameter = new NavigationParameters();

                _parameters = new NavigationParameters() { { "DocumentFilter", SelectedFilter } };
                parameter.Add(NavigationParams.OnCompletePageParameters, _parameters);
                parameter.Add(NavigationParams.OnCompletePage, "MyDocumentsPage");

                if (obj.IsMissingScan)
                {
                    parameter.Add(NavigationParams.MissingScan, obj);
                    await Navigation.NavigateAsync("DocumentMetaDataPage", parameter);
                }
                else
                {
                    parameter.Add("Document", obj);
                    await Navigation.NavigateAsync("DocumentMetaDataPage", parameter);
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Download flow: stop with an alert when there is no data connection, ask for the platform
        /// permission, request the file by Filename, save the stream under a readable name, then
        /// show a success or failure status. CloseStatusCommandAction relies on that status to
        /// decide whether to open the file.
        /// </summary>
        private async void DownloadDocument(MyDocuments myDocuments)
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

                // Android requests storage permission and iOS requests photos permission, in each
                // case only when it is not already granted.
                if (Device.RuntimePlatform == Device.Android)
                {
                    var storagePermission = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                    if (storagePermission != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                    }
                }
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var photosPermission = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Photos);
                    if (photosPermission != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Photos);
                    }
                }
                Busy = true;
                // Filename identifies the file to the crew service; without it the user sees a
                // download error and no request is sent.
                if(myDocuments.Filename != null)
                {
                    _documentExtension = myDocuments.FileExtension;
                    // The success callback stores the returned stream in DownloadedFile, which the
                    // block below then checks.
                    await InvokeAsync(() => _crewService.DownloadMyDocument(GetCurrentCancellationToken(), myDocuments.Filename,
                    AppName, AppVersionString, GetDeviceInfo(), GetIP(), GetDeviceOS()),
                    result => DownloadedFile = result,
                    null, true);
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.DownloadError, "OK");
                    IsPopUpDisplayed = false;
                }

                
                if (DownloadedFile != null)
                {
                    using (Stream fileToProcess = DownloadedFile)
                    {
                        string filename;
                        // Names that contain "other" in any case, and documents with no name, keep
                        // the raw Filename. Otherwise the country falls back to the stored
                        // NationalityId when CountryIssue is blank. For example, DocumentName
                        // "Passport", blank CountryIssue, NationalityId "GB" and Filename "scan1"
                        // give "Passport GB scan1".
                        if (myDocuments?.DocumentName != null && !myDocuments.DocumentName.ToLower().Contains("other"))
                        {
                            string docCountry = !string.IsNullOrWhiteSpace(myDocuments.CountryIssue) ? myDocuments.CountryIssue : Application.Current.Properties["NationalityId"] as string; //use nationality as default value
                            filename = myDocuments.DocumentName + " " + docCountry + " " + myDocuments.Filename;
                        }
                        else
                        {
                            filename = myDocuments.Filename;
                        }
                        Busy = true;
                        string filedownloaded = await downloader.DownloadFile(fileToProcess, filename, myDocuments.FileExtension);
                        Busy = false;
                        // A non-blank result from DownloadFile counts as success;
                        // SuccessVisibility set here is what later lets CloseStatusCommandAction
                        // open the file.
                        if (!string.IsNullOrWhiteSpace(filedownloaded))
                        {
                            StatusVisibility = true;
                            SuccessVisibility = true;
                            UpdateFailed = false;
                            StatusText = SeafarerResources.DownloadSuccessfull;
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
                Exception.Error(this.GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Fetches every document into the static master list, then filters and sorts it into view.
        /// It returns false when offline (leaving both lists as they were) or when documents were
        /// found, and true for an empty or null result or an exception.
        /// </summary>
        private async Task<bool> GetMyDocumentsDetails()
        {
            try
            {
                Busy = true;
                if (!IsConnectionEnabled)
                {
                    return false;
                }
                await InvokeAsync(() => _crewService.GetMyDocuments(GetCurrentCancellationToken()),
                    result => ActualMyDocumentList = result,
                    null, true);
                // On a null result the filter is not applied, so MyDocumentsList keeps whatever it
                // held before. An empty result is filtered below, which shows the empty state.
                if (ActualMyDocumentList != null && ActualMyDocumentList.Count > 0)
                {
                    // The master list is kept in expiry order, so All Documents shows dated
                    // documents first even before any sort is applied.
                    ActualMyDocumentList = SortByExpiryDateThenNull(ActualMyDocumentList);
                    if (ActualMyDocumentList.Count > 0)
                    {
                        ExpiryFilterList = new List<string> { "", "" };
                        FilterNotificationMessages(false);
                        return false;
                    }
                }
                // An empty, non-null result is still filtered, so the visible list is cleared and
                // the empty state shows.
                if (ActualMyDocumentList != null)
                    FilterNotificationMessages(false);
                return true;
            }
            catch (Exception exception)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, exception);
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
        /// Matches SelectedFilter against the localized labels. All Documents copies the master
        /// list, or an empty list when it is null. Awaiting Validation and Missing compare the
        /// trimmed ValidationStatus, ignoring case, with SeafarerResources.Awaiting and
        /// CommonResourceConstants.MISSINGSCAN. Any other choice compares ExpiringStatus with the
        /// selected label, so a label such as "Expired" keeps documents whose status text equals it
        /// in any case. Each branch also sets its hint message.
        /// </summary>
        private void UpdateFilterList()
        {
            try
            {
                Busy = true;
                if (SelectedFilter == GetDynamicStringByKey("AllDocuments"))
                {
                    MyDocumentsList = new ObservableCollection<MyDocuments>(ActualMyDocumentList ?? new List<MyDocuments>());
                    SelectedFilterMessage = GetDynamicStringByKey("AddOrUploadDocumentOrAttachment");
                }
                else if (SelectedFilter == GetDynamicStringByKey("AwaitingValidation"))
                {
                    MyDocumentsList = new ObservableCollection<MyDocuments>(ActualMyDocumentList?.Where(p => p.ValidationStatus?.Trim().ToUpperInvariant() == SeafarerResources.Awaiting.ToUpperInvariant()).ToList());
                    SelectedFilterMessage = GetDynamicStringByKey("DocumentAwaitingByTeam");
                }
                else if(SelectedFilter == GetDynamicStringByKey("Missing"))
                {
                    MyDocumentsList = new ObservableCollection<MyDocuments>(ActualMyDocumentList?.Where(p => p.ValidationStatus?.Trim().ToUpperInvariant() == CommonResourceConstants.MISSINGSCAN.ToUpperInvariant()).ToList());
                    SelectedFilterMessage = GetDynamicStringByKey("UploadAttachment");
                }
                else
                {
                    MyDocumentsList = new ObservableCollection<MyDocuments>(ActualMyDocumentList?.Where(p => p.ExpiringStatus?.Trim().ToUpperInvariant() == SelectedFilter.ToUpperInvariant()).ToList());
                    SelectedFilterMessage = GetDynamicStringByKey("PleaseAddDocument");
                }
            }
            catch (Exception e)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, e);
                IsPopUpDisplayed = false;
            }
            // Outside the try, so Busy is cleared even after a logged exception.
            Busy = false;
        }
        /// <summary>
        /// Maps the localized sort label to its SeafarerResources text, overwriting SelectedOrder,
        /// then switches on literal English texts. Sorting happens only when the mapped text equals
        /// one of those literals; any other value leaves the list in filter order.
        /// </summary>
        private void UpdateOrderOfList()
        {
            try
            {
                var expiryDateInDynamicString = GetDynamicStringByKey("ExpiryDateWithDcapital");
                var issueDateInDynamicString = GetDynamicStringByKey("IssueDateWithDcapital");
                var documentNameAToZInDynamicString =  GetDynamicStringByKey("DocumentNameAtoZ");
                var documentNameZToAInDynamicString = GetDynamicStringByKey("DocumentNameZtoA");

                if(SelectedOrder == documentNameAToZInDynamicString)
                {
                    SelectedOrder = SeafarerResources.DocumentNameAtoZ;
                }
                else if (SelectedOrder == documentNameZToAInDynamicString)
                {
                    SelectedOrder = SeafarerResources.DocumentNameZtoA;
                }
                else if(SelectedOrder == expiryDateInDynamicString)
                {
                    SelectedOrder = SeafarerResources.ExpiryDateWithDcapital;
                }
                else if (SelectedOrder == issueDateInDynamicString)
                {
                    SelectedOrder = SeafarerResources.IssueDateWithDcapital;
                }

                Busy = true;
                switch (SelectedOrder)
                {
                    case "Document Name (A-Z)":
                        // Name sorts use the default string comparer on DocumentName.
                        MyDocumentsList = new ObservableCollection<MyDocuments>(MyDocumentsList?.OrderBy(p => p.DocumentName)?.ToList());
                        break;
                    case "Document Name (Z-A)":
                        MyDocumentsList = new ObservableCollection<MyDocuments>(MyDocumentsList?.OrderByDescending(p => p.DocumentName)?.ToList());
                        break;
                    case "Expiry Date":
                        // The list is copied because SortByExpiryDateThenNull takes a List rather
                        // than the ObservableCollection.
                        MyDocumentsList = new ObservableCollection<MyDocuments>(SortByExpiryDateThenNull(new List<MyDocuments>(MyDocumentsList)));
                        break;
                    case "Issue Date":
                        MyDocumentsList = new ObservableCollection<MyDocuments>(SortByIssueDateThenNull(MyDocumentsList));
                        break;
                }
            }
            catch (Exception e)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, e);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }

        /// <summary>
        /// Dated documents come first in ascending ExpiryDate order, followed by undated ones in
        /// their input order. For example, A (later date), B (no date) and C (earlier date) become
        /// C, A, B. OrderBy is stable, so documents with equal dates keep their input order.
        /// </summary>
        List<MyDocuments> SortByExpiryDateThenNull(List<MyDocuments> sortList)
        {
            List<MyDocuments> sortListByExpiry = sortList?.Where(x => x.ExpiryDate.HasValue)?.OrderBy(x => x.ExpiryDate)?.ToList();
            List<MyDocuments> undatedDocuments = sortList?.Where(x => !x.ExpiryDate.HasValue)?.ToList();
            sortListByExpiry.AddRange(undatedDocuments);
            return sortListByExpiry;
        }

        /// <summary>
        /// Same ordering as SortByExpiryDateThenNull, but by IssueDate and taking the
        /// ObservableCollection directly.
        /// </summary>
        List<MyDocuments> SortByIssueDateThenNull(ObservableCollection<MyDocuments> sortList)
        {
            List<MyDocuments> sortListByIssue = sortList?.Where(x => x.IssueDate.HasValue)?.OrderBy(x => x.IssueDate)?.ToList();
            List<MyDocuments> undatedDocuments = sortList?.Where(x => !x.IssueDate.HasValue)?.ToList();
            sortListByIssue.AddRange(undatedDocuments);
            return sortListByIssue;
        }
        /// <summary>
        /// Hides the status banner. After a successful download it asks the downloader to show the
        /// file, passing an empty path and the MIME type derived from the last requested extension.
        /// Busy is cleared outside the try, so it resets even when an exception is logged.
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
                    mimeType = FileExtensionString.GetMimeTypeForExtension(_documentExtension);
                    downloader.ShowMediaFile(string.Empty, mimeType);
                }
            }
            catch (Exception exception)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, exception);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }
    }
   
}
