/*
 * Shows one next-of-kin record and lets the user open the add/edit page for it. OnNavigatedTo
 * decides where the record comes from: it is either fetched by id through the crew service or
 * passed in whole as a navigation parameter, and the contact list height is then recomputed from
 * the number of contacts. Two bool properties drive an accordion of personal and contact sections,
 * and the toggle command keeps at most one of them open. The IsPrimaryAlreadyExist flag received
 * on arrival is forwarded to the add/edit page. The ShouldRefreshNOKList flag received on arrival
 * is handed back on leaving, so the next page can decide whether to reload its list.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class NextOfKinDetailsPageViewModel : SeafarerBaseViewModel
    {
        readonly IPageDialogService _pageDialogService;
        readonly ICrewService _crewService;
        readonly ISettingService _settingService;

        private NextOfKinDetails _nextOfKinDetails;
        private DelegateCommand<object> _expandTaskListCommand;
        /// <summary>
        /// Open state of the personal section; ShowAndCollapseTaksList closes the contact section
        /// whenever it opens this one.
        /// </summary>
        private bool _personalDetailListVisibility;
        private bool _contactDetailListVisibility;
        /// <summary>
        /// Height for the contact list control, derived only in SetContactDetailsListHeightRequest
        /// as 64 per contact.
        /// </summary>
        private int _ContactDetailsListHeightRequest;
        private DelegateCommand _navigateToAddEditNOKDetailPageCommand;
        /// <summary>
        /// Received from the list page and passed unchanged to the add/edit page.
        /// </summary>
        private bool _isPrimaryAlreadyExist;

        /// <summary>
        /// Copied from the ShouldRefreshNOKList parameter on every arrival and echoed out in
        /// OnNavigatedFrom, so an arrival without that key resets it to false.
        /// </summary>
        private bool ShouldRefreshNextOfKinList; // MAKE SURE THIS VALUE IS SET TO TRUE ONLY WHEN NAVIGATING BACK FROM ADD/EDIT PAGE

        public NextOfKinDetailsPageViewModel(IExceptionService exService, ISecurityService securityService,
            IPageDialogService pageDialogService, ICrewService crewService, ISettingService settingService,
            INavigationService navigationService, IEventAggregator eventAggregator) : base(exService, securityService, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _settingService = settingService;

            _crewService = crewService;
        }

        /// <summary>
        /// The view passes "0" for the personal section or "1" for the contact section as the
        /// command parameter.
        /// </summary>
        public DelegateCommand<object> ExpandTaskListCommand =>
            _expandTaskListCommand ?? (_expandTaskListCommand = new DelegateCommand<object>(ShowAndCollapseTaksList));
        /// <summary>
        /// The lambda awaits the navigation so that its Busy handling completes inside the command.
        /// </summary>
        public DelegateCommand NavigateToAddEditNOKDetailPageCommand => _navigateToAddEditNOKDetailPageCommand ?? (_navigateToAddEditNOKDetailPageCommand = new DelegateCommand(async () => await NavigateToAddEditNOKDetailPageAsync()));

        public NextOfKinDetails NextOfKinDetails
        {
            get => _nextOfKinDetails;
            set => SetProperty(ref _nextOfKinDetails, value);
        }

        public bool PersonaldetailListVisibility
        {
            get => _personalDetailListVisibility;
            set => SetProperty(ref _personalDetailListVisibility, value);
        }
        public bool ContactDetailListVisibility
        {
            get => _contactDetailListVisibility;
            set => SetProperty(ref _contactDetailListVisibility, value);
        }

        public int ContactDetailsListHeightRequest
        {
            get => _ContactDetailsListHeightRequest;
            set => SetProperty(ref _ContactDetailsListHeightRequest, value);
        }
        public bool IsPrimaryAlreadyExist
        {
            get => _isPrimaryAlreadyExist;
            set => SetProperty(ref _isPrimaryAlreadyExist, value);
        }

        /// <summary>
        /// async void, so navigation does not wait for the fetch and the page can appear before
        /// NextOfKinDetails is filled.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Localized labels for the titles and the yes/no values shown on the page.
            var keys = new List<string> { "PersonalDetailsTitle", "FirstNameTitle", "LastNameTitle", "NationalityTitle", "DobTitle", "Relationship", "GenderTitle", "ContactDetailsTitle", "Beneficiary", "Yes", "No", "Dependant" };
            SetSelectedLanguageByKey(keys);
            if (parameters.ContainsKey("IsPrimaryAlreadyExist"))
            {
                IsPrimaryAlreadyExist = parameters.GetValue<bool>("IsPrimaryAlreadyExist");
            }

            // Any arrival that carries an id fetches the record from the crew service.
            if (parameters.ContainsKey("NextOfKinId"))
            {
                var NextOfKinId = parameters.GetValue<string>("NextOfKinId");
                await GetNextKinDetails(NextOfKinId);
            }

            // With an id and ShouldRefreshNOKDetail set to true, the record is fetched a second
            // time, after the fetch above.
            if (parameters.ContainsKey("NextOfKinId") && parameters.ContainsKey("ShouldRefreshNOKDetail")
                && parameters.GetValue<bool>("ShouldRefreshNOKDetail"))
            {
                var NextOfKinId = parameters.GetValue<string>("NextOfKinId");
                await GetNextKinDetails(NextOfKinId);
            }
            // A record passed in whole replaces any fetched one, because this step runs after the
            // fetches. The height is recomputed here because no fetch has set it.
            if (parameters.ContainsKey("NextOfKinDetail"))
            {
                NextOfKinDetails = parameters.GetValue<NextOfKinDetails>("NextOfKinDetail");
                SetContactDetailsListHeightRequest();
            }

            // Evaluated on every arrival, so a pending refresh is cleared unless a true
            // ShouldRefreshNOKList comes in again.
            ShouldRefreshNextOfKinList = parameters.ContainsKey("ShouldRefreshNOKList") &&
                                         parameters.GetValue<bool>("ShouldRefreshNOKList");
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Added to the parameters of the outgoing navigation, so the next page's OnNavigatedTo
            // can read it, as NextOfKinListPageViewModel does.
            parameters.Add("ShouldRefreshNOKList", ShouldRefreshNextOfKinList);
        }

        /// <summary>
        /// Gets Next of kin details
        /// </summary>
        /// <param name="nextofkinId">nextofkinId</param>
        private async System.Threading.Tasks.Task<bool> GetNextKinDetails(string nextofkinId)
        {
            // Returns false when offline or on any exception and true after a completed load.
            // OnNavigatedTo ignores the result.
            try
            {
                // Without a connection the user gets an alert and no service call is made.
                if (!IsDataConnectionEnabled())
                {
                    // IsPopUpDisplayed stays true only while the alert is awaited.
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(Resources.SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }

                // Runs the service call with the current cancellation token, and the second lambda
                // stores the result in NextOfKinDetails.
                await InvokeAsync(() => _crewService.GetNextOfKinDetails(nextofkinId, GetCurrentCancellationToken()), result => NextOfKinDetails = result);

                // Contacts with a blank description get one from three known type ids; any other
                // id keeps its blank description, and a null contact list is skipped by the
                // null-conditional call.
                NextOfKinDetails.ContactDetails?.ForEach(x =>
                    {
                        if (string.IsNullOrWhiteSpace(x.CommunicationTypeDescription))
                        {
                            switch (x.CommunicationTypeId)
                            {
                                case "VSHP00000001":
                                    x.CommunicationTypeDescription = "Email";
                                    break;
                                case "VSHP00000002":
                                    x.CommunicationTypeDescription = "Telephone";
                                    break;
                                case "VSHP00000004":
                                    x.CommunicationTypeDescription = "Mobile";
                                    break;
                            }
                        }
                    });
                // Recomputed after the fetch so that the list height matches the new contact
                // count.
                SetContactDetailsListHeightRequest();
                return true; // return true after success call.
            }
            catch (Exception ex)
            {
                // The error is reported through the base exception service while IsPopUpDisplayed
                // is true.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// Setting Height of Contact List Control
        /// </summary>
        private void SetContactDetailsListHeightRequest()
        {
            // If the record or its contact list is null, the previous height is left unchanged.
            if (NextOfKinDetails != null && NextOfKinDetails.ContactDetails != null)
            {
                // Each contact row is given 64 units, so 3 contacts give 3 * 64 = 192.
                ContactDetailsListHeightRequest = NextOfKinDetails.ContactDetails.Count() * 64;
            }
        }

        /// <summary>
        /// Accordion Effect control Methods
        /// </summary>
        /// <param name="parameter"></param>
        private void ShowAndCollapseTaksList(object parameter)
        {
            try
            {
                // Toggling is ignored once the session has timed out.
                if (App.IsSessionOut)
                    return;

                // A non-string parameter becomes null and, like any value other than "0" or "1",
                // matches no case and changes nothing.
                switch (parameter as string)
                {
                    case "0":
                        // Opening the personal section closes the contact section; tapping it
                        // again only closes it.
                        if (!PersonaldetailListVisibility)
                        {
                            PersonaldetailListVisibility = true;
                            ContactDetailListVisibility = false;
                        }
                        else
                        {
                            PersonaldetailListVisibility = false;
                        }
                        break;
                    case "1":
                        // Mirror of the case above for the contact section.
                        if (!ContactDetailListVisibility)
                        {
                            ContactDetailListVisibility = true;
                            PersonaldetailListVisibility = false;
                        }
                        else
                        {
                            ContactDetailListVisibility = false;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }
        /// <summary>
        /// Navigate to add Edit Next of Kin Page
        /// </summary>
        private async System.Threading.Tasks.Task NavigateToAddEditNOKDetailPageAsync()
        {
            // Sends the record currently shown, which may still be null if no fetch has completed.
            var parameters = new NavigationParameters
            {
                { "NextOfKinDetail", NextOfKinDetails},
                { "IsPrimaryAlreadyExist",IsPrimaryAlreadyExist}
            };

            try
            {
                // Busy is true for the duration of the navigation, and the finally block clears it
                // on both success and failure.
                Busy = true;
                await Navigation.NavigateAsync("AddEditNextOfKinDetailPage", parameters);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
                Busy = false;
            }
            finally
            {
                Busy = false;
            }
        }
    }
}
