/*
 * Shows the crew member's current status and next available date, and lets them edit and save that
 * date. OnNavigatedTo sets the displayed status from navigation parameters or from the stored
 * "FriendStatus" app property, loads availability through CrewingService, and can open the page
 * straight in edit mode. Save checks the typed date, copies contract length and unit from the last
 * loaded response, and sends the update; a non-null response ends edit mode. RefreshAvailability
 * and RefreshPencilledAssignments go back to the previous page in the outgoing navigation
 * parameters.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using System.Collections.Generic;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Interface;
using System.Globalization;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class AvailabilityPageViewModel : SeafarerBaseViewModel, INavigatedAware
    {
        public AvailabilityPageViewModel(IExceptionService exService, ISecurityService securityService,
                                         INavigationService navigationService,
                                         IPageDialogService pageDialogService,
                                         IEventAggregator eventAggregator,
                                         ICrewingService crewService,
                                         IAppSettings appSettings) : base(exService, securityService, navigationService, eventAggregator)
        {
            CrewingService = crewService;
            _pageDialogService = pageDialogService;
        }

        // Decalaration ----------Service------------
        public ICrewingService CrewingService { get; }

        // Declaration -----------Variable--------------------
        private DelegateCommand _backCommand;
        private DelegateCommand _editCommand;
        private DelegateCommand _saveCommand;

        string _currentStatus;
        /// <summary>
        /// Holds the display text, not the raw status: values pass through
        /// GetDisplayCrewCurrentStatus, so "vacation" shows as the Unavailable resource text.
        /// </summary>
        public string CurrentStatus
        {
            get { return _currentStatus; }
            set { SetProperty(ref _currentStatus, value); }
        }

        bool _editAvailabilitySelected;
        /// <summary>
        /// Switches the page between view and edit mode. Back reads it to leave edit mode instead
        /// of leaving the page.
        /// </summary>
        public bool EditAvailabilitySelected
        {
            get { return _editAvailabilitySelected; }
            set { SetProperty(ref _editAvailabilitySelected, value); }
        }
        AvailabilityResponse _availabilityResponce;
        /// <summary>
        /// Holds the last response from a load or an update. Save reads contract length and unit
        /// through the backing field. After an update that returns nothing, it is replaced by an
        /// empty object.
        /// </summary>
        public AvailabilityResponse AvailabilityResponse
        {
            get { return _availabilityResponce; }
            set { SetProperty(ref _availabilityResponce, value); }
        }

        string _editNextAvailableDate;
        /// <summary>
        /// Holds the raw text the user typed. Edit clears it, so SaveCommand stays disabled until
        /// something is entered.
        /// </summary>
        public string EditNextAvailableDate
        {
            get { return _editNextAvailableDate; }
            set { SetProperty(ref _editNextAvailableDate, value); }
        }
        /// <summary>
        /// Rebuilt from scratch on every valid save, so no values carry over from an earlier
        /// attempt.
        /// </summary>
        AvailabilityInput _availabilityInput;
        private readonly IPageDialogService _pageDialogService;

        // Declaration -----------Command Binding--------------------
        public DelegateCommand BackCommand => _backCommand ?? (_backCommand = new DelegateCommand(async () => await Back(), () => !Busy).ObservesProperty(() => Busy));
        /// <summary>
        /// Like the other commands, it is created on first access and disabled while Busy is true.
        /// </summary>
        public DelegateCommand EditCommand => _editCommand ?? (_editCommand = new DelegateCommand(() => Edit(), () => !Busy).ObservesProperty(() => Busy));
        /// <summary>
        /// Can-execute is checked again whenever Busy or EditNextAvailableDate changes. An empty or
        /// whitespace-only date therefore disables Save without a dialog.
        /// </summary>
        public DelegateCommand SaveCommand => _saveCommand ?? (_saveCommand = new DelegateCommand(async () => await Save(), () => !Busy && !string.IsNullOrWhiteSpace(EditNextAvailableDate)).ObservesProperty(() => Busy).ObservesProperty(() => EditNextAvailableDate));

        /// <summary>
        /// In edit mode, Back only leaves edit mode and stays on the page. Otherwise it navigates
        /// back with the refreshAvailability flag.
        /// </summary>
        private async Task Back()
        {
            try
            {
                // After the session has timed out, the command does nothing.
                if (App.IsSessionOut) return;

                if (EditAvailabilitySelected)
                    EditAvailabilitySelected = !EditAvailabilitySelected;
                else
                {
                    var parameter = new NavigationParameters();
                    parameter.Add("refreshAvailability", RefreshAvailability);

                    await Navigation.GoBackAsync(parameter);
                }
            }
            catch (Exception ex)
            {
                // IsPopUpDisplayed is true only while the error is handed to the exception
                // service.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }

        }

        /// <summary>
        /// Enters edit mode and marks availability for refresh in two places: the view model flag
        /// and the stored app property. It also clears the date text so the user starts from an
        /// empty field.
        /// </summary>
        private void Edit()
        {
            if (App.IsSessionOut) return;

            EditAvailabilitySelected = true;
            RefreshAvailability = true;
            AppProperties.SetAppProperty<bool>(Services.Helpers.Key.RefreshAvailability, true);
            EditNextAvailableDate = string.Empty;
        }

        /// <summary>
        /// Checks run in this order: connection, date format, not in the past, not more than a year
        /// ahead. The update is sent only if all of them pass.
        /// </summary>
        private async Task Save()
        {
            try
            {
                if (App.IsSessionOut) return;

                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    // Busy is reset here so the commands stay enabled after the warning.
                    Busy = false;

                    return;
                }
                // Exact-format parse with the invariant culture, so '/' matches a literal slash
                // separator. Day comes first, so "3/4/2025" is 3 April. Two-digit years follow the
                // calendar's two-digit-year rule.
                string[] formats = {"dd/MM/yyyy", "dd/M/yyyy", "d/M/yyyy", "d/MM/yyyy",
                    "dd/MM/yy", "dd/M/yy", "d/M/yy", "d/MM/yy"};

                // DateTimeStyles.None allows no surrounding whitespace, so " 3/4/2025" with a
                // leading space fails and shows the format error. "31/12/24" parses through the
                // two-digit-year rule.
                if (!string.IsNullOrEmpty(EditNextAvailableDate) && DateTime.TryParseExact(EditNextAvailableDate, formats,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out DateTime NewNextDate))
                {
                    // The parsed date has a midnight time, like DateTime.Today, so today's date
                    // itself is accepted.
                    if (NewNextDate < DateTime.Today)
                    {
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"),
                            GetDynamicStringByKey("FutureAvailabilityMessage"),
                            GetDynamicStringByKey("ButtonOk"));
                        IsPopUpDisplayed = false;

                        return;
                    }

                    // The upper bound is inclusive. A date exactly one year from today is
                    // accepted; the day after it is rejected.
                    if (NewNextDate > DateTime.Today.AddYears(1))
                    {
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"),
                            GetDynamicStringByKey("FutureYearAvailabilityYearErrorMsg"),
                            GetDynamicStringByKey("ButtonOk"));
                        IsPopUpDisplayed = false;
                        return;
                    }

                    _availabilityInput = new AvailabilityInput();
                    _availabilityInput.fromDate = NewNextDate;
                   
                    // If nothing has been loaded yet, the contract length and unit keep their
                    // default values in the input.
                    if (_availabilityResponce != null)
                    {
                        _availabilityInput.contractLength = _availabilityResponce.ContractLength;
                        _availabilityInput.contractLengthUnit = _availabilityResponce.ContractUnitType;
                    }
                    await UpdateAvailabilityDetails(_availabilityInput);
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"),
                        GetDynamicStringByKey("IncorrectDateFormatErrorMsg"),
                        GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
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
        /// Busy is true for the duration of the call. The InvokeAsync callback assigns the result
        /// to AvailabilityResponse.
        /// </summary>
        private async Task GetAvailabilityDetails()
        {
            try
            {
                Busy = true;

                await InvokeAsync<AvailabilityResponse>(() => CrewingService.GetAvailabilityDetails(GetCurrentCancellationToken()), (result) => AvailabilityResponse = result);

                Busy = false;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }
        /// <summary>
        /// Success is judged only by whether AvailabilityResponse is non-null once the call
        /// completes.
        /// </summary>
        private async Task UpdateAvailabilityDetails(AvailabilityInput availabilityInput)
        {
            try
            {
                Busy = true;

                await InvokeAsync<AvailabilityResponse>(() => CrewingService.UpdateAvailabilityDetails(availabilityInput, GetCurrentCancellationToken()), (result) => AvailabilityResponse = result);

                Busy = false;

                if (AvailabilityResponse != null)
                {
                    EditAvailabilitySelected = false;
                    // Sets the same refresh markers as Edit, now that the stored date has changed.
                    AppProperties.SetAppProperty<bool>(Services.Helpers.Key.RefreshAvailability, true);
                    RefreshAvailability = true;

                }
                else
                {
                    // Replaced with an empty object so bindings still have an instance to read,
                    // then an error dialog is shown.
                    AvailabilityResponse = new AvailabilityResponse();

                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"),
                        GetDynamicStringByKey("UpdateNextAvailableDateErrorMsg"),
                        GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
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
        /// The comparison ignores case through ToLower. "Vacation" maps to Unavailable and
        /// "APPLICANT" maps to Onshore. Any other value, including null or empty, is returned
        /// unchanged.
        /// </summary>
        private string GetDisplayCrewCurrentStatus(string CurrentStatus)
        {
            return !(string.IsNullOrEmpty(CurrentStatus)) && CurrentStatus.ToLower().Equals("vacation") ? SeafarerResources.Unavailable
                : !(string.IsNullOrEmpty(CurrentStatus)) && CurrentStatus.ToLower().Equals("applicant") ? SeafarerResources.Onshore : CurrentStatus;
        }

        /// <summary>
        /// Each parameter key is checked in turn, and several can apply at once, so later branches
        /// overwrite earlier ones. For example, CrewCurrentStatus replaces a status set by the
        /// notification branch. Because the method is async void, every failure must be caught
        /// here.
        /// </summary>
        public async override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            try
            {
                List<string> keys = new List<string>()
                {
                    "Availability", "CurrentStatus", "NextAvailable", "Edit", "Save",
                    "Error", "FutureAvailabilityMessage", "ButtonOk",
                    "FutureYearAvailabilityYearErrorMsg", "IncorrectDateFormatErrorMsg", "UpdateNextAvailableDateErrorMsg"
                };

                SetSelectedLanguageByKey(keys);

                if (parameters.ContainsKey("IsFromNotificationMessage"))
                {
                    IsFromNotificationMessage = parameters.GetValue<bool>("IsFromNotificationMessage");
                }

                if (parameters.ContainsKey(NavigationParams.NotificationMessage))
                {
                    // The Properties indexer throws KeyNotFoundException when "FriendStatus" is
                    // absent; the catch below handles it.
                    CurrentStatus = Application.Current.Properties["FriendStatus"].ToString();
                    CurrentStatus = GetDisplayCrewCurrentStatus(CurrentStatus);

                    await GetAvailabilityDetails();

                    // Edit runs after the load, so the page opens in edit mode with an empty date
                    // field.
                    Edit();
                }
                if (parameters.ContainsKey("CurrentStatus"))
                {
                    CurrentStatus = (string)parameters["CurrentStatus"];

                    CurrentStatus = GetDisplayCrewCurrentStatus(CurrentStatus);
                    await GetAvailabilityDetails();
                }
                if (parameters.ContainsKey("EditAvailabilityDate") && parameters.GetValue<bool>("EditAvailabilityDate"))
                {
                    Edit();
                    // In this branch the stored status is shown as is, without the display
                    // mapping.
                    CurrentStatus = Application.Current.Properties["FriendStatus"].ToString();
                }

                if (parameters.ContainsKey("CrewCurrentStatus"))
                {
                    string currentCrewStatus = parameters.GetValue<string>("CrewCurrentStatus");
                    CurrentStatus = GetDisplayCrewCurrentStatus(currentCrewStatus);
                }

                if (parameters.ContainsKey("AvailabilityResponse"))
                {
                    // A response passed in replaces any response loaded by the branches above.
                    AvailabilityResponse = parameters.GetValue<AvailabilityResponse>("AvailabilityResponse");
                }

                if (parameters.ContainsKey("RefreshPencilledAssignments"))
                {
                    RefreshPencilledAssignments = parameters.GetValue<bool>("RefreshPencilledAssignments");
                }
                // Entered from the profile checklist. Edit mode starts only if ShowEdit is present
                // and true, and the details are loaded afterwards.
                if (parameters.ContainsKey("ProfileChecklistPage"))
                {
                    if (parameters.ContainsKey("ShowEdit"))
                    {
                        bool isEdit = parameters.GetValue<bool>("ShowEdit");
                        if (isEdit)
                        {
                            Edit();
                        }
                    }
                    CurrentStatus = Application.Current.Properties["FriendStatus"].ToString();
                    CurrentStatus = GetDisplayCrewCurrentStatus(CurrentStatus);
                    await GetAvailabilityDetails();
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }

        bool _RefreshAvailability;
        /// <summary>
        /// Set true by Edit and by a successful update. It is never cleared within this view model.
        /// </summary>
        public bool RefreshAvailability
        {
            get { return _RefreshAvailability; }
            set { SetProperty(ref _RefreshAvailability, value); }
        }

        bool _refreshPencilledAssignments;
        public bool RefreshPencilledAssignments
        {
            get => _refreshPencilledAssignments;
            set { SetProperty(ref _refreshPencilledAssignments, value); }
        }

        bool IsFromNotificationMessage;

        /// <summary>
        /// The flags are added before the base call, so they travel with the outgoing navigation
        /// parameters.
        /// </summary>
        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            parameters.Add("refreshAvailability", RefreshAvailability);
            parameters.Add("RefreshPencilledAssignments", RefreshPencilledAssignments);
            base.OnNavigatedFrom(parameters);
        }
    }
}
