/*
 * Refreshes the home page either from the network or, when there is no data connection, from the
 * local store. Online, RefreshHomePage awaits GetSeafarerBio, which loads the bio and then starts
 * background loaders for assignments, summaries, the task summary and UpdateSeafarerBio. It then
 * awaits the safety lookup downloads and the upload of offline safety reports before returning.
 * UpdateSeafarerBio copies the bio into Application.Current.Properties and stored settings, picks
 * the loyalty panel state and reconciles the stored travel record. All of this is driven by the
 * shared _cached flag, which decides the first argument to each service call, and by
 * IsPullToRefresh, which keeps a pull gesture from starting a second refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Telerik.XamarinForms.Chart;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Resources;
using DLToolkit.Forms.Controls;
using System.Reflection;
using System.ComponentModel;
using EvraTo.Mobile.Seafarer.Event;
using EvraTo.Mobile.Seafarer.Utility;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public partial class HomePageViewModel : SeafarerBaseViewModel
    {
        #region Private Methods

        private async Task RefreshHomePage(bool onPullToRefresh)
        {
            try
            {
                // A pull-to-refresh that is still running makes any new call return at once. Only
                // calls with onPullToRefresh true set this flag, so ordinary refreshes are not
                // blocked by each other.
                if (IsPullToRefresh)
                    return;

                // Each crew service call in this file receives !_cached, so an OTP login or a
                // pull-to-refresh passes false where an ordinary refresh passes true.
                _cached = AppProperties.GetProperty<bool>(Key.LoginUsingOtp) || onPullToRefresh;
                if (onPullToRefresh)
                {
                    IsPullToRefresh = true;
                }
                if (IsDataConnectionEnabled())
                {
                    // GetSeafarerBio returns true only when the bio call delivered a non-null bio,
                    // and this assignment overwrites whatever its error callback stored in the
                    // same field.
                    isGetNextAssignmentSuccess = await GetSeafarerBio(onPullToRefresh);
                    if (isGetNextAssignmentSuccess)
                    {
                        // Global settings and campaign tasks are loaded in parallel, and only
                        // after the bio succeeded.
                        await Task.WhenAll(
                                      GetGlobalSetting(true),
                                      GetCampaignTasks(onPullToRefresh)
                                      );
                        // The OTP flag is cleared after a successful refresh, so later ordinary
                        // refreshes compute _cached as false unless they come from a pull.
                        if (_cached)
                            AppProperties.SetAppProperty<bool>(Key.LoginUsingOtp, false);
                    }
                    // On the online path the pull flag is cleared whether or not the bio loaded.
                    IsPullToRefresh = false;

                }
                else
                {
                    // get stuff from local sqlite db
                    SeafarereCrewID = GetSeafarereCrewID();
                    // Offline, every list is read from the local store, keyed by the crew id saved
                    // on the last online refresh.
                    LstAllTask = await _settingService.GetTaskListByUser(SeafarereCrewID);
                    TravelResponsesFromDb = await _settingService.GetTravelResponseByCrewId(SeafarereCrewID);
                    FirstOrDefaultTravelResponse = TravelResponsesFromDb.FirstOrDefault();
                    fly2CTravel = await GetFly2CTravelAsync();
                    // Comparing with a null departure date yields false in C#, so with no stored
                    // travel the fly2C record is never applied.
                    if (fly2CTravel != null && fly2CTravel.DepartureDateTime < TravelResponsesFromDb.FirstOrDefault()?.DepartureDate)
                    {
                        SetTravelReponseForFly2C(fly2CTravel);
                    }
                    CatergorizeTasks(LstAllTask);
                    pencilledAssignment = await _settingService.GetPencilledAssignmentsByUser(SeafarereCrewID);
                    // With no stored pencilled assignments the count is zero rather than a null
                    // reference.
                    AssignmentCount = pencilledAssignment != null ? pencilledAssignment.Count() : 0;
                    DisplayFirstNextAssignment();

                    // Both assignment properties are filled only when a stored next-assignment
                    // response exists.
                    NextAssignment = await _settingService.GetNextAssignmentResponseByUser(SeafarereCrewID);
                    if (NextAssignment != null)
                    {
                        NextAssignment.NextAssignment = await _settingService.GetAssignment(SeafarereCrewID);
                    }
                    if (NextAssignment != null)
                    {
                        NextAssignment.CurrentAssignment = await _settingService.GetAssignment(SeafarereCrewID);
                    }

                    if (onPullToRefresh)
                    {
                        await Task.Delay(1);
                        IsPullToRefresh = false;
                    }
                }

                // On the online path TaskSummary is updated by a background task started in
                // GetSeafarerBio, so this check sees whatever it holds at this moment.
                if (TaskSummary != null && TaskSummary.Count > 0)
                {
                    NoTaskMessage = false;
                }
                else
                {
                    NoTaskMessage = true;
                }
                SetPolicy();
                IsDataLoaded = true;

                // Reset stops and zeroes the stopwatch, so the following Start always times from
                // zero after each office-mode refresh.
                if (App.OfficeModeVal)
                {
                    App.stopWatch.Reset();
                    if (!App.stopWatch.IsRunning)
                    {
                        App.stopWatch.Start();
                    }
                }
                // GetSeafarerBio sets Busy only for refreshes that are not pulls; it is cleared
                // here for both kinds.
                Busy = false;

            }

            catch (System.Exception ex)
            {
                // On failure the pull flag is cleared so a later pull can run, and
                // IsPopUpDisplayed is held true only while the error is reported.
                IsPullToRefresh = false;
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;

            }
            // Runs after both the normal and the failing path, including the early exit on a
            // failed bio.
            IsPullToRefresh = false;

        }

        /// <summary>
        /// To get seafarer bio profile
        /// </summary>
        /// <param name="onPullToRefresh"></param>
        /// <returns> bool status</returns>
        private async Task<bool> GetSeafarerBio(bool onPullToRefresh)
        {
            try
            {
                // Without a connection the user is alerted and false is returned, so
                // RefreshHomePage skips the settings and campaign loads.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }

                // The bio is replaced by an empty instance, so bindings see a non-null object
                // until the result callback assigns the loaded one.
                SeafarerBio = null;

                if (!onPullToRefresh)
                    Busy = true;
                SeafarerBio = new SeafarerBio();
                bool bioLoaded = false;

                // The success callback stores the bio and marks it loaded only when non-null. The
                // error callback sets the shared success field from whether an exception was
                // passed, but the caller overwrites that field with this method's return value.
                await InvokeAsync<SeafarerBio>(() => _crewService.GetSeafarerBio(!_cached, GetCurrentCancellationToken()),
                    result =>
                    {
                        SeafarerBio = result;
                        bioLoaded = result != null;
                    }, errorCallback: exception =>
                    {
                        if (exception != null)
                            isGetNextAssignmentSuccess = false;
                        else
                            isGetNextAssignmentSuccess = true;
                    });

                // check to avoid API calls when session expired
                if (IsSessionExpired)
                    return false;

                // The returned task is discarded, so an exception in UpdateSeafarerBio never
                // reaches this method's catch, and this method can return before its property
                // writes are done.
                _ = Task.Run(async () =>
                {
                    // A bio that did not come back leaves the stored crew data as it was.
                    if (bioLoaded)
                        await UpdateSeafarerBio();
                });

                //past-and-current-assignments
                crewProfile = null;
                // Each field is reset before its loader starts, so readers see the reset value
                // until the loader replaces it.
                _ = Task.Run(() => GetPastAndCurrentAssignment());

                nanSummaryList = new List<PencilledAssignments>();
                _ = Task.Run(() => GetNanSummaryList());
                nextAssignment = new AcceptedNextAssignment();
                _ = Task.Run(() => GetNextAssignmentSummary());
                documentSummary = null;
                _ = Task.Run(() => GetStaffUploadSummary());
                userTaskSummary = null;
                // If the summary call does not deliver a result, userTaskSummary stays null and
                // UpdateTaskSummary is called with null.
                _ = Task.Run(async () =>
                {
                    await this.InvokeAsync<Result<List<UserTaskGroup>>>(() => _crewService.GetTaskSummary(!_cached, GetCurrentCancellationToken()),
                      result =>
                      {
                          userTaskSummary = result;
                      });
                    UpdateTaskSummary(userTaskSummary);

                });
                // These two steps are awaited, so RefreshHomePage waits for the lookup downloads
                // and the report upload before it reads TaskSummary.
                await SaveSafetyObservationLookUpData();
                await SendOfflineSafetyReports();


                // set app globals
                await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                // The bio's load status, not the outcome of the background loaders, decides the
                // caller's next step.
                return bioLoaded;
            }
            catch (System.Exception ex)
            {
                // Busy is cleared here because RefreshHomePage only clears it on its own success
                // path.
                Busy = false;
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        private async Task SaveSafetyObservationLookUpData()
        {
            // Offline there is nothing to download, and the stored lookup lists stay as they are.
            if (!IsConnectionEnabled)
            {
                return;
            }
            _ = Task.Run(() => GetAndSavePotentialConsequenceList());
            _ = Task.Run(() => GetAndSaveOperationList());
            _ = Task.Run(() => GetAndSaveUnSafeActList());
            // Places, observation types and rules, which the report page reads offline.
            await GetSafetyRulesList();
            await GetSafetyTypeOfIncidents();
            await GetVRulesList();
            // Each lookup follows the same pattern: start with an empty list, keep a result only
            // if it is non-null, and save only when the list has entries, so an empty or missing
            // response makes no save call.
            List<PotentialConsequence> consequences = new List<PotentialConsequence>();
            await this.InvokeAsync<List<PotentialConsequence>>(() => _securityService.GetPotentialConsequences(GetCurrentCancellationToken()),
                       result =>
                       {
                           if (result != null)
                               consequences = result;
                       });
            if (consequences != null && consequences.Any())
            {
                await _settingService.SavePotentialConsequence(consequences);
            }
            List<SafetyOperation> operationlist = new List<SafetyOperation>();
            // The code string is passed to the service unchanged; the unsafe-act and
            // unsafe-condition calls below each pass their own.
            await this.InvokeAsync<List<SafetyOperation>>(() => _securityService.GetSafetyOperation(GetCurrentCancellationToken(), "NMOP"),
                       result =>
                       {
                           if (result != null)
                               operationlist = result;
                       });
            if (operationlist != null && operationlist.Any())
            {
                await _settingService.SaveSafetyOperations(operationlist);
            }

            List<SafetyUnsafeAct> unsafeActlist = new List<SafetyUnsafeAct>();
            await this.InvokeAsync<List<SafetyUnsafeAct>>(
                       () => _securityService.GetUnsafeAct(GetCurrentCancellationToken(), "DCSA"),
                       result =>
                       {
                           if (result != null)
                               unsafeActlist = result;
                       });
            if (unsafeActlist != null && unsafeActlist.Any())
            {
                await _settingService.SaveSafetyUnsafeAct(unsafeActlist);
            }
            List<SafetyUnsafeCondition> unsafeCondition = new List<SafetyUnsafeCondition>();
            await this.InvokeAsync<List<SafetyUnsafeCondition>>(() => _securityService.GetUnsafeCondition(GetCurrentCancellationToken(), "DASC"),
                       result =>
                       {
                           if (result != null)
                               unsafeCondition = result;
                       });
            if (unsafeCondition != null && unsafeCondition.Any())
            {
                await _settingService.SaveSafetyUnsafeCondition(unsafeCondition);
            }
            // Vessel and office tooltip lookups are fetched and saved separately.
            List<SafetyVesselTooltipLookUp> vesseltooltiplist = new List<SafetyVesselTooltipLookUp>();
            await this.InvokeAsync<List<SafetyVesselTooltipLookUp>>(() => _securityService.GetVesselObservationTooltip(GetCurrentCancellationToken()),
                       result =>
                       {
                           if (result != null)
                               vesseltooltiplist = result;
                       });
            if (vesseltooltiplist != null && vesseltooltiplist.Any())
            {
                await _settingService.SaveSafetyVesselToolTip(vesseltooltiplist);
            }
            List<SafetyOfficeTooltipLookUp> officetooltiplist = new List<SafetyOfficeTooltipLookUp>();
            await this.InvokeAsync<List<SafetyOfficeTooltipLookUp>>(() => _securityService.GetOfficeObservationTooltip(GetCurrentCancellationToken()),
                       result =>
                       {
                           if (result != null)
                               officetooltiplist = result;
                       });
            if (officetooltiplist != null && officetooltiplist.Any())
            {
                await _settingService.SaveSafetyOfficeToolTip(officetooltiplist);
            }
        }

        /// <summary>
        /// Update seafarer bio
        /// </summary>
        private async Task UpdateSeafarerBio()
        {

            #region Set Common Properties
            Assignment currentAssignment = new Assignment();

            // Pencilled assignments load in the background and are not awaited.
            _ = Task.Run(() => GetPencilledAssignments());

            // One chained assignment stores the crew id in the app properties, the view model
            // field and the app settings. The offline path and the loyalty block below read it
            // back from these.
            Application.Current.Properties["CrewID"] = SeafarereCrewID = _appSettings.CrewId = SeafarerBio.CRW_ID;

            Application.Current.Properties["CrewName"] = SeafarerBio.CRW_ForeName;
            Application.Current.Properties["PCN"] = SeafarerBio.PCN;
            Application.Current.Properties["FullName"] = SeafarerBio.CRW_ForeName + " " + SeafarerBio.CRW_SurName;
            Application.Current.Properties["LastName"] = SeafarerBio.CRW_SurName;
            Application.Current.Properties["FriendStatus"] = SeafarerBio.STS_FriendlyName;
            // The display name falls back to the surname whenever CommonExtension.IsValidName
            // rejects the forename.
            Application.Current.Properties["CrewDisplayName"] = CrewDisplayName = CommonExtension.IsValidName(SeafarerBio.CRW_ForeName) ? SeafarerBio.CRW_ForeName : SeafarerBio.CRW_SurName;
            Application.Current.Properties["NationalityId"] = SeafarerBio.NationalityId;

            // These four values go to the settings store, which is separate from the
            // Application.Current.Properties writes above.
            await _settingService.AddOrUpdateSetting(new AppSetting() { SettingName = "crewidQR", SettingValue = SeafarerBio.CRW_ID });
            await _settingService.AddOrUpdateSetting(new AppSetting() { SettingName = "crewnameQR", SettingValue = SeafarerBio.CRW_ForeName });
            await _settingService.AddOrUpdateSetting(new AppSetting() { SettingName = "pcnQR", SettingValue = SeafarerBio.PCN });
            await _settingService.AddOrUpdateSetting(new AppSetting() { SettingName = "lastnameQR", SettingValue = SeafarerBio.CRW_SurName });

            // Only a positive count marks messages as unread; zero or a negative count clears the
            // flag.
            if (SeafarerBio.NotificationUnreadCount > 0)
            {
                IsMobileAppMessageUnReaded = true;
            }
            else
            {
                IsMobileAppMessageUnReaded = false;
            }
            NotificationUnreadCount = SeafarerBio.NotificationUnreadCount;

            //check document lsit cached need update
            var prevDocumentListToken = Application.Current.Properties.ContainsKey("DocumentListCacheToken")
                ? Application.Current.Properties["DocumentListCacheToken"] as string : string.Empty;
            // The refresh flag is set when no token was stored or the token differs. Example:
            // stored "A", bio "B" gives true, and both "A" gives false. A null token from the bio
            // is stored as null, so the next refresh finds it blank and sets the flag again.
            if (string.IsNullOrWhiteSpace(prevDocumentListToken) || prevDocumentListToken != SeafarerBio.DocumentListCacheToken)
            {
                Application.Current.Properties["DocumentListCacheRefresh"] = true;
            }
            else
            {
                Application.Current.Properties["DocumentListCacheRefresh"] = false;
            }
            Application.Current.Properties["DocumentListCacheToken"] = SeafarerBio.DocumentListCacheToken;
            //end check document lsit cached need update
            AvailabilityResponse = AvailabilityResponse.ToAvailabilityResponse(SeafarerBio.AvailabilityResponse);
            SeafarerDetails SeafarerDetail = new SeafarerDetails()
            {
                CurrentStatus = SeafarerBio.STS_FriendlyName,
                DisplayName = CrewDisplayName
            };

            // Subscribers to CrewNameUpdateEvent receive the current status and display name.
            _eventAggregator.GetEvent<CrewNameUpdateEvent>().Publish(SeafarerDetail);

            // The availability date is shown only when the trimmed, lowercased status equals
            // "onshore" and there is no next assignment. A missing date, or one older than 60
            // days, switches to the second color. For example, a date 61 days ago takes the second
            // color and one 59 days ago keeps the first.
            if ("onshore".Equals(SeafarerBio?.STS_FriendlyName?.Trim()?.ToLower()) && SeafarerBio.NextAssignment == null)
            {
                AvailabilityColor = Color.FromHex("#020A08");
                AvailabilityDate = SeafarerBio.AvailabilityDate;
                if (SeafarerBio.AvailabilityDate == null || SeafarerBio.AvailabilityDate < DateTime.Now.AddDays(-60))
                {
                    AvailabilityColor = Color.FromHex("#FF451A");
                }

                ShowAvailabilltyDate = true;
            }
            else
            {
                ShowAvailabilltyDate = false;
            }

            // Any exception in the loyalty block is caught and ignored, so the travel section
            // below still runs.
            try
            {
                EvraTo.Mobile.Seafarer.Models.VLoyaltyCrewRegistrationStatusResponse status = null;
                string CrewID;

                CrewID = null;
                CrewID = Application.Current.Properties["CrewID"] as string;

                VLoyaltyAccessResponse vLoyaltyAccess = null;
                await this.InvokeAsync<VLoyaltyAccessResponse>(() => _crewService.GetCrewVLoyaltyAccess(!_cached, GetCurrentCancellationToken()),
                    result =>
                    {
                        vLoyaltyAccess = result;
                    });

                // The stored registration status is read first; the service is asked only when
                // needed.
                Models.VLoyaltyCrewRegistrationStatusResponse vLoyaltyStatus = await _settingService.GetVLoyaltyStatus();
                status = vLoyaltyStatus;

                // The registration status is fetched when the access response shows the panel and
                // nothing is stored, or on every OTP or pull refresh. A non-null result is then
                // saved for later refreshes.
                if (((vLoyaltyAccess != null && CrewID != null) && (vLoyaltyAccess.ShowVLoyaltyPanel && status == null)) || _cached)
                {
                    await this.InvokeAsync<Models.VLoyaltyCrewRegistrationStatusResponse>(() => _crewService.GetCrewVLoyaltyRegistrationStatus(!_cached, GetCurrentCancellationToken(), CrewID),
                       result =>
                       {
                           status = result;
                       });
                    if (status != null)
                    {
                        await _settingService.SaveVLoyaltyStatus(status);
                    }
                }


                // Branches are tried in order, so a registered crew member gets the points text
                // whatever ClientDisplayStatus holds. A status of "Registered" or
                // "PartialRegistration", lowercased, matches this branch.
                if (vLoyaltyAccess != null && vLoyaltyAccess.ShowVLoyaltyPanel && (status != null && ((!String.IsNullOrWhiteSpace(status?.RegistrationStatus?.ToLower() ?? null)) && ("registered".Contains((status?.RegistrationStatus?.ToLower() ?? String.Empty)) || "partialregistration".Contains((status?.RegistrationStatus?.ToLower() ?? String.Empty))))))
                {
                    var loyaltyName = vLoyaltyAccess.VLoyaltyName ?? "Loyalty";
                    // A null points total is shown as 0.
                    VoyageRewardText = $"You have {status.PointsTotal ?? 0} SeaStars";
                    IsVLoyaltyVisible = true;
                    Application.Current.Properties["IsVLoyaltyVisible"] = true;
                    IsVoyageRegistered = true;
                    ShowVLoyaltySiteButton = true;
                    VLoyaltyStoryBlokParam = "VLoyaltyPage";
                    VLoyaltyIconUrl = vLoyaltyAccess.VLoyaltyConfig?.IconUri;
                    VLoyaltySelectedIconUrl = vLoyaltyAccess.VLoyaltyConfig?.SelectedIconUri;
                    Application.Current.Properties["VLoyaltyIconUrl"] = vLoyaltyAccess.VLoyaltyConfig?.IconUri?.ToString();
                    Application.Current.Properties["VLoyaltySelectedIconUrl"] = vLoyaltyAccess.VLoyaltyConfig?.SelectedIconUri?.ToString();
                    Application.Current.Properties["VLoyaltyDisplayName"] = vLoyaltyAccess.VLoyaltyName ?? "Loyalty";
                }
                else if (vLoyaltyAccess != null && vLoyaltyAccess.ShowVLoyaltyPanel && vLoyaltyAccess.ClientDisplayStatus == 0)
                {
                    var loyaltyName = vLoyaltyAccess.VLoyaltyName ?? "Loyalty";
                    VoyageRewardText = $"{loyaltyName} Join Now";
                    IsVLoyaltyVisible = true;
                    Application.Current.Properties["IsVLoyaltyVisible"] = true;
                    IsVoyageRegistered = false;
                    ShowVLoyaltySiteButton = true;
                    VLoyaltyStoryBlokParam = "VLoyaltyRegisterPage";
                    VLoyaltyIconUrl = vLoyaltyAccess.VLoyaltyConfig?.IconUri;
                    VLoyaltySelectedIconUrl = vLoyaltyAccess.VLoyaltyConfig?.SelectedIconUri;
                    Application.Current.Properties["VLoyaltyIconUrl"] = vLoyaltyAccess.VLoyaltyConfig?.IconUri?.ToString();
                    Application.Current.Properties["VLoyaltySelectedIconUrl"] = vLoyaltyAccess.VLoyaltyConfig?.SelectedIconUri?.ToString();
                    Application.Current.Properties["VLoyaltyDisplayName"] = vLoyaltyAccess.VLoyaltyName ?? "Loyalty";
                }
                else if (vLoyaltyAccess != null && vLoyaltyAccess.ShowVLoyaltyPanel && vLoyaltyAccess.ClientDisplayStatus == 2)
                {
                    var loyaltyName = vLoyaltyAccess.VLoyaltyName ?? "Loyalty";
                    VoyageRewardText = $"{loyaltyName} Learn more";
                    IsVLoyaltyVisible = true;
                    Application.Current.Properties["IsVLoyaltyVisible"] = true;
                    IsVoyageRegistered = false;
                    ShowVLoyaltySiteButton = false;
                    VLoyaltyStoryBlokParam = "VLoyaltyLearnMorePage";
                    VLoyaltyIconUrl = vLoyaltyAccess.VLoyaltyConfig?.IconUri;
                    VLoyaltySelectedIconUrl = vLoyaltyAccess.VLoyaltyConfig?.SelectedIconUri;
                    Application.Current.Properties["VLoyaltyIconUrl"] = vLoyaltyAccess.VLoyaltyConfig?.IconUri?.ToString();
                    Application.Current.Properties["VLoyaltySelectedIconUrl"] = vLoyaltyAccess.VLoyaltyConfig?.SelectedIconUri?.ToString();
                    Application.Current.Properties["VLoyaltyDisplayName"] = vLoyaltyAccess.VLoyaltyName ?? "Loyalty";
                }
                else if (vLoyaltyAccess != null && !vLoyaltyAccess.ShowVLoyaltyPanel)
                {
                    IsVLoyaltyVisible = false;
                    Application.Current.Properties["IsVLoyaltyVisible"] = false;
                }

            }
            catch (System.Exception)
            {

            }
            #endregion Set Common Properties

            #region Travel Response
            bool isNotIdentical = false;
            // All stored travel responses are read, not only those for this crew.
            TravelResponsesFromDb = await _settingService.GetTravelResponse();

            // If any stored record belongs to another crew, the store is cleared and the local
            // copy is dropped. The comparison below then treats the bio's travel as new and shows
            // the calendar popup.
            if (TravelResponsesFromDb != null && TravelResponsesFromDb.Any(x => x.CrewId != SeafarereCrewID))
            {
                TravelResponsesFromDb = null;
                await this._settingService.DeleteTravelResponse();
            
            }

            TravelDetails = SeafarerBio.TravelMainList;
            FirstOrDefaultTravelResponse = TravelDetails?.FirstOrDefault();
            // A null stored list or departure date makes this comparison false, so fly2C travel is
            // not applied.
            if (fly2CTravel != null && fly2CTravel.DepartureDateTime < TravelResponsesFromDb?.FirstOrDefault()?.DepartureDate)
            {
                SetTravelReponseForFly2C(fly2CTravel);
            }
            // The store is left holding only the bio's first travel record. TravelResponsesFromDb
            // still holds the earlier rows, and the comparison below uses them.
            if (FirstOrDefaultTravelResponse != null)
            {
                await _settingService.DeleteTravelResponse();
                await _settingService.SaveTravelResponse(FirstOrDefaultTravelResponse);
            }

            if (FirstOrDefaultTravelResponse != null)
            {
                IsTravelTaskAvailable = true;

                // A previous record is compared with the new one. Without one, the record counts
                // as new and the calendar popup is shown.
                if (TravelResponsesFromDb?.FirstOrDefault() != null)
                {
                    isNotIdentical = CompareTravelResponse(TravelResponsesFromDb.FirstOrDefault(), FirstOrDefaultTravelResponse);


                }
                else
                {
                    //new travel record display  popUp
                    IsCalenderNotifiationVisible = true;
                }

            }
            else
            {
                // With no travel in the bio, the calendar popup is hidden.
                IsCalenderNotifiationVisible = false;
            }

            // The popup state is copied to the app settings so code outside this view model can
            // read it.
            _appSettings.IsCalendarNotificationVisible = IsCalenderNotifiationVisible;
            #endregion
        }
        #endregion Private Methods
    }
}
