/*
 * Lists the seafarer's next-of-kin records and navigates from them to the detail or add page. The
 * list either arrives as a navigation parameter or is loaded through the crew service, and setting
 * it updates a visibility flag that is true only for a non-empty list. Before either navigation,
 * it works out from the loaded list whether any record is primary and sends that flag along. A
 * true ShouldRefreshNOKList received on arrival triggers a reload and is passed on when leaving,
 * matching the flag exchanged by NextOfKinDetailsPageViewModel.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class NextOfKinListPageViewModel : SeafarerBaseViewModel
    {
        private DelegateCommand<NextOfKinDetails> _NavigateToNOKDetailPageCommand;
        private List<NextOfKinDetails> _NextOfKinList;
        private DelegateCommand _NavigateToAddNOKDetailPageCommand;
        private readonly ICrewService _crewService;
        private ISettingService _settingService;
        /// <summary>
        /// Assigned only when a true ShouldRefreshNOKList arrives, so once true it stays true for
        /// the life of this instance and is sent out at every departure.
        /// </summary>
        private bool ShouldRefreshNextOfKinList;
        private bool IsFromNotificationMessage;
        private bool _IsNextOfKinListVisible;

        public NextOfKinListPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator, 
            ISettingService settingService, ICrewService crewService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _crewService = crewService;
            _settingService = settingService;
        }

        public List<NextOfKinDetails> NextOfKinList
        {
            get => _NextOfKinList;
            set
            {
                // SetProperty reports whether the value changed, and visibility is recomputed only
                // on a change. A null or empty list hides the list.
                var IsSetTrue = SetProperty(ref _NextOfKinList, value);
                if (IsSetTrue)
                {
                    IsNextOfKinListVisible = (value != null && value.Any()) ? true : false;
                }
            }
        }

        public bool IsNextOfKinListVisible
        {
            get => _IsNextOfKinListVisible;
            set => SetProperty(ref _IsNextOfKinListVisible, value);
        }

        /// <summary>
        /// The command parameter is the tapped record; only its NextOfKinId is sent, and the
        /// details page fetches the rest.
        /// </summary>
        public DelegateCommand<NextOfKinDetails> NavigateToNOKDetailPageCommand => _NavigateToNOKDetailPageCommand ?? (_NavigateToNOKDetailPageCommand = new DelegateCommand<NextOfKinDetails>(async (NextOfKinDetails) => await NavigateToNextOfKinDetailsPageAsync(NextOfKinDetails)));
        /// <summary>
        /// ObservesProperty re-evaluates the !Busy condition whenever Busy changes, so the add
        /// command is disabled while a navigation is in progress.
        /// </summary>
        public DelegateCommand NavigateToAddNOKDetailPageCommand => _NavigateToAddNOKDetailPageCommand ?? (_NavigateToAddNOKDetailPageCommand = new DelegateCommand(async () => await NavigateToAddEditNOKDetailPageAsync(), () => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// Navigate to Next of Kin Details Page
        /// </summary>
        /// <param name="nextOfKinDetails">Next of Kin</param>
        private async System.Threading.Tasks.Task NavigateToNextOfKinDetailsPageAsync(NextOfKinDetails nextOfKinDetails)
        {
            try
            {
                if (App.IsSessionOut)
                    return;
                // No list loaded yet counts as no primary record.
                var isPrimaryAlreadyExist = NextOfKinList != null ? NextOfKinList.Any(nok => nok.IsPrimary == true) : false;
                var parameters = new NavigationParameters
                {
                    { "NextOfKinId", nextOfKinDetails.NextOfKinId},
                    {"IsPrimaryAlreadyExist",isPrimaryAlreadyExist }
                };
                // A null record throws when its NextOfKinId is read, and that exception ends in
                // the catch below.
                await Navigation.NavigateAsync("NextOfKinDetailsPage", parameters);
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
            // Computed outside the try, so the same primary check is sent to the add page.
            var isPrimaryAlreadyExist = NextOfKinList != null ? NextOfKinList.Any(nok => nok.IsPrimary == true) : false;
            var parameters = new NavigationParameters
            {
                { "IsPrimaryAlreadyExist",isPrimaryAlreadyExist}
            };

            try
            {
                // Busy disables the add command until the finally block clears it.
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

        /// <summary>
        /// Get next of kin list
        /// </summary>
        private async System.Threading.Tasks.Task<bool> GetNextOfKinList()
        {
            try
            {
                // Without a connection the base alert is shown, the call is skipped and any
                // existing list is kept.
                if (!IsDataConnectionEnabled())
                {
                    await NoInternetConnectionDisplayAlert();
                    return false;
                }

                // The stored result goes through the NextOfKinList setter, which also updates
                // IsNextOfKinListVisible.
                await InvokeAsync(() => _crewService.GetNextOfKinList(GetCurrentCancellationToken()), result => NextOfKinList = result);
                
                return true; // return true after success call.
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// On Naviagted To Method
        /// </summary>
        /// <param name="parameters"></param>
        public async override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            var keys = new List<string> { "NextOfKinListTitle" };
            SetSelectedLanguageByKey(keys);

            if (parameters.ContainsKey("IsFromNotificationMessage"))
            {
                IsFromNotificationMessage = parameters.GetValue<bool>("IsFromNotificationMessage");
            }

            // A list passed in is shown directly, without a service call.
            if (parameters.ContainsKey("NextOfKinList"))
            {
                NextOfKinList = parameters.GetValue<List<NextOfKinDetails>>("NextOfKinList");
            }

            // A reload is triggered only by a true flag, and the flag is stored after the reload
            // so it can be passed on when leaving.
            if (parameters.ContainsKey("ShouldRefreshNOKList") && parameters.GetValue<bool>("ShouldRefreshNOKList"))
            {
                await GetNextOfKinList();
                ShouldRefreshNextOfKinList = parameters.GetValue<bool>("ShouldRefreshNOKList");
            }

            // Arrivals from a notification or from the profile checklist also reload. Each
            // matching condition loads separately, so a true refresh flag plus a notification key
            // gives two loads.
            if (parameters.ContainsKey(NavigationParams.NotificationMessage))
            {
                await GetNextOfKinList();
            }

            if (parameters.ContainsKey("ProfileChecklistPage"))
            {
                await GetNextOfKinList();
            }
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Passes the stored refresh flag to the page navigated to next.
            parameters.Add("ShouldRefreshNOKList", ShouldRefreshNextOfKinList);
        }
    }
}
