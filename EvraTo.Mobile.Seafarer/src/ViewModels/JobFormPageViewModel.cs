/*
 * Shows a job form in a web view whose address comes from navigation parameters. OnNavigatingTo
 * sets the title from "Description", fetches a form URL by "Id" through GetJotForm, then looks in
 * "AdditionalData" for the first job-form entry and builds a URL from its Url and QueryParameters.
 * Because that step runs last, its URL replaces one fetched by id when both are given. Busy is
 * raised for the whole navigation and cleared in finally.
 */
using System;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Services;
using Prism;
using Prism.Unity;
using Prism.Events;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Models;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using EvraTo.Mobile.Seafarer.Event;
using EvraTo.Mobile.Seafarer.Resources;
using System.Threading.Tasks;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class JobFormPageViewModel : SeafarerBaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        private readonly ICrewService _crewService;
        public JobFormPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService,
            IEventAggregator eventAggregator,
            IPageDialogService pageDialogService,
            ICrewService crewService) : base(exService, securityService, navigationService,eventAggregator)
        {
            _dialogService = pageDialogService;
            _crewService = crewService;
        }

        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            Busy = true;
            try
            {

                if (parameters.ContainsKey("Description"))
                {
                    PageTitle = parameters.GetValue<string>("Description");
                }
                if (parameters.ContainsKey("Id"))
                {
                    await GetJotForm(parameters.GetValue<string>("Id"));
                }
                var data = new List<AdditionalMessageData>();
                if (parameters.ContainsKey("AdditionalData"))
                {
                    data = parameters.GetValue<List<AdditionalMessageData>>("AdditionalData");
                }

                var Data = data.Where(x => x.Type == (int)Models.Enums.MessageAdditionalDataType.Jobforms).FirstOrDefault();


                // The entry's Data is turned back into text and parsed as JSON into URLData.
                URLData UrlData = JsonConvert.DeserializeObject<URLData>(Data.Data.ToString());
                if (UrlData != null)
                {

                    // The string converts implicitly to a WebViewSource; the query string is
                    // appended after "?" as given, with no encoding here.
                    Source =(WebViewSource)(UrlData.Url + "?" + UrlData.QueryParameters);
                }

            }
            catch (Exception ex)
            {

            }
            finally
            {
                Busy = false;
            }
        }
        public override async void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        string _pageTitle;
        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                SetProperty(ref _pageTitle, value);
            }
        }

        WebViewSource _source;
        public WebViewSource Source
        {
            get => _source;
            set => SetProperty(ref _source, value);
        }

        private async Task GetJotForm(string id)
        {
            try
            {

                // Without a data connection an alert is shown, with IsPopUpDisplayed true while it
                // is open, and the method returns leaving Source unchanged.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information
                        , "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device"
                        , "OK");
                    IsPopUpDisplayed = false;
                    return;
                }
                Busy = true;

                JotFormResponse jotForm = null;
                // InvokeAsync runs the call with the current cancellation token, and the callback
                // stores the response in jotForm for the line below.
                await InvokeAsync(() => _crewService.GetJotFormById(id, GetCurrentCancellationToken())
                    , (result) =>
                    {
                        jotForm = result;
                    }, resetBusyIndicator: true);

                Source =(WebViewSource)(jotForm?.Url + "/");
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                // Errors are reported under this view model's type name, with IsPopUpDisplayed set
                // true around the call.
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }
    }
}
