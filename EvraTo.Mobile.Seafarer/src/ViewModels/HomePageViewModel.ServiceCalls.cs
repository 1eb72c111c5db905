/*
 * Fetches crew details and safety lookup lists from the crew and security services for the home
 * page, and opens the port agent details page. Most fetches go through InvokeAsync with a callback
 * that copies the result into a local. That local is then passed to an Update method or, if it
 * holds items, saved through _settingService. Crew service calls pass !_cached and a token from
 * GetCurrentCancellationToken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using Plugin.Connectivity;
namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public partial class HomePageViewModel : SeafarerBaseViewModel
    {
        #region GetDocumentSummary
        private async Task GetDocumentsSummary()
        {
            DocumentSummary documentSummary = null;
            // If the callback never runs, documentSummary stays null and UpdateDocumentSummary
            // receives null.
            await InvokeAsync(() => _crewService.GetDocumentSummary(!_cached, GetCurrentCancellationToken()), (result) => documentSummary = result);
            UpdateDocumentSummary(documentSummary);
        }
        #endregion

        #region GetCurrentAssignment
        private async Task GetCurrentAssignment()
        {
            Assignment currentAssignment = null;
            // As with the document summary, a missing result reaches UpdateCurrentAssignment as
            // null.
            await InvokeAsync(() => _crewService.GetCurrentAssignment(!_cached, GetCurrentCancellationToken()), result => currentAssignment = result);
            UpdateCurrentAssignment(currentAssignment);
        }
        #endregion

        private async Task PortAgentDetailsPage()
        {
            try
            {
                // This return is inside the try, so the finally block still sets Busy to false
                // even though it was never set true.
                if (App.IsSessionOut)
                {
                    return;
                }
                Busy = true;
                var param = new Prism.Navigation.NavigationParameters();
                // When IsEmbark is true the upcoming assignment is passed, otherwise the current
                // one; if NextAssignment is null the parameter value is null.
                param.Add("NextAssignment", NextAssignment?.IsEmbark == true ? NextAssignment.NextAssignment : NextAssignment?.CurrentAssignment);
                await Navigation.NavigateAsync("PortAgentDetailsPage", param);
                param = null;
            }
            catch (Exception ex)
            {
                // IsPopUpDisplayed is true only while the error is reported, then cleared.
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
            }
        }

        public async Task GetCrewVLoyaltyAccess()
        {
            try
            {
                // The service call runs on the thread pool via Task.Run. If it throws, the empty
                // catch leaves both properties at their previous values.
                var res = await Task.Run(() => _crewService.GetCrewVLoyaltyAccess(!_cached, GetCurrentCancellationToken()));
                VLoyaltyAccessDetails = (res.isVLoyaltyAccess);
                VLoyaltySetupMessage = (res.Message);
            }
            catch (Exception)
            {

            }
        }

        public async Task VLoyaltyRegistrationStatus()
        {
            try
            {
                VLoyaltyCrewRegistrationStatusResponse status = null;
                var CrewID = SeafarerBio.CRW_ID;
                await InvokeAsync(() => _crewService.GetCrewVLoyaltyRegistrationStatus(!_cached, GetCurrentCancellationToken(), CrewID), result => status = result);

                // If Data is null, or nothing throws and no record matches the filter below,
                // GuestUserValidation ends up true.
                if (status.Data != null)
                {
                    // This matches records for another crew ID with status 20 or status 30.
                    var VLoyaltyData = status.Data.Where(x => x.CrewId != SeafarerBio.CRW_ID && (x.Status == 20 || x.Status == 30));
                    // For example, if Data holds only records for the signed-in crew ID, the
                    // filter yields none and GuestUserValidation becomes true; one other-crew
                    // record with status 30 makes it false.
                    if (VLoyaltyData.Count() >= 1)
                    {
                        GuestUserValidation = false;
                    }
                    else
                        GuestUserValidation = true;
                }
                else
                    GuestUserValidation = true;
            }
            catch (Exception e)
            {

            }
        }

        #region GetSafetyRulesList
        private async Task GetSafetyRulesList()
        {
            // The list starts empty, so if the callback never runs, Any() is false and nothing is
            // saved. The null check covers a callback that assigns null.
            List<Locations> locations = new();
            await InvokeAsync(() => Security.GetLocations(), res => locations = res);
            if (locations != null  && locations.Any())
            {
                await _settingService.SaveLocations(locations);
            }
        }
        #endregion

        #region GetSafetyTypeOfIncidents
        private async Task GetSafetyTypeOfIncidents()
        {
            List<ReportClassification> typeOfIncidentsOffice = new();
            List<ReportClassification> typeOfIncidentsVessel = new();
            // Office and vessel lists are fetched one after the other, each awaited before the
            // next.
            await InvokeAsync(() => Security.GetTypeOfIncidents(true), res => typeOfIncidentsOffice = res);
            await InvokeAsync(() => Security.GetTypeOfIncidents(false), res => typeOfIncidentsVessel = res);
            // Vessel entries are saved only when office entries exist. For example, 3 office and 2
            // vessel entries save 5 entries with the office ones first. With 0 office and 5 vessel
            // entries, nothing is saved.
            if (typeOfIncidentsOffice != null && typeOfIncidentsOffice.Any())
            {
                if (typeOfIncidentsVessel != null && typeOfIncidentsVessel.Any())
                {
                    typeOfIncidentsOffice.AddRange(typeOfIncidentsVessel);
                }
                await _settingService.SaveTypeOfIncidents(typeOfIncidentsOffice);
            }
        }
        #endregion GetSafetyTypeOfIncidents

        #region GetVRulesList
        private async Task GetVRulesList()
        {
            List<IconLookUp> safetyRules = new();
            // The same rule as for locations applies: only a non-null, non-empty result is saved.
            await InvokeAsync(() => Security.GetSafetyRules(), res => safetyRules = res);
            if (safetyRules != null && safetyRules.Any())
            {
                await _settingService.SaveVRules(safetyRules);
            }
        }
        #endregion

        #region GetPotentialConsequences
        private async Task GetPotentialConsequences()
        {
            List<PotentialConsequence> consequences = new();
            await InvokeAsync(() => Security.GetPotentialConsequences(), res => consequences = res);
            // Without braces, only this save is conditional on the check above.
            if (consequences != null && consequences.Any())
                await _settingService.SaveConsequences(consequences);
        }
        #endregion GetPotentialConsequences

        #region Common Code-Pull Tooltip Details From DCS DB
        private async Task GetSafetyUnSafeTooltip(CancellationToken cancellationToken)
        {
            List<SafetyOperation> operationlist = new();
            List<SafetyUnsafeAct> unsafeActlist = new();
            List<SafetyUnsafeCondition> unsafeCondition = new();
            List<SafetyVesselTooltipLookUp> vesseltooltiplist = new();
            List<SafetyOfficeTooltipLookUp> officetooltiplist = new();
            // The five lookups run in sequence, each awaited before the next starts, and each
            // takes a fresh token from GetCurrentCancellationToken.
            await InvokeAsync(() => _securityService.GetSafetyOperation(GetCurrentCancellationToken(), "NMOP"), (result) => operationlist = result);
            await InvokeAsync(() => _securityService.GetUnsafeAct(GetCurrentCancellationToken(), "DCSA"), result => unsafeActlist = result);
            await InvokeAsync(() => _securityService.GetUnsafeCondition(GetCurrentCancellationToken(), "DASC"), result => unsafeCondition = result);
            await InvokeAsync(() => _securityService.GetVesselObservationTooltip(GetCurrentCancellationToken()), result => vesseltooltiplist = result);
            await InvokeAsync(() => _securityService.GetOfficeObservationTooltip(GetCurrentCancellationToken()), result => officetooltiplist = result);
        }
        #endregion Common Code-Pull Tooltip Details From DCS DB
    }
}
