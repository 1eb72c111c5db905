/*
 * Shows web content on a page, either from a URL passed in navigation or as HTML built from CMS
 * content. OnNavigatedTo reads the navigation parameters. When a CMS descriptor is present, it
 * calls GetVLoyaltyRegistrationDetails, which checks connectivity, fetches the CMS JSON through
 * the base InvokeAsync helper and hands it to RenderPage. RenderPage turns each body block into
 * HTML via CmsContent and wraps the result in a styled document assigned to HtmlContent.
 * GetCMSContent is a separate path that fetches a URL from the crew service.
 */
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class WebContentPageViewModel : SeafarerBaseViewModel
    {
        readonly IPageDialogService _pageDialogService;
        readonly IContentService _contentService;
        readonly ICrewService _crewService;
        private UrlWebViewSource _url;
        private string _pageTitle;
        private HtmlWebViewSource _htmlContent;
        private TermsAndConditionsCMS _termsAndConditionsCMS;

        /// <summary>
        /// The page sources' setters go through SetProperty, so the web view is notified when they
        /// change.
        /// </summary>
        public UrlWebViewSource Url
        {
            get { return _url; }
            set { SetProperty(ref _url, value); }
        }

        public string PageTitle
        {
            get { return _pageTitle; }
            set { SetProperty(ref _pageTitle, value); }
        }
        public HtmlWebViewSource HtmlContent
        {
            get { return _htmlContent; }
            set { SetProperty(ref _htmlContent, value); }
        }
        public TermsAndConditionsCMS TermsAndConditionsCMS
        {
            get { return _termsAndConditionsCMS; }
            set { SetProperty(ref _termsAndConditionsCMS, value); }
        }
        public WebContentPageViewModel(IExceptionService exService,
            IContentService contentService, ICrewService crewService,
             IPageDialogService pageDialogService
            , ISecurityService securityService, INavigationService navigationService,
            IEventAggregator eventAggregator)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _crewService = crewService;
            _contentService = contentService;
        }

        /// <summary>
        /// Parameter keys are matched as written and each is optional; a value of the wrong type
        /// becomes null through the as cast.
        /// </summary>
        public async override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Busy = true;
            if (parameters.ContainsKey("URL"))
            {
                Url = new UrlWebViewSource
                {
                    Url = parameters["URL"] as string
                };
            }
            if (parameters.ContainsKey("pagetitle"))
            {
                PageTitle = parameters["pagetitle"] as string;
            }
            // Only a CMS parameter triggers a fetch, and only when its value is a
            // TermsAndConditionsCMS.
            if (parameters.ContainsKey("CMS"))
            {
                TermsAndConditionsCMS = (parameters["CMS"] as TermsAndConditionsCMS);
                if (TermsAndConditionsCMS != null)
                {
                    await GetVLoyaltyRegistrationDetails(TermsAndConditionsCMS.CmsId, TermsAndConditionsCMS.Token, TermsAndConditionsCMS.CdnHash);
                }
            }
        }

        /// <summary>
        /// Returns true only when content was fetched and rendered; offline, empty and failed
        /// fetches return false. The finally clears Busy on every path, including the early offline
        /// return.
        /// </summary>
        async Task<bool> GetVLoyaltyRegistrationDetails(string CmsId, string Token, string CdnHash)
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    // Marks the alert as open for as long as it is shown.
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }
                Busy = true;
                string CmsDetails = null;
                // CmsDetails is set only from this callback, so it stays null unless a result is
                // passed back.
                await this.InvokeAsync(() => _contentService.GetCmsDetails(CmsId, Token, CdnHash, GetCurrentCancellationToken()),
                                              result =>
                                              {
                                                  CmsDetails = result;
                                              }, null, true, true);
                if (CmsDetails.IsNotNullOrWhiteSpace())
                {
                    RenderPage(CmsDetails);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // Exceptions from the fetch or from RenderPage's JSON parsing are logged under
                // this class name and reported as false.
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex);
                IsPopUpDisplayed = false;
                return false;
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Expects JSON with a story.content.body array; a missing level gives a null lookup that
        /// throws, and the caller's catch absorbs it. Blocks are converted in array order and
        /// concatenated.
        /// </summary>
        void RenderPage(string contentCMS)
        {
            JObject json = JObject.Parse(contentCMS);
            var arrayContent = json["story"]["content"]["body"].Children().ToList();
            var htmlContent = string.Empty;
            foreach (var item in arrayContent)
            {
                // Absent keys become null fields rather than errors.
                var cmsContent = new CmsContent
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
                htmlContent += cmsContent.GetHtml();
            }
            // The viewport meta scales the page to the device width, and the campaign style sheet
            // is inlined into the head.
            HtmlContent = new HtmlWebViewSource
            {
                Html = $"<!DOCTYPE html>" +
                $"<html lang='en' xmlns='http://www.w3.org/1999/xhtml'>" +
                $"<head><meta charset='utf-8' />" +
                $"<meta name='viewport' content='width=device-width,initial-scale=1'><title></title><style>" +
                $"  {HtmlStyleContant.CampaignStyle}" +
                $"</style></head>" +
                $"<body>" +
                $"<div class='box'>" +
                $"{htmlContent}" +
                $"</div></body></html>"
            };
        }
        async Task GetCMSContent()
        {
            // When offline, shows the same alert and returns without fetching.
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
                return;
            }
            // Strips every double quote from the returned string, so a URL that arrives as a
            // quoted JSON string becomes the bare address.
            await this.InvokeAsync(() => _crewService.GetCMSContent(GetCurrentCancellationToken()),
                                               resultEvents => { Url = new UrlWebViewSource { Url = resultEvents.Replace("\"", string.Empty) }; }
                                                , null, true, false);
        }
    }
}
