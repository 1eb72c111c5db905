/*
 * Declares the asynchronous contract for the seafarer's account and safety features. It covers
 * session creation, refresh and ending, password and registration checks, consent and terms
 * checks, feedback, and safety incident reporting with its lookup lists. A settable Token and
 * UserRoles let callers read or replace session state directly. A string enum whose members carry
 * no explicit values closes the file.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    public interface ISecurityService
    {
        Task<VResponse> CreateSession(string uid, string pwd);
        Task<VResponse> CreateSeafarerSession(string uid, string pwd, string appName, string AppVersion);
        Task<bool> RefreshSession();
        Task<bool> RefreshSeafarerSession();

        /// <summary>
        /// Token is readable and writable through the interface. The value seen here is whatever
        /// the implementation or the last caller assigned.
        /// </summary>
        string Token { get; set; }
        void SessionExpired(string message);

        //-----------------------------------
        /// <summary>This method returns the role 'Master' , 'Chief Officer'... etc </summary>
        //-----------------------------------
        List<UserRole> UserRoles { get; set; }


        //-----------------------------------
        /// <summary>This method returns the list of users role</summary>
        //-----------------------------------
        Task<List<UserRole>> GetUserRoles(CancellationToken token);


        //-----------------------------------
        /// <summary>This method returns the user profile</summary>
        //-----------------------------------
        Task<UserProfile> GetUserSettings();


        Task<bool> EndSession();

        Task<bool> ValidatePassword(string pwd);
        Task<bool> SendPasswordChangeCode();
        Task<bool> ForgottenPassword(string uid);
        Task<bool> UpdateExistingPassword(string oldPassword, string newPassword, string code);
        Task<bool> ChangePassword(string emailAddress, string password, string code);
        Task<PasswordRegExResponse> GetPasswordRegEx();
        Task<string> IsCrewEmailAddressValid(string emailAddress);
        /// <summary>
        /// This returns Result&lt;string&gt;, while IsCrewEmailAddressValid returns a bare string.
        /// Callers therefore have to unwrap one check's answer and read the other directly.
        /// </summary>
        Task<Result<string>> ValidateCrewMemberRecord(string emailAddress, DateTime dateOfBirth);
        Task<bool> RegisterUser(string emailAddress, string password, string crewId);

        Task<bool> ValidateRegistrationCode(string emailAddress, string authCode);
        Task<DataConsentResponse> ValidateDataConsentPolicy(Dictionary<string, object> Params, CancellationToken ct);
        /// <summary>
        /// The token defaults to CancellationToken.None here and on SaveTermsConditions. Callers
        /// may omit it, and that save then cannot be cancelled. The matching Validate methods
        /// require a token.
        /// </summary>
        Task<bool> SaveDataConsentPolicy(Dictionary<string, object> Params, CancellationToken ct = default);
        Task<TermsConditionsResponse> ValidateTermsConditions(Dictionary<string, object> Params, CancellationToken ct);
        Task<bool> SaveTermsConditions(Dictionary<string, object> Params, CancellationToken ct = default);
        Task<AppSummaryResponse> GetApplicationSummary(Dictionary<string, object> Params, CancellationToken ct);
        Task<UserStatus> GetUserStatus(Dictionary<string, object> Params, CancellationToken ct);
        Task<bool> PostFeedback(PostFeedbackRequest postFeedbackRequest, CancellationToken ct);
        Task<List<Locations>> GetLocations(CancellationToken ct = default);
        Task<List<PotentialConsequence>> GetPotentialConsequences(CancellationToken ct = default);
        Task<List<ReportClassification>> GetTypeOfIncidents(bool isOffice, CancellationToken ct = default);
        Task<bool> PostSafetyIncidentDetails(IncidentDetails SafetyIncidentDetails, bool isAnonymous,CancellationToken ct = default);
        /// <summary>
        /// The list comes wrapped in Result rather than returned bare, so callers unwrap it before
        /// using the incidents.
        /// </summary>
        Task<Result<List<SafetyIncident>>> GetAllSafetyIncident(bool cached, CancellationToken ct);
        Task<bool> CancelSafetyIncident(Dictionary<string, object> Params, CancellationToken ct);

        Task<List<IconLookUp>> GetSafetyRules(CancellationToken ct = default);

        /// <summary>
        /// The token comes first, ahead of the five strings, so positional callers pass it before
        /// the application and device details. The result is a string, not a bool.
        /// </summary>
        Task<string> DeleteAccount(CancellationToken ct, string ApplicationName, string ApplicationVersion, string DeviceInfo, string Ip, string Os);

        /// <summary>
        /// These three lookups take the token first and the code string second, the reverse of the
        /// usual order in this interface.
        /// </summary>
        Task<List<SafetyOperation>> GetSafetyOperation(CancellationToken ct, string code);
        Task<List<SafetyUnsafeAct>> GetUnsafeAct(CancellationToken ct, string code);
        Task<List<SafetyUnsafeCondition>> GetUnsafeCondition(CancellationToken ct, string code);
                        
        Task<List<SafetyVesselTooltipLookUp>> GetVesselObservationTooltip(CancellationToken ct);
        Task<List<SafetyOfficeTooltipLookUp>> GetOfficeObservationTooltip(CancellationToken ct);

    }

    /// <summary>
    /// No member has an explicit value, so they take 0 through 5 in declaration order. Reordering
    /// or inserting members changes any integer already stored or compared.
    /// </summary>
    public enum VEncryptedString
    {
        TsEp,
        DsEp,
        DcEp,
        DsAh,
        ClSc,
        CsEp
    }
}
