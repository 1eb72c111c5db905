/*
 * Loads the marital status options and the seafarer's profile through the crew service, preselects
 * the option that matches the profile, and sends the chosen option's identifier back as an update.
 * OnNavigatedTo loads the localized strings and then calls GetMaritalStatus. Both commands can run
 * only while Busy is false. Save outcomes reach the page through the inherited status flags and
 * text, not through return values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Resources;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class MaritalStatusAddEditPageViewModel : SeafarerBaseViewModel
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly ICrewService _crewService;
        private List<MaritalStatus> _maritalStatusList;
        private MaritalStatus _selectedMaritalStatus;
        private DelegateCommand _saveMaritalStatusCommand;
        private DelegateCommand _closeStatusCommand;

        public List<MaritalStatus> MaritalStatusList
        {
            get => _maritalStatusList;
            set { SetProperty(ref _maritalStatusList, value); }
        }

        public MaritalStatus SelectedMaritalStatus
        {
            get => _selectedMaritalStatus;
            set { SetProperty(ref _selectedMaritalStatus, value); }
        }

        /// <summary>
        /// Created on first access and cached; ObservesProperty re-evaluates the !Busy guard
        /// whenever Busy changes, so the button enables and disables itself.
        /// </summary>
        public DelegateCommand SaveMaritalStatusCommand =>
            _saveMaritalStatusCommand ??= new DelegateCommand(async () => await UpdateMaritalStatus(), () => !Busy).ObservesProperty(() => Busy);

        public DelegateCommand CloseStatusCommand =>
          _closeStatusCommand ??= new DelegateCommand(async () => await CloseStatusCommandAction(), () => !Busy).ObservesProperty(() => Busy);

        public MaritalStatusAddEditPageViewModel(IExceptionService exService, ISecurityService securityService, IPageDialogService pageDialogService,
            ICrewService crewService, INavigationService navigationService, IEventAggregator eventAggregator)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _crewService = crewService;
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // These keys must be loaded here because UpdateMaritalStatus later reads
            // "SuccessfullyUpdated" and "TryAgain" through GetDynamicStringByKey.
            List<string> keys = new List<string>() { "MaritalStatusDetailsTitle", "MaritalStatusTitle", "Save", "SuccessfullyUpdated", "TryAgain" };
            SetSelectedLanguageByKey(keys);
            await GetMaritalStatus();
        }

        public async Task GetMaritalStatus()
        {
            // The alert does not end the method: once it is dismissed, both service calls still
            // run.
            if (!IsDataConnectionEnabled())
            {
                // The flag brackets the awaited alert, so it is true only while the dialog is
                // showing.
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
            }
            // Stays null if InvokeAsync never runs the callback, in which case MaritalStatusList
            // is set to null and no preselection happens below.
            List<MaritalStatus> statusList = null;
            await InvokeAsync(() => _crewService.GetAllMaritalStatus(GetCurrentCancellationToken()), (result) =>
            {
                statusList = result;
            });
            MaritalStatusList = statusList;

            CrewMemberDetails crewDetails = null;
            await InvokeAsync(() => _crewService.GetSeafarerProfileDetail(GetCurrentCancellationToken()), (result) =>
            {
                crewDetails = result;
            });

            if (crewDetails != null && crewDetails.MaritalStatusId != null && MaritalStatusList != null)
            {
                // Only the option's Identifier is lowercased, so a profile value "abc" matches an
                // option "ABC", but a profile value "ABC" matches nothing. With no match,
                // FirstOrDefault leaves the selection null.
                SelectedMaritalStatus = MaritalStatusList.Where(x => x.Identifier.ToLower().Equals(crewDetails.MaritalStatusId)).FirstOrDefault();
            }
        }

        public async Task UpdateMaritalStatus()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                }
                // An empty selection shows a prompt and returns before any service call. The
                // finally block still clears Busy.
                if (SelectedMaritalStatus == null)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.MaritalStatusTitle, SeafarerResources.SelectMaritalStatus, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                // Defaults to false, so if the callback never runs, the save counts as failed and
                // "TryAgain" is shown.
                bool status = false;
                // The service receives a single entry named "MaritalStatusId" holding the selected
                // option's Identifier.
                Dictionary<string, object> maritalStatus = new Dictionary<string, object>();
                maritalStatus.Add("MaritalStatusId", SelectedMaritalStatus.Identifier);
                await InvokeAsync(() => _crewService.UpdateMaritalStatus(maritalStatus, GetCurrentCancellationToken()), (result) =>
                {
                    status = result;
                });

                if (status)
                {
                    // The success and failure branches set the same three flags to opposite
                    // values, so the page shows exactly one of the two outcomes.
                    StatusVisibility = true;
                    SuccessVisibility = true;
                    UpdateFailed = false;
                    StatusText = GetDynamicStringByKey("SuccessfullyUpdated");
                }
                else
                {
                    StatusVisibility = true;
                    SuccessVisibility = false;
                    UpdateFailed = true;
                    StatusText = GetDynamicStringByKey("TryAgain");
                }
            }
            catch (Exception ex)
            {
                // The exception is passed to the inherited Exception.Error with this type's name
                // and then swallowed. The status flags keep their earlier values.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
            }
        }

        private async Task CloseStatusCommandAction()
        {
            try
            {
                // Setting Busy first disables both commands during back navigation, which blocks
                // repeated taps. Because the catch swallows errors, the reset after it always
                // runs.
                Busy = true;
                await Navigation.GoBackAsync();
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }
    }
}
