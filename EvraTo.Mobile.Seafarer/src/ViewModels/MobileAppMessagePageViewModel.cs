/*
 * Drives a paged, filterable message list. It fetches notification pages and categories through
 * INotificationService, keeps every loaded page in NotificationMessages, and rebuilds
 * FilteredNotificationMessages from it whenever the unread toggle, the selected categories or the
 * search text change. Navigating to the page clears the loaded list, resets the filters unless
 * some are applied, loads categories and then page 1, and LoadMoreCommand appends later pages.
 * Each command is disabled while Busy is true and is re-checked when Busy changes. Tapping a
 * message opens the detail page, while ActionCommand routes by the JSON held in the message's
 * Data.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.Input;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using EvraTo.Mobile.Seafarer.Views;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class MobileAppMessagePageViewModel : SeafarerBaseViewModel
    {
        private MobileAppMessageResponse mobileAppMessageResponse;
        private readonly ISettingService _settingService;
        private readonly INotificationService _notificationService;
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _dialogService;
        private bool _inAppMessageHtmlLabelVisibility;

        /// <summary>
        /// Every message loaded so far, across all fetched pages. Page 1 replaces it and later
        /// pages append to it; filtering reads from it and never changes it.
        /// </summary>
        private List<NotificationMessage> notificationMessages;
        public MobileAppMessageResponse MobileAppMessageResponse
        {
            get { return mobileAppMessageResponse; }
            set { SetProperty(ref mobileAppMessageResponse, value); }
        }
        public List<NotificationMessage> NotificationMessages
        {
            get => notificationMessages;
            set => SetProperty(ref notificationMessages, value);
        }

        /// <summary>
        /// The subset of NotificationMessages that the list shows, rebuilt as a new collection on
        /// each filter pass rather than edited in place.
        /// </summary>
        private ObservableCollection<NotificationMessage> filteredNotificationMessages;
        public ObservableCollection<NotificationMessage> FilteredNotificationMessages
        {
            get
            {
                return filteredNotificationMessages;
            }
            set
            {
                SetProperty(ref filteredNotificationMessages, value);
            }
        }

        DelegateCommand _loadMoreCommand;
        /// <summary>
        /// Runs LoadMore. Like the other commands here, it can execute only while Busy is false,
        /// and ObservesProperty makes the view re-query that whenever Busy changes.
        /// </summary>
        public DelegateCommand LoadMoreCommand =>
            _loadMoreCommand ?? (_loadMoreCommand = new DelegateCommand(async () => await LoadMore(), () => !Busy)
            .ObservesProperty<bool>(() => Busy));


        private string filterSearchText;
        public string FilterSearchText
        {
            get => filterSearchText;
            set
            {
                // SetProperty returns false for an unchanged value, so repeating the same text
                // does not refilter. While the filter popup is open, the search waits until Apply
                // runs FilterNotificationMessages.
                if (SetProperty(ref filterSearchText, value))
                {
                    IsSearchApplied = value.IsNotNullOrWhiteSpace();
                    if (!IsViewPopupOpen)
                        FilterNotificationMessages();
                }
            }
        }

        public bool InAppMessageHtmlLabelVisibility
        {
            get { return _inAppMessageHtmlLabelVisibility; }
            set { SetProperty(ref _inAppMessageHtmlLabelVisibility, value); }
        }

        DelegateCommand _applyFilterCommand;
        /// <summary>
        /// Apply filters and then closes the popup through the closeAdvanceFilter flag. Category
        /// taps only toggle selection, so this is where they take effect.
        /// </summary>
        public DelegateCommand ApplyFilterCommand =>
            _applyFilterCommand ?? (_applyFilterCommand = new DelegateCommand(() => FilterNotificationMessages(true), () => !Busy)
            .ObservesProperty<bool>(() => Busy));

        bool isUnreadSelected;
        public bool IsUnreadSelected
        {
            get => isUnreadSelected;
            set
            {
                // Unlike the search text, the unread toggle filters at once, even while the popup
                // is open.
                if (SetProperty(ref isUnreadSelected, value))
                {
                    FilterNotificationMessages();
                }
            }
        }

        bool isFilterApplied;
        public bool IsFilterApplied
        {
            get => isFilterApplied;
            // Set by FilterNotificationMessages and ResetFilter, and it decides the filter icon
            // colour when the popup is closed.
            private set => SetProperty(ref isFilterApplied, value);
        }

        DelegateCommand _resetFilterCommand;
        public DelegateCommand ResetFilterCommand =>
            _resetFilterCommand ?? (_resetFilterCommand = new DelegateCommand(() => ResetFilter(), () => !Busy)
            .ObservesProperty<bool>(() => Busy));

        DelegateCommand<NotificationMessage> _notificataionTappedCommand;
        public DelegateCommand<NotificationMessage> NotificataionTappedCommand =>
            _notificataionTappedCommand ?? (_notificataionTappedCommand = new DelegateCommand<NotificationMessage>(async (NotificationMessage obj) =>
            await NotificationTapped(obj), (NotificationMessage obj) => !Busy)
            .ObservesProperty<bool>(() => Busy));

        private bool isNoMessageVisible;
        public bool IsNoMessageVisible
        {
            get => isNoMessageVisible;
            set => SetProperty(ref isNoMessageVisible, value);
        }

        DelegateCommand<NotificationMessage> markAsReadCommand;

        DelegateCommand _toggleAdvanceFilterCommand;
        public DelegateCommand ToggleAdvanceFilterCommand =>
            _toggleAdvanceFilterCommand ?? (_toggleAdvanceFilterCommand = new DelegateCommand(() => ToggleAdvanceFilter(), () => !Busy)
            .ObservesProperty<bool>(() => Busy));

        private NotificationMessage viewNotificationMessage;
        public NotificationMessage ViewNotificationMessage
        {
            get => viewNotificationMessage;
            set => SetProperty(ref viewNotificationMessage, value);
        }

        private bool isViewPopupOpen;
        public bool IsViewPopupOpen
        {
            get => isViewPopupOpen;
            set => SetProperty(ref isViewPopupOpen, value);
        }

        /// <summary>
        /// Paging state from the last non-empty page. LoadMore compares against these, and an empty
        /// or failed fetch leaves them unchanged.
        /// </summary>
        public int CurrentPage { get; private set; }
        public int TotalPages { get; private set; }
        public int TotalItems { get; private set; }

        DelegateCommand _closeViewMorePopCommand;
        public DelegateCommand CloseViewMorePopCommand =>
            _closeViewMorePopCommand ?? (_closeViewMorePopCommand = new DelegateCommand(() => CloseAdvanceFilter(), () => !Busy || !IsViewPopupOpen)
            .ObservesProperty<bool>(() => Busy)
            .ObservesProperty<bool>(() => IsViewPopupOpen));

        DelegateCommand<NotificationMessage> _actionCommand;
        public DelegateCommand<NotificationMessage> ActionCommand =>
            _actionCommand ?? (_actionCommand = new DelegateCommand<NotificationMessage>(PerformAction, (NotificationMessage obj) => !Busy)
            .ObservesProperty<bool>(() => Busy));

        private List<Lookup> categories;

        public List<Lookup> Categories
        {
            get => categories;
            set => SetProperty(ref categories, value);
        }

        DelegateCommand<Lookup> _categoryTappedCommand;
        public DelegateCommand<Lookup> CategoryTappedCommand =>
            _categoryTappedCommand ?? (_categoryTappedCommand = new DelegateCommand<Lookup>((Lookup obj) =>
            {
                // Toggling selection does not refilter. The change applies when ApplyFilterCommand
                // runs, and IsDirty records that something changed.
                obj.IsSelected = !obj.IsSelected;
                IsDirty = true;
            }, (Lookup obj) => !Busy)
            .ObservesProperty<bool>(() => Busy));


        Xamarin.Forms.FontImageSource filterImageSource;
        public Xamarin.Forms.FontImageSource FilterImageSource
        {
            get => filterImageSource;
            set => SetProperty(ref filterImageSource, value);
        }

        DelegateCommand _clearSearchCommand;
        public DelegateCommand ClearSearchCommand =>
                    _clearSearchCommand ?? (_clearSearchCommand = new DelegateCommand(() => FilterSearchText = null, () => !Busy)
                    .ObservesProperty<bool>(() => Busy));

        bool _isSearchApplied;
        public bool IsSearchApplied
        {
            get => _isSearchApplied;
            set => SetProperty(ref _isSearchApplied, value);
        }


        public MobileAppMessagePageViewModel(
              IExceptionService exService
            , ISecurityService securityService
            , INavigationService navigationService
            , IEventAggregator eventAggregator
            , ISettingService settingService
            , IPageDialogService pageDialogService
            , INotificationService notificationService)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            // navigationService is both passed to the base class and kept here. Navigation in this
            // class goes through the base Navigation property.
            _settingService = settingService;
            _dialogService = pageDialogService;
            _notificationService = notificationService;
            _navigationService = navigationService;

        }

        protected override async Task<bool> Refresh()
        {
            // Pull-to-refresh reloads page 1 with leavebusyalone set. GetNotifications catches its
            // own exceptions, so IsRefreshing is cleared whether the load succeeded or not.
            IsRefreshing = true;
            var result = await GetNotifications(1, true);
            IsRefreshing = false;
            return result;
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            var keys = new List<string>() { "ThatsAll", "Messages", "Unread", "NoMessagesAvailable"
                ,"FilterYourMessage", "Reset", "Apply" };
            SetSelectedLanguageByKey(keys);
            // Clearing the list makes GetNotifications start a fresh list, and it satisfies the
            // null check below, so page 1 is requested.
            this.NotificationMessages = null;

            // Filters chosen before leaving the page are kept on return; otherwise they start
            // cleared.
            if(!this.IsFilterApplied)
            {
                this.ResetFilter();
            }

            // Categories are awaited before the messages, so the filter pass at the end of
            // GetNotifications sees the current category list.
            await this.GetNotificationCategories();
            if (this.NotificationMessages == null || this.NotificationMessages.Count < TotalItems)
            {
                await GetNotifications(1);
            }
        }

        void CloseAdvanceFilter()
        {
            IsViewPopupOpen = false;
            // The icon is refreshed after the flag changes because UpdateFilterIcon gives the open
            // popup priority over the filter state.
            UpdateFilterIcon();
        }

        void ToggleAdvanceFilter()
        {
            IsViewPopupOpen = !IsViewPopupOpen;
            UpdateFilterIcon();
        }

        /// <summary>
        /// Builds the target route from the JSON in message.Data. Without an "Action" key it always
        /// goes to the home page root. The message itself is also passed on, so the target page
        /// can read what is not copied here.
        /// </summary>
        private async void PerformAction(NotificationMessage message)
        {
            // message.Data is read as a JSON object whose keys and values are strings, and
            // "Action", "Id" and "Description" are looked up in it.
            var data = JsonConvert.DeserializeObject<Dictionary<string, string>>(message.Data);
            var param = new NavigationParameters();
            var path = string.Empty;
            string Id = string.Empty;
            string _startPage =string.Empty;
            if (data.ContainsKey("Action"))
            {
                string pageName = data["Action"];
                param.Add(NavigationParams.NotificationMessage, message);
                _startPage = PageLibrary.GetPageWithPageRoot("HomePage");


                if (data.ContainsKey("Id"))
                {
                    Id = data["Id"].Trim();
                    param.Add("Id", Id);
                }
                if (data.ContainsKey("Description"))
                    param.Add("Description", data["Description"]);
                // Example: Action "TasksDetailsPage" with Id "12,15" splits into two ids, so the
                // route stays at the home root. With Id "12" it becomes the home root plus
                // "/TasksDetailsPage". Any other page name is appended either way. If Action is
                // present but Id is missing or blank, path stays empty.
                if (pageName.IsNotNullOrWhiteSpace() && Id.IsNotNullOrWhiteSpace())
                {
                    if (Id.Split(',').Length > 1)
                    {
                        if (pageName == "TasksDetailsPage")
                            path = _startPage;
                        else
                            path = _startPage + "/" + pageName;
                    }
                    else
                        path = _startPage + "/" + pageName;
                }

            }
            else
            {
                path = PageLibrary.GetPageWithPageRoot("HomePage");
            }

            await Navigation.NavigateAsync(path, param);
        }

        private async Task<bool> GetNotifications(int PageNo = 1, bool leavebusyalone = false)
        {
            try
            {
                // When offline, an alert is shown and false is returned. IsPopUpDisplayed is true
                // only while the alert is up.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }

                PagedList<NotificationMessage> LstNotification = null;

                // The second lambda receives the service result, so LstNotification stays null if
                // InvokeAsync does not call it.
                await InvokeAsync<PagedList<NotificationMessage>>(
                  async () =>
                  {
                      return await _notificationService.GetNotificationMessage(PageNo, CommonResourceConstants.PageSize, GetCurrentCancellationToken());
                  },
                  (result) =>
                  {
                      LstNotification = result;
                  },
                  null,
                  true, leavebusyalone);

                // An empty page keeps the existing list and leaves CurrentPage, TotalPages and
                // TotalItems as they were.
                if (LstNotification != null && LstNotification.Count > 0)
                {
                    CurrentPage = LstNotification.PageNumber;
                    TotalPages = LstNotification.TotalPages;
                    TotalItems = LstNotification.TotalItems;
                    // Page 1 starts a fresh list, which is how refresh and navigation drop stale
                    // messages, while higher pages append. Example: with 20 items per page and
                    // TotalItems 45, pages 1 to 3 bring the list to 20, 40 and then 45 messages.
                    if (NotificationMessages == null || PageNo == 1)
                        NotificationMessages = new List<NotificationMessage>();
                    foreach (var item in LstNotification.Result)
                    {
                        // HasSeen is derived from the server's ReadOnTime, so a read time marks
                        // the item seen and no read time marks it unseen.
                        item.HasSeen = item.ReadOnTime.HasValue;
                    }
                    NotificationMessages.AddRange(LstNotification.Result);

                    IsNoMessageVisible = false;
                }
                else
                {
                    IsNoMessageVisible = true;
                }
                
                // This recomputes IsNoMessageVisible from the filtered list, so the value set
                // above holds only where this pass leaves the filtered collection unchanged.
                FilterNotificationMessages();

                return true;

            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
            finally
            {
                // Busy is cleared on every exit path, including the offline return, whatever
                // leavebusyalone was.
                Busy = false;
            }

        }

        private async Task<bool> GetNotificationCategories()
        {
            try
            {

                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }

                List<Lookup> NotificationCategories = null;

                await InvokeAsync<List<Lookup>>(
                    async () =>
                    {
                        return await _notificationService.GetNotificationCategories(GetCurrentCancellationToken());
                    },
                    (result) =>
                    {
                        NotificationCategories = result;
                    },
                    null, true, false);

                // An empty or failed category fetch keeps the previous Categories list and its
                // selections.
                if (NotificationCategories != null && NotificationCategories.Count > 0)
                {
                    this.Categories = NotificationCategories;
                }

                return true;

            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
            finally
            {
                Busy = false;
            }

        }

        private async Task<bool> MarkAsRead(NotificationMessage obj)
        {
            // When offline, nothing is sent and the item is marked unseen.
            if (!IsDataConnectionEnabled())
            {
                obj.HasSeen = false;
                return false;
            }

            Result<string> ValueResult = null;

            var ReadRequest = new NotificationsReadReceiptRequest
                            {
                                NotificationId = obj.Id,
                                ReadDateTime = (DateTime.UtcNow),
                            };
            await InvokeAsync(
                async () =>
                {
                    return await _notificationService.MarkAsRead(ReadRequest, GetCurrentCancellationToken());
                },
                (result) =>
                {
                    ValueResult = result;
                },
                null, true, true);
            if (ValueResult != null
                    && ValueResult.Success)
            {
                // The local read time is the same UTC timestamp that was sent, so the item matches
                // the recorded read without a reload.
                obj.ReadOnTime = ReadRequest.ReadDateTime;
                obj.HasSeen = true;
            }
            else
            {
                obj.HasSeen = false;
            }
            return ValueResult != null && ValueResult.Success;
        }

        private void FilterNotificationMessages(bool closeAdvanceFilter = false)
        {
            // Starts from the full loaded list. Each active filter narrows the previous result, so
            // the filters combine with AND.
            List<NotificationMessage> filteredList = NotificationMessages;
            bool isFilterApplied = false;
            if (filteredList != null && filteredList.Any())
            {

                if (IsUnreadSelected)
                {
                    filteredList = filteredList.Where(notiMsg => !notiMsg.HasSeen).ToList();
                    isFilterApplied = true;
                }

                if (Categories != null && Categories.Any(x => x.IsSelected))
                {
                    // Messages with no CategoryId always pass the category filter. Example: with
                    // only category A selected, messages in A, in B and with no category leave the
                    // A message and the uncategorised one.
                    filteredList = filteredList.Where(notiMsg => string.IsNullOrEmpty(notiMsg.CategoryId) || Categories.Where(x => x.IsSelected).Select(x => x.Identifier).ToList().Contains(notiMsg.CategoryId)).ToList();
                    isFilterApplied = true;
                }

                if (FilterSearchText.IsNotNullOrWhiteSpace())
                {
                    // The search text can match anywhere in Title or Message, ignoring case. A
                    // null or blank field simply does not match.
                    filteredList = filteredList.Where(notiMsg => (notiMsg.Title.IsNotNullOrWhiteSpace() && notiMsg.Title.Contains(FilterSearchText, StringComparison.OrdinalIgnoreCase)) || (notiMsg.Message.IsNotNullOrWhiteSpace() && notiMsg.Message.Contains(FilterSearchText, StringComparison.OrdinalIgnoreCase))).ToList();
                    isFilterApplied = true;
                }
                IsFilterApplied = isFilterApplied;
                UpdateFilterIcon();

                FilteredNotificationMessages = new ObservableCollection<NotificationMessage>(filteredList);
            }

            // When nothing is loaded, the previous filtered collection and IsFilterApplied stay as
            // they were, and the empty state follows that collection.
            IsNoMessageVisible = (FilteredNotificationMessages == null) || !(FilteredNotificationMessages.Any());

            if (closeAdvanceFilter)
                CloseAdvanceFilter();
        }

        void UpdateFilterIcon()
        {
            // The open popup takes precedence. The icon is white while the popup is open, uses the
            // PrimaryColor resource when a filter is active, and is black otherwise.
            if (IsViewPopupOpen)
                FilterImageSource = GetFilterImageSource(Color.White);
            else if (IsFilterApplied)
                FilterImageSource = GetFilterImageSource((Color)Application.Current.Resources["PrimaryColor"]);
            else
                FilterImageSource = GetFilterImageSource(Color.Black);
        }
        void ResetFilter()
        {
            // The setters below refilter when their values change. The final
            // FilterNotificationMessages call covers the category deselection, which has no setter
            // hook.
            IsUnreadSelected = false;
            Categories?.ForEach(x => x.IsSelected = false);
            IsFilterApplied = false;
            // Set to empty rather than null. Its setter refilters only if the value changes and
            // the popup is closed.
            FilterSearchText = string.Empty;
            FilterImageSource = GetFilterImageSource(Color.Black);
            FilterNotificationMessages();
        }

        Xamarin.Forms.FontImageSource GetFilterImageSource(Color color)
        {
            // Each call builds a new icon source, taking the font family from the
            // FontAwesomeSolidFontFamily application resource. That resource must exist for the
            // lookup and cast to succeed.
            return new Xamarin.Forms.FontImageSource
            {
                Color = color,
                FontFamily = (string)Application.Current.Resources["FontAwesomeSolidFontFamily"],
                Glyph = "\uF1DE",
                Size = 20
            };
        }
        /// <summary>
        /// The next page is asked for without moving CurrentPage. A successful non-empty page then
        /// sets it to the page number the server returns, so a failed page is asked for again.
        /// </summary>
        private async Task LoadMore()
        {
            // Before any page loads, CurrentPage and TotalPages are both 0. The first check then
            // fails, so NotificationMessages is not read.
            if (CurrentPage < TotalPages && NotificationMessages.Count < TotalItems)
            {
                await GetNotifications(CurrentPage + 1);
            }
        }

        private async Task NotificationTapped(NotificationMessage obj)
        {
            if (obj != null)
            {
                // The item is collapsed before the message is handed to MessageDetailPage.
                obj.IsExpanded = false;
                var param = new NavigationParameters();
                param.Add(NavigationParams.NotificationMessage, obj);

                await Navigation.NavigateAsync("MessageDetailPage", param);
            }
        }

        private async Task UpdateMobileAppMessageResponseToLocalDb(MobileAppMessageResponse mobileAppMessageReponseLocalDb)
        {
            await _settingService.UpdateMobileAppMessageResponse(mobileAppMessageReponseLocalDb);
        }

        private async Task<MobileAppMessageResponse> GetMobileAppMessageResponseFromLocalDb()
        {
            // Reads by the MessageGuid of the backing field, so mobileAppMessageResponse must be
            // set before this is called.
            return await _settingService.GetMobileAppMessageResponse(mobileAppMessageResponse.MessageGuid);
        }

        private MobileAppMessageResponse GetMobileAppMessageResponse(NavigationParameters parameters)
        {
            // Reads the response passed under the "mobileAppMessageResponse" navigation key.
            return parameters.GetValue<MobileAppMessageResponse>("mobileAppMessageResponse");
        }

        private void AddNavigationParametertoBaseBackMethod()
        {
            // Replaces the base class's _navigationParameters with a single
            // IsMobileInAppMessageReaded flag set to true.
            _navigationParameters = new NavigationParameters
            {
                { "IsMobileInAppMessageReaded", true }
            };
        }


    }
}
