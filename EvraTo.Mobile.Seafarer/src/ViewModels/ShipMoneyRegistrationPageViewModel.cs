/*
 * Fetches CMS content for the ship money registration page and turns it into a list of carousel
 * slides bound to the view. On navigation, a guidance record is requested by page name. If one
 * comes back, its id, token and hash are used to fetch the content body, which RenderPage parses
 * as JSON. Each network step first checks for a data connection and shows an alert instead when
 * there is none. The URL tap command opens a slide's button link in the system browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using Xamarin.Essentials;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class ShipMoneyRegistrationPageViewModel: SeafarerBaseViewModel
    {
        private readonly ICrewService _crewService;
        private IPageDialogService _dialogService;
        private readonly IContentService _contentService;

        /// <summary>
        /// Backing field for CarouselList; RenderPage replaces the whole list rather than editing
        /// it in place, so the view gets one change notification per render.
        /// </summary>
        private List<CarouselItem> _carouselList;

        public List<CarouselItem> CarouselList
        {
            get => _carouselList;
            set { SetProperty(ref _carouselList, value, () => CarouselList); }
        }

        /// <summary>
        /// Built on first read and reused; the command parameter is the slide's ButtonUrl.
        /// </summary>
        private DelegateCommand<string> _openUrlTapCommand;
        public DelegateCommand<string> OpenUrlTapCommand => _openUrlTapCommand ??
                                                    (_openUrlTapCommand = new DelegateCommand<string>(async (url) => await OpenURl(url)));

        public ShipMoneyRegistrationPageViewModel(IExceptionService exService, ISecurityService securityService,
            INavigationService navigationService, IEventAggregator eventAggregator,
            ICrewService crewService, IContentService contentService, IPageDialogService pageDialogService
            ) :
            base(exService, securityService, navigationService, eventAggregator)
        {
            _crewService = crewService;
            _contentService = contentService;
            _dialogService = pageDialogService;
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The page key selects which CMS guidance record is requested; because this override
            // is async void, the caller cannot await the content load.
            await GetVLoyaltyRegistrationContent(PageLibrary.ShipMoneyRegistrationPage);
        }

        private async Task GetVLoyaltyRegistrationContent(string pageName)
        {
            // Stays null unless the InvokeAsync callback runs with a result; while null no details
            // request is made and the carousel keeps its previous value.
            CmsGuidance cmsGuidance = null;

            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
            }
            else
            {
                await InvokeAsync(() => _contentService.GetHelpCMSGuidance(pageName, GetCurrentCancellationToken()), result =>
                {
                    cmsGuidance = result;
                });

                if (cmsGuidance != null)
                {
                    await GetVLoyaltyRegistrationDetails(cmsGuidance);
                }

            }
        }

        /// <summary>
        /// Returns true only when non-blank content was fetched and passed to RenderPage; it
        /// returns false when offline, on blank content, or after an exception, which is logged
        /// through the base Exception service. The finally block clears Busy on every path,
        /// including the offline return that happens before Busy is set.
        /// </summary>
        private async Task<bool> GetVLoyaltyRegistrationDetails(CmsGuidance cmsGuidance)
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
                Busy = true;
                string CmsDetails = null;

                await InvokeAsync(() => _contentService.GetCmsDetails(cmsGuidance.CmsId, cmsGuidance.Token, cmsGuidance.CdnHash, GetCurrentCancellationToken()), result =>
                {
                    CmsDetails = result;
                }, null, true, true);

                if (CommonExtension.IsNotNullOrWhiteSpace(CmsDetails))
                {
                    RenderPage(CmsDetails);
                    return true;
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

            return false;
        }

        /// <summary>
        /// Parse and the story.content.body lookup sit outside the try, so malformed JSON or a
        /// missing path throws back to GetVLoyaltyRegistrationDetails and is logged there; errors
        /// while reading the steps are swallowed by the empty catch.
        /// </summary>
        private void RenderPage(string contentCMS)
        {
            var jsonResult = JObject.Parse(contentCMS);
            var stepList = jsonResult["story"]["content"]["body"].Children().ToList();
            try
            {
                foreach (JToken step in stepList)
                {


                    // This is a substring test on the literal, so a component of either
                    // "carouselList" or "carousel" matches. When several steps match, each one
                    // replaces CarouselList and the last one wins.
                    if ("carouselList".Contains(step["component"]?.ToString()))
                    {
                        var carouselText = new List<CarouselItem>();

                        var carouselList = step["carousel"].Children().ToList();
                        foreach (JToken carousel in carouselList)
                        {
                            // ButtonText is the text of the first Button child that has a text
                            // key, and ButtonUrl is the url inside the first child whose link has
                            // one, so the text and the URL can come from different children.
                            carouselText.Add(new CarouselItem()
                            {
                                Title = carousel["carousel_title"]?.ToString(),
                                Description = carousel["carousel_description"]?.ToString(),
                                Image = carousel["carousel_image"]?["filename"]?.ToString(),
                                ButtonText = carousel["Button"]?.Children().Where(child => child["text"] != null)?.Select(child => child["text"])?.FirstOrDefault()?.ToString(),
                                ButtonUrl = carousel["Button"]?.Children().Where(child => child["link"] != null)?.Select(child => child["link"])
                                    ?.Where(child => child["url"] != null)?.Select(child => child["url"])?.FirstOrDefault()?.ToString()
                            });
                        }

                        CarouselList = carouselText;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Null or blank URLs are ignored. UriBuilder supplies the http scheme when the string has
        /// none, so a bare host name still opens.
        /// </summary>
        private async Task OpenURl(string url)
        {
            if (url != null && !string.IsNullOrWhiteSpace(url))
            {
                Uri Url = new UriBuilder(url).Uri;
                await Browser.OpenAsync(Url, BrowserLaunchMode.SystemPreferred);
            }
        }


    }
}
