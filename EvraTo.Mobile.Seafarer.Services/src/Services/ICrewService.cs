/*
 * Declares the asynchronous contract for crew-member data: profile, addresses, next of kin,
 * uniform and physical details, assignments, documents, attachments, payslips, bank and IBAN
 * details, appraisals, companion cards and loyalty data. Every member returns a Task and takes a
 * cancellation token, but the token's position differs between members, so positional calls must
 * follow each signature exactly. Reads return model objects, lists, strings or Streams. Writes
 * take either typed request models or a Dictionary<string, object> of parameters, and report back
 * through a bool, a response model or a Result wrapper.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Prism.Services;

using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    /// <summary>
    /// Every implementing class must supply all of these members, so adding one here obliges each
    /// implementation to add it too.
    /// </summary>
    public interface ICrewService
    {
        /// <summary>
        /// Takes the token first, then the document name, then five strings named ApplicationName,
        /// ApplicationVersion, DeviceInfo, Ip and Os; DownloadAttachment and DownloadContract use
        /// the same order, while DownloadPayslip puts its id before the token.
        /// </summary>
        Task<Stream> DownloadMyDocument(CancellationToken ct, string documentName, string ApplicationName, string ApplicationVersion, string DeviceInfo, string Ip, string Os);
        Task<CrewPrimaryAddressDetailsResponse> GetPrimaryAddressDetails(CancellationToken ct);
        /// <summary>
        /// Parameters arrive as a Dictionary&lt;string, object&gt;, so key names and value types
        /// are not checked at compile time; the token has a default, so callers may leave it out.
        /// </summary>
        Task<UpdateAddressResponse> UpdateAddress(Dictionary<string, object> Params, CancellationToken ct = default);
        /// <summary>
        /// Takes the same loosely typed dictionary as UpdateAddress, but here the token is
        /// required.
        /// </summary>
        Task<UpdateCrewResponse> UpdateCrew(Dictionary<string, object> Params, CancellationToken ct);
        Task<List<CountriesResponse>> GetCountries(CancellationToken ct = default);
        Task<CrewMemberDetails> GetCrewDetails(CancellationToken ct);
        /// <summary>
        /// Returns the same CrewMemberDetails type as GetCrewDetails, so callers can handle either
        /// result the same way.
        /// </summary>
        Task<CrewMemberDetails> GetSeafarerProfileDetail(CancellationToken ct);
        Task<List<NextOfKinDetails>> GetNextOfKinList(CancellationToken ct);
        Task<List<NextOfKinDetails>> GetNextOfKinSummaryList(CancellationToken ct);
        /// <summary>
        /// Looks up one next-of-kin record by its string id; the two list calls above take no id.
        /// </summary>
        Task<NextOfKinDetails> GetNextOfKinDetails(string nokid, CancellationToken ct);
        Task<CrewMemberOverview> GetCrewOverViewDetails(CancellationToken ct);
        
        Task<CrewUniformSizes> GetCrewUniformSizes(CancellationToken ct);
        Task<CrewUniformSizesResponse> UpdateUniformSizes(CrewUniformSizes crewUniformSizes, CancellationToken ct);
        /// <summary>
        /// The parameter is named crewUniformSizes but its type is PPEUpdateRequest, and the result
        /// is a plain bool rather than the CrewUniformSizesResponse returned by UpdateUniformSizes.
        /// </summary>
        Task<bool> UpdatePPEUniformSizes(PPEUpdateRequest crewUniformSizes, CancellationToken ct);
        /// <summary>
        /// Overloaded with the dictionary form further down: this one takes a typed
        /// PhysicalCharacteristics and returns PhysicalCharacteristicsResponse, while the
        /// dictionary one returns only a bool.
        /// </summary>
        Task<PhysicalCharacteristicsResponse> UpdatePhysicalCharacteristics(PhysicalCharacteristics physicalCharacteristics, CancellationToken ct);
        Task<PhysicalCharacteristics> GetCrewPhysicalCharacteristics(CancellationToken ct);
        /// <summary>
        /// A call without the bool argument resolves here and yields NextAssignmentResponse; the
        /// overload taking a cached flag returns AcceptedNextAssignment instead, so the two results
        /// are not interchangeable.
        /// </summary>
        Task<NextAssignmentResponse> GetNextAssignment(CancellationToken ct);
        Task<bool> SendPhoneNumberVerificationCode(string countryCode, string phoneNumber, CancellationToken ct);
        /// <summary>
        /// Takes the same country code and phone number as SendPhoneNumberVerificationCode, plus an
        /// authentication code.
        /// </summary>
        Task<bool> AddVerifiedPhoneNumber(string countryCode, string phoneNumber, string authenticationCode, CancellationToken ct);
        Task<List<SeaServiceHistory>> GetSeaServiceHistory(CancellationToken ct);
        Task<SeaServiceSummary> GetSeaServiceSummary(CancellationToken ct);
        Task<List<MyDocuments>> GetMyDocuments(CancellationToken ct);
        Task<SeafarerQuestionAndAnswer> GetFAQDetails(CancellationToken ct);
        Task<Assignment> GetNextAssignmentById(string id, CancellationToken cancellationToken);
        Task<MobileAppMessageResponse> GetMobileAppMessage(CancellationToken ct);
        Task<CrewTeamDetail> GetCrewTeamDetails(CancellationToken ct);
        Task<List<RelationshipTypesResponse>> GetRelationshipTypes(CancellationToken ct);
        Task<List<Lookup>> GetGenders(CancellationToken ct);
        Task<bool> SaveNextOfKinDetail(NextOfKinDetails nextOfKinDetails, CancellationToken ct);
        Task<CrewDocumentUploadNationalityResponse> GetCrewDocumentUploadNationality(CancellationToken ct);
        Task<AcceptedNextAssignment> GetNearestAcceptedNextAssignment(CancellationToken ct);
        Task<List<Assignment>> GetPlannedAssignment(CancellationToken ct);
        Task<string> GetCMSContent(CancellationToken cancellationToken);
        Task<GlobalSetting> GetGlobalSetting(CancellationToken cancellationToken);
        Task<DocumentSummary> GetCrewDocumentSummary(CancellationToken cancellationToken);
        Task<List<AttachmentDetail>> GetServiceAttachmentDetailAsync(string serviceId, CancellationToken cancellationToken);
        Task<List<AttachmentDetail>> GetAttachmentDetailAsync(CancellationToken cancellationToken);
        /// <summary>
        /// Takes an array of ids and returns a list of attachment details.
        /// </summary>
        Task<List<AttachmentDetail>> GetAttactmentDetailsById(string[] id, CancellationToken cancellationToken);
        /// <summary>
        /// UpdateAttachmentReadDate and UpdateAttachmentDownloadDate both take the whole
        /// AttachmentDetail and report only success as a bool.
        /// </summary>
        Task<bool> UpdateAttachmentReadDate(AttachmentDetail attachment, CancellationToken ct);
        Task<Stream> DownloadAttachment(CancellationToken ct, string ettid, string ApplicationName, string ApplicationVersion, string DeviceInfo, string Ip, string Os);
        Task<Stream> DownloadContract(CancellationToken ct, string encodedfileName, string ApplicationName, string ApplicationVersion, string DeviceInfo, string Ip, string Os);
        Task<bool> UpdateAttachmentDownloadDate(AttachmentDetail attachment, CancellationToken ct);
        /// <summary>
        /// The bool cached flag comes first and the token last, the same order as in the other
        /// cached variants.
        /// </summary>
        Task<SeafarerBio> GetSeafarerBio(bool cached, CancellationToken cancellationToken);
        Task<DocumentSummary> GetDocumentSummary(bool cached, CancellationToken cancellationToken);
        /// <summary>
        /// The task groups come back wrapped in Result rather than as a bare list.
        /// </summary>
        Task<Result<List<UserTaskGroup>>> GetTaskSummary(bool cached, CancellationToken cancellationToken);
        /// <summary>
        /// Overloaded further down with a cached flag; both forms return Assignment.
        /// </summary>
        Task<Assignment> GetCurrentAssignment(CancellationToken ct);
        Task<PencilledAssignments> GetPencilledAssignmentsByAsnId(string asnId, CancellationToken cancellationToken);
        Task<List<ServiceDetail>> GetServiceDetailsAsync(CancellationToken cancellationToken);
        Task<List<PayslipDetail>> GetSeafarerPayslipDetail(CancellationToken ct);
        Task<List<PrepaidCardDetail>> GetPrepaidDetail(CancellationToken ct);
        Task<List<CampanionCard>> GetCampanionCards(string crewId, string cpcId, string statusName, CancellationToken ct);
        /// <summary>
        /// Unlike the other download methods, the id comes before the token.
        /// </summary>
        Task<Stream> DownloadPayslip(string ettid, CancellationToken ct, string ApplicationName, string ApplicationVersion, string DeviceInfo, string Ip, string Os);
        Task<bool> EmailPayslip(EmailPayslipDetail payslip, CancellationToken cancellationToken);
        Task<List<Currency>> GetCurrency(CancellationToken cancellationToken);
        Task<ClientCompany> GetClientBrandInfo(CancellationToken cancellationToken);
        /// <summary>
        /// The string parameter named token is separate from the CancellationToken that follows it.
        /// </summary>
        Task<string> GetClientBrandData(string storyId, string token, CancellationToken cancellationToken);
        Task<List<GatewayAirport>> GetGatewayAirport(CancellationToken ct);
        Task<CrewProfile> GetCrewProfileCheckList(bool cached, CancellationToken ct);
        Task<List<PencilledAssignments>> GetNANSummaryList(bool cached, CancellationToken ct);
        /// <summary>
        /// The same return type as the overload without a flag, which is the one picked when no
        /// bool is passed.
        /// </summary>
        Task<Assignment> GetCurrentAssignment(bool cached, CancellationToken ct);
        Task<AcceptedNextAssignment> GetNextAssignment(bool cached, CancellationToken ct);
        Task<bool> UpdateTaxDetail(Dictionary<string, object> Params, CancellationToken ct);
        Task<bool> UpdateSocialSecurityDetail(UpdateSocialSecurityCode Params, CancellationToken ct);
        /// <summary>
        /// The result wraps the same request type that was sent.
        /// </summary>
        Task<Result<CrwPicsRequest>> UploadCrewProfilePhoto(CrwPicsRequest crwPicsRequest, CancellationToken ct);
        Task<List<VaccineProvider>> GetVaccineProvider(CancellationToken ct);
        Task<List<VaccineType>> GetVaccineType(CancellationToken ct);
        Task<List<AirportDetails>> GetInternationalAirportListByCountry(string country, CancellationToken ct);
        Task<AirportUpdateResponse> UpdateInternationalAirport(Dictionary<string, object> airportCode, CancellationToken ct);
        Task<bool> UpdatePlaceOfBirth(Dictionary<string, object> placeOfBirth, CancellationToken ct);
        Task<List<AppraisalLegacy>> GetLegacyAppraisal(CancellationToken ct);
        Task<List<Appraisal>> GetAppraisal(bool cached, CancellationToken ct);
        Task<List<LookupDto>> GetAllHairColor(CancellationToken ct);
        Task<List<LookupDto>> GetAllEyeColor(CancellationToken ct);
        Task<List<LookupDto>> GetAllBloodGroup(CancellationToken ct);
        Task<List<MaritalStatus>> GetAllMaritalStatus(CancellationToken ct);
        Task<bool> UpdateMaritalStatus(Dictionary<string, object> statusId, CancellationToken ct);
        Task<bool> UpdatePhysicalCharacteristics(Dictionary<string, object> physicalCharacteristics, CancellationToken ct);
        Task<List<LookupDto>> GetStates(string countryId, CancellationToken ct);
        /// <summary>
        /// The token comes before the onlyIsActive flag, so the bool is the last positional
        /// argument.
        /// </summary>
        Task<List<BankDetails>> GetBankDetailsList(CancellationToken ct, bool onlyIsActive);
        Task<List<LookupDto>> GetBankCodeTypeOne(CancellationToken ct);
        Task<List<LookupDto>> GetBankCodeTypeTwo(CancellationToken ct);
        /// <summary>
        /// ValidateIBANNumber and ValidateIBANNumbeAndUpdateSouceTable take the same request type
        /// and return the same IBANValidateResponse type.
        /// </summary>
        Task<IBANValidateResponse> ValidateIBANNumber(IBANNoValidateRequest ibanRequest, CancellationToken ct);
        Task<bool> UpdateIBANSourceMatchKeyId(IbanSourceTableUpdateRequest tableUpdateRequest, CancellationToken ct);
        /// <summary>
        /// Shares its request and response types with ValidateIBANNumber, so the method name is the
        /// only thing that tells the two apart.
        /// </summary>
        Task<IBANValidateResponse> ValidateIBANNumbeAndUpdateSouceTable(IBANNoValidateRequest ibanRequest, CancellationToken ct);
        Task<AddBankResponse> SaveBankDetails(AddBankRequest addBankRequest, CancellationToken ct);
        /// <summary>
        /// SaveAppraisalAccepted and SaveAppraisalRejected take the same AppraisalRequest and both
        /// return the resulting Appraisal.
        /// </summary>
        Task<Appraisal> SaveAppraisalAccepted(AppraisalRequest seafarerAgreedOnMetaData, CancellationToken ct);
        Task<Appraisal> SaveAppraisalRejected(AppraisalRequest seafarerAgreedOnMetaData, CancellationToken ct);
        Task<JotFormResponse> GetJotFormById(string Id, CancellationToken ct);
        Task<Stream> DownloadiOSWalletFile(CancellationToken ct);
        Task<string> GetAndroidWallerURL(CancellationToken ct);
        /// <summary>
        /// The crew id comes after the token here.
        /// </summary>
        Task<VLoyaltyUrlResponse> GetCrewVLoyaltyUrl(CancellationToken ct, string crewId);
        /// <summary>
        /// Takes the cached flag first, then the token, then the crew id.
        /// </summary>
        Task<VLoyaltyCrewRegistrationStatusResponse> GetCrewVLoyaltyRegistrationStatus(bool cached, CancellationToken ct, string crewId);
        Task<VLoyaltyAccessResponse> GetCrewVLoyaltyAccess(bool cached, CancellationToken ct);
        /// <summary>
        /// Save, update and cancel of companion-card requests all return Result&lt;string&gt;; the
        /// cancel call takes its input as a Dictionary&lt;string, string&gt;.
        /// </summary>
        Task<Result<string>> SaveCompanionCardRequest(CompanionRequest companionCardRequest, CancellationToken ct);
        Task<Result<string>> UpdateCompanionCardRequest(CompanionCardUpdateRequest updateRequest, CancellationToken ct);
        Task<Result<string>> CancelCompanionCardRequest(Dictionary<string, string> request, CancellationToken ct);
        /// <summary>
        /// Returns a bare int rather than a model or a Result.
        /// </summary>
        Task<int> GetMaxCompanionCardAllowed(CancellationToken ct);
        Task<SafetyObservationDropdownVisibilty> GetSafetyObservationDropdownVisibility(CancellationToken ct);
        /// <summary>
        /// Three strings come before the token, in this order: crew id, accepted terms version,
        /// company.
        /// </summary>
        Task<VloyaltyTermsAndConditions> GetVloyaltyTermsAndConditions(string crewId, string termsAcceptedVersion, string company, CancellationToken ct); 
        Task<VloyaltyTermsAndConditions> SaveVloyaltyTermsAndConditions(VloyaltyTermsAndConditions request, CancellationToken ct);
        /// <summary>
        /// The attachment goes in as a single string and the result comes back as a string.
        /// </summary>
        Task<string> UploadDocumentAttachment(string obj, CancellationToken ct);
        Task<string> CheckRunwayAvailability(string setId, CancellationToken ct);
        Task<string> SaveCrewFreshDesk(Dictionary<string, object> data, CancellationToken ct);
        /// <summary>
        /// Returns the briefing details as a list, looked up by a string set id.
        /// </summary>
        Task<List<BriefDetail>> GetBriefingDetailsForService(string setId, CancellationToken ct);
    }
}
