/*
 * Lets a seafarer view and change their place of birth. On navigation it loads localized labels,
 * warns if there is no data connection, then fetches the profile through the crew service and
 * fills PlaceOfBirth. The update command checks the text, sends it as a one-entry dictionary and
 * shows a success or retry status through flags on the base class. Both commands can run only
 * while Busy is false, and the update and close actions set Busy themselves, so repeated taps are
 * blocked while work is in progress.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using System.Collections.Generic;
using EvraTo.Mobile.Seafarer.Models;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class AddEditPlaceOfBirthPageViewModel : SeafarerBaseViewModel
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly ICrewService _crewService;
        private DelegateCommand _updatePlaceOFBirthCommand;
        private DelegateCommand _closeStatusCommand;

        private string _placeOfBirth;
        public string PlaceOfBirth
        {
            get { return _placeOfBirth; }
            set { SetProperty(ref _placeOfBirth, value); }
        }

        /// <summary>
        /// Both commands are created on first access and reused; ObservesProperty re-runs the !Busy
        /// check whenever Busy changes, so buttons bound to them enable and disable with it.
        /// </summary>
        public DelegateCommand CloseStatusCommand => _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(async () => await CloseStatusCommandAction(), () => !Busy).ObservesProperty(() => Busy));
        public DelegateCommand UpdatePlaceOFBirthCommand => _updatePlaceOFBirthCommand ?? (_updatePlaceOFBirthCommand = new DelegateCommand(async () => await UpdatePlaceOfBirth(), () => !Busy).ObservesProperty(() => Busy));

        public AddEditPlaceOfBirthPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService,
            IEventAggregator eventAggregator, IPageDialogService pageDialogService, ICrewService crewService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _crewService = crewService;
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            List<string> keys = new List<string> { "PlaceofBirthDetailsTitle", "PlaceOfBirthInstruction", "EnteryourPlaceofBirth", "Save", "PlaceOfBirthDetail", "EnterPlaceOfBirth", "ButtonOk" };
            SetSelectedLanguageByKey(keys);

            // The missing-connection alert only warns; the profile fetch below still runs
            // afterwards.
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
            }

            CrewMemberDetails crewDetails = null;
            // crewDetails is set only if InvokeAsync calls the callback with a result; otherwise
            // it stays null and the field keeps its current value.
            await InvokeAsync(() => _crewService.GetSeafarerProfileDetail(GetCurrentCancellationToken()),
                (CrewMemberDetails result) =>
                {
                    crewDetails = result;
                });
            // A profile with no place of birth leaves PlaceOfBirth unchanged, so an empty field
            // stays empty for the user to fill.
            if (crewDetails != null && crewDetails.PlaceOfBirth != null)
            {
                PlaceOfBirth = crewDetails.PlaceOfBirth;

            }
        }

        public async Task UpdatePlaceOfBirth()
        {
            // Returns before Busy is set, so there is nothing to reset on this path.
            if (App.IsSessionOut) return;
            // Busy is raised before the connection check so both commands stay disabled while the
            // alert is open; this early return is outside the try, hence the explicit reset.
            Busy = true;
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
                Busy = false;
                return;
            }
            try
            {
                // Whitespace-only input such as "   " counts as empty; the alert uses keys loaded
                // in OnNavigatedTo.
                if (string.IsNullOrWhiteSpace(PlaceOfBirth))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("PlaceOfBirthDetail"), GetDynamicStringByKey("EnterPlaceOfBirth"), GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
                    Busy = false;
                    return;
                }

                bool res = false;
                var birthPlace = new Dictionary<string, Object>();
                // The service receives the value under the single key PlaceOfBirth.
                birthPlace.Add("PlaceOfBirth", PlaceOfBirth);
                await InvokeAsync(() => _crewService.UpdatePlaceOfBirth(birthPlace, GetCurrentCancellationToken()),
                    (bool result) =>
                    {
                        res = result;
                    });
                // res starts false, so if the callback never runs the user sees the TryAgain
                // status rather than success.
                if (res)
                {
                    StatusVisibility = true;
                    SuccessVisibility = true;
                    UpdateFailed = false;
                    StatusText = SeafarerResources.SuccessfullyUpdated;

                }
                else
                {
                    StatusVisibility = true;
                    SuccessVisibility = false;
                    UpdateFailed = true;
                    StatusText = SeafarerResources.TryAgain;

                }

            }
            catch (Exception ex)
            {
                // IsPopUpDisplayed is held true while the error is reported.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            finally
            {
                // Runs on every exit from the try, including the validation return, so Busy is
                // always released.
                Busy = false;
            }
        }
        /// <summary>
        /// Navigates back from the status view; Busy is cleared after the catch, so it is reset
        /// whether or not GoBackAsync throws.
        /// </summary>
        async Task CloseStatusCommandAction()
        {
            try
            {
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
