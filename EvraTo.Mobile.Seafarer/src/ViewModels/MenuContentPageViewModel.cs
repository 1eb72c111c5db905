#region

using System;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

#endregion

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    ///     The MenuContentPageViewModel class.
    /// </summary>
    /// <seealso cref="EvraTo.Mobile.Seafarer.ViewModels.SeafarerBaseViewModel" />
    public class MenuContentPageViewModel : SeafarerBaseViewModel
    {
        #region "Member Variables"
        /// <summary>
        /// Supplies one page of content items at a time for the menu entry chosen on the previous
        /// screen.
        /// </summary>
        private readonly IContentService _contentService;

        private string _pageTitle;       
        private LookupDto _lookup;

        private DelegateCommand _loadMoreCommand;
        private DelegateCommand<CrwContentManagementData> _cmsItemTappedCommand;

        private PagedList<CrwContentManagementData> _contentManagementData;
        #endregion

        #region "Properties"
        /// <summary>
        ///     Gets or sets the CurrentPage.
        /// </summary>
        /// <value>
        ///     The pageIndex.
        /// </value>
        public int CurrentPage { get; private set; }

        /// <summary>
        ///     Gets or sets the TotalItems.
        /// </summary>
        /// <value>
        ///     The totalItems.
        /// </value>
        public int TotalItems { get; private set; }

        /// <summary>
        ///     Gets or sets the TotalPages.
        /// </summary>
        /// <value>
        ///     The totalPages.
        /// </value>
        public int TotalPages { get; private set; }

        /// <summary>
        ///     Gets or sets the PageTitle.
        /// </summary>
        /// <value>
        ///     The PageTitle.
        /// </value>
        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }

        /// <summary>
        ///     Gets or sets the ContentManagementData as the Paged List.
        /// </summary>
        /// <value>The   <see cref="PagedList{CrwContentManagementData}" />.</value>
        public PagedList<CrwContentManagementData> ContentManagementData
        {
            get => _contentManagementData;
            set => SetProperty(ref _contentManagementData, value);
        }
        #endregion

        #region "Delegate Commands"
        /// <summary>
        ///     Gets the load more command.
        /// </summary>
        /// <value>The load more command.</value>
        public DelegateCommand LoadMoreCommand =>
            _loadMoreCommand ?? (_loadMoreCommand = new DelegateCommand(async () => await LoadMore(), () => !Busy)
                .ObservesProperty(() => Busy));

        /// <summary>
        ///     Gets the content item tapped command.
        /// </summary>
        /// <value>The content item tapped command.</value>
        public DelegateCommand<CrwContentManagementData> CmsItemTappedCommand =>
             _cmsItemTappedCommand ??
             (_cmsItemTappedCommand =
                 new DelegateCommand<CrwContentManagementData>(async obj => await NavigateToCmsDetailsPage(obj), obj => !Busy)
                     .ObservesProperty(() => Busy));
        #endregion

        #region constructor
        public MenuContentPageViewModel(IExceptionService exService, ISecurityService securityService, IContentService contentService, INavigationService navigationService, IEventAggregator eventAggregator) : base(exService ,securityService, navigationService, eventAggregator)
        {
            _contentService = contentService;
        }
        #endregion

        #region Overrides      
        /// <summary>
        /// This is async void, so exceptions from the load are not seen by the caller. If the
        /// "MenuItem" parameter was never supplied, _lookup stays null and the load fails.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);         

            if (parameters.ContainsKey("MenuItem"))
            {
                _lookup = parameters.GetValue<LookupDto>("MenuItem");
                PageTitle = _lookup.Description;
            }
            await GetContentListAsync();
        }
        #endregion      

        #region "Private methods"
        /// <summary>
        ///     Gets the content list.
        /// </summary>
        /// <param name="pageNumber">The pageIndex number.</param>
        /// <returns>awaitable task</returns>
        private async Task GetContentListAsync(int pageNumber = 1)
        {
            // The menu entry's Identifier has to be an integer string. int.Parse throws on null or
            // on anything else, and it is called again on every page load.
            var menuId = int.Parse(_lookup.Identifier);
            // Pages after the first keep the items already loaded ahead of the requested page's
            // items, so the list grows with each page.
            await InvokeAsync(() => _contentService.GetCmsContent(menuId, pageNumber, CommonResourceConstants.PageSize, GetCurrentCancellationToken()), result =>
            {
                if (pageNumber > 1 && ContentManagementData?.Result != null && result?.Result != null)
                {
                    result.Result.InsertRange(0, ContentManagementData.Result);
                }
                ContentManagementData = result;
            });

            // The paging counters are only refreshed when the page has items. After an empty or
            // failed load they keep the previous values, and CurrentPage keeps any increment
            // LoadMore already made.
            if (ContentManagementData != null && ContentManagementData.Count > 0)
            {
                CurrentPage = ContentManagementData.PageNumber;
                TotalItems = ContentManagementData.TotalItems;
                TotalPages = ContentManagementData.TotalPages;
            }
        }

        /// <summary>
        ///     Navigates to the content details page.
        /// </summary>
        /// <param name="contentManagementData">The content item.</param>
        /// <returns>Awaitable task.</returns>
        private async Task NavigateToCmsDetailsPage(CrwContentManagementData contentManagementData)
        {
            if (contentManagementData != null)
            {
                var param = new NavigationParameters
                {
                    { "CmsMenuItem", contentManagementData },
                    { "PageTitle", _lookup.Description }                 
                };
                await Navigation.NavigateAsync("CmsContentDetailsPage", param);
            }
        }

        /// <summary>
        /// Loads the more.
        /// </summary>
        /// <returns>Awaitable task.</returns>
        private async Task LoadMore()
        {
            // Both checks have to pass before the next page is requested. With 3 pages of 20 and
            // 45 items in total, loading stops once page 3 is current. If ContentManagementData
            // were still null here, reading Count would throw.
            if (CurrentPage < TotalPages && ContentManagementData.Count < TotalItems)
            {
                var currentPage = CurrentPage;
                // CurrentPage moves forward before the request is made. An empty result leaves it
                // advanced, so the next tap asks for the page after that one.
                CurrentPage = currentPage + 1;
                await GetContentListAsync(CurrentPage);
            }
        }
        #endregion
    }
}
