/*
 * Shows a piece of CMS content in a web view, chosen by navigation parameters: a passed content
 * item, an item fetched by id, or help guidance for a named page. Each route ends by fetching the
 * story JSON through the content service with the item's CmsId, Token and CdnHash. Each body block
 * is then turned into HTML through CmsContent.GetHtml and wrapped in a full page that HtmlSource
 * exposes to the view. Item content gets a header with title, summary and end date, while guidance
 * content gets the blocks alone. The item route shares _crwContentManagementData and CmsDetails
 * between fetching and rendering, so the item must be set before its details are fetched.
 */
using System.Linq;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Services;
using Prism.Events;
using EvraTo.Mobile.Seafarer.Models;
using System;
using Newtonsoft.Json.Linq;
using Prism.Mvvm;
using EvraTo.Mobile.Seafarer.Services.Services;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Utility;
using Newtonsoft.Json;
using EvraTo.Mobile.Seafarer.Resources;
using Prism.Commands;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class CmsContentDetailsPageViewModel : SeafarerBaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        private readonly IContentService _contentService;
        /// <summary>
        /// Set from navigation or by the id lookup. GetCmsContentDetails reads it for the fetch
        /// keys, and RenderPage reads it for the header.
        /// </summary>
        private CrwContentManagementData _crwContentManagementData;
        /// <summary>
        /// Last fetched story JSON for the item route. Only the service callback assigns it, so it
        /// keeps an earlier value if the callback does not run.
        /// </summary>
        private string CmsDetails;
        private WebViewSource htmlSource;

        private string _pageTitle;
        /// <summary>
        /// Bound by the view; assigning a new HtmlWebViewSource replaces the page shown.
        /// </summary>
        public WebViewSource HtmlSource
        {
            get => htmlSource;
            set => SetProperty(ref htmlSource, value);
        }
        public string PageTitle
        {
            get { return _pageTitle; }
            set { SetProperty(ref _pageTitle, value); }
        }
        public CmsContentDetailsPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator, IPageDialogService pageDialogService, IContentService contentService)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _dialogService = pageDialogService;
            _contentService = contentService;
        }

        #region Events
        public async override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // PageTitle is set first, so a "Description" parameter, read later, overrides it.
            if (parameters.ContainsKey("PageTitle"))
            {
                PageTitle = parameters.GetValue<string>("PageTitle");
            }
            // A passed item is rendered directly. The fetch is awaited, so rendering finishes
            // before the remaining parameters are handled.
            if (parameters.ContainsKey("CmsMenuItem"))
            {
                _crwContentManagementData = parameters.GetValue<CrwContentManagementData>("CmsMenuItem");
                await GetCmsContentDetails();
            }
            if (parameters.ContainsKey("Description"))
            {
                PageTitle = parameters.GetValue<string>("Description");
            }
            // The id route first replaces _crwContentManagementData with the looked-up item, then
            // fetches its details. If both "CmsMenuItem" and "Id" are present, details are fetched
            // and rendered twice, the second time for the id's item.
            if (parameters.ContainsKey("Id"))
            {
                var id = parameters.GetValue<string>("Id");
                await GetCmsContentItemById(id);
                await GetCmsContentDetails();
            }

            if (parameters.ContainsKey("pageName"))
            {
                var pageName = parameters.GetValue<string>("pageName");
                // Called without await because GetCmsHelpContent is async void, so this method
                // returns before the guidance is loaded.
                GetCmsHelpContent(pageName);
            }

        }

        /// <summary>
        /// Only stores the looked-up item; rendering is left to the GetCmsContentDetails call that
        /// follows it.
        /// </summary>
        private async Task GetCmsContentItemById(string id)
        {
            try
            {
                if (!(IsDataConnectionEnabled()))
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(Resources.SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                Busy = true;
                // The callback overwrites the shared item, which the following detail fetch then
                // uses for its keys.
                await InvokeAsync(() => _contentService.GetCmsContentItemById(id, GetCurrentCancellationToken()),
                (result=>_crwContentManagementData=result), null, true, true);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        private async Task<bool> GetCmsContentDetails()
        {
            try
            {
                if (!(IsDataConnectionEnabled()))
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(Resources.SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }

                Busy = true;
                // Reads the shared item, so on the id route it must run after
                // GetCmsContentItemById has stored its result.
                await InvokeAsync(() => _contentService.GetCmsDetails(_crwContentManagementData.CmsId, _crwContentManagementData.Token,_crwContentManagementData.CdnHash, GetCurrentCancellationToken()),
                (result => CmsDetails = result), null, true, true);
                // When the fetched text is empty or whitespace, nothing is rendered and false is
                // returned, leaving the previous HtmlSource in place.
                if (!CmsDetails.IsNotNullOrWhiteSpace()) return false;
                RenderPage(CmsDetails);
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
                // The finally block clears Busy on every exit, including the no-connection return
                // and caught exceptions.
                Busy = false;
            }
        }

        #endregion

        /// <summary>
        /// To render the CMS HTML content in UI
        /// </summary>
        private void RenderPage(string contentCMS)
        {
            // Expects JSON with a story.content.body array. Each element becomes one CmsContent
            // whose GetHtml output is appended in order. Invalid JSON or a missing level throws,
            // and GetCmsContentDetails catches this and returns false.
            var jCont = JObject.Parse(contentCMS);
            var body = jCont["story"]["content"]["body"].Children().ToList();
            string elemString = string.Empty;
            CmsContent model;
            foreach (var item in body)
            {
                // A missing key yields null through ?., so GetHtml sees absent properties as null
                // fields.
                model = new CmsContent
                {
                    text = item["text"]?.ToString(),
                    type = item["type"]?.ToString(),
                    strong = item["strong"]?.ToString(),
                    component = item["component"]?.ToString(),
                    image = item["image"]?.ToString(),
                    style = item["style"]?.ToString(),
                    height = item["height"]?.ToString(),
                    alt_text = item["alt_text"]?.ToString(),
                    video = item["video"]?.ToString(),
                    link = item["link"]?.ToString()
                };
                elemString += model.GetHtml();
            }
            var htmlSource = new HtmlWebViewSource();
            // The header holds the item's title. The summary block follows only when Summary is
            // not blank, and the end-date block only when EndDate is set. In the date pattern,
            // "{0}" passes through date formatting unchanged and is then filled by String.Format
            // with the day number run through GetSuffixInDate.
            htmlSource.Html = @"<!DOCTYPE html> <html lang='en' xmlns='http://www.w3.org/1999/xhtml'><head> <meta charset='utf-8' /> <meta name='viewport' content='width=device-width,initial-scale=1'> <title></title> <style>  " + HtmlStyleContant.CampaignStyle + @"</style> </head> <body> <div class='box'> <div class='row header'> <h1 id='head'>" + _crwContentManagementData.Summary.Title + @"</h1> " + (String.IsNullOrWhiteSpace(_crwContentManagementData.Summary.Summary) ? String.Empty : ("<hr/><div id='detailLabel'>Description :</div>" + "<div id='detail'>" + _crwContentManagementData.Summary.Summary +"</div>")) +
                          (String.IsNullOrWhiteSpace(_crwContentManagementData?.EndDate?.ToString()) ? String.Empty : (@"<hr/><div id = 'detailLabel'>Active until :</div><div id='detail'>" + String.Format(_crwContentManagementData?.EndDate?.ToString("d{0} MMM yyyy hh:mm tt"), _crwContentManagementData?.EndDate?.Day.ToString().GetSuffixInDate()) + "</div>")) +
                          @" </div> <div class='row content'>" + elemString + @"</div> </div> </body> </html>";
            this.HtmlSource = htmlSource;
        }

        /// <summary>
        /// Get the Guidance CMS Content
        /// </summary>
        private async void GetCmsHelpContent(string pageName)
        {
            // Stays null unless the guidance callback assigns it; null skips the detail fetch.
            CmsGuidance _cmsGuidance = null;
            // Busy is not set for the guidance lookup itself. The detail overload below sets and
            // clears it.
            if (!(IsDataConnectionEnabled()))
            {
                IsPopUpDisplayed = true;
                await _dialogService.DisplayAlertAsync(Resources.SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
            }
            else
            {
                await InvokeAsync(() => _contentService.GetHelpCMSGuidance(pageName, GetCurrentCancellationToken()),
                (result => { _cmsGuidance = result; }));
                if (_cmsGuidance != null)
                {
                    await GetCmsContentDetails(_cmsGuidance);
                }
            }
        }

        /// <summary>
        /// Guidance overload: the same fetch as the item version, but using the guidance's keys and
        /// rendering through RenderGuidancePage.
        /// </summary>
        private async Task<bool> GetCmsContentDetails(CmsGuidance cmsGuidance)
        {
            try
            {
                if (!(IsDataConnectionEnabled()))
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(Resources.SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }

                Busy = true;
                // A local variable that shadows the field and starts as null on each call, so no
                // story text from the item route or an earlier call carries over.
                string CmsDetails = null;
                await InvokeAsync(() => _contentService.GetCmsDetails(cmsGuidance.CmsId, cmsGuidance.Token,cmsGuidance.CdnHash, GetCurrentCancellationToken()),
                (result => { CmsDetails = result; }), null, true, true);
                if (CmsDetails.IsNotNullOrWhiteSpace())
                {
                    RenderGuidancePage(CmsDetails);
                    return true;
                }
                return false;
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

        /// <summary>
        /// To render the Guidance CMS Content
        /// </summary>
        private void RenderGuidancePage(string contentCMS)
        {
            // The same block-to-HTML loop as RenderPage, written with explicit null checks instead
            // of ?., giving the same field values.
            var jCont = JObject.Parse(contentCMS);
            var body = jCont["story"]["content"]["body"].Children().ToList();
            string elemString = string.Empty;
            CmsContent model;
            foreach (var item in body)
            {
                model = new CmsContent
                {
                    text = item["text"] != null ? item["text"].ToString() : null,
                    type = item["type"] != null ? item["type"].ToString() : null,
                    strong = item["strong"] != null ? item["strong"].ToString() : null,
                    component = item["component"] != null ? item["component"].ToString() : null,
                    image = item["image"] != null ? item["image"].ToString() : null,
                    style = item["style"] != null ? item["style"].ToString() : null,
                    height = item["height"] != null ? item["height"].ToString() : null,
                    alt_text = item["alt_text"] != null ? item["alt_text"].ToString() : null,
                    video = item["video"] != null ? item["video"].ToString() : null,
                    link = item["link"] != null ? item["link"].ToString() : null,
                };
                elemString += model.GetHtml();
            }
            var htmlSource = new HtmlWebViewSource();
            // Guidance pages get no header; the blocks go straight into the styled box.
            htmlSource.Html = @"<!DOCTYPE html><html lang='en' xmlns='http://www.w3.org/1999/xhtml'><head><meta charset='utf-8' /><meta name='viewport' content='width=device-width,initial-scale=1'><title></title><style>  " + HtmlStyleContant.CampaignStyle + @"</style></head><body><div class='box'>" + elemString + @"</div></body></html>";
            this.HtmlSource = htmlSource;
        }
    }
}
