/*
 * Declares the asynchronous data contract for per-crew records, app settings, favourites, lookup
 * lists, language data and safety incident data; every member returns a Task or Task<T>, so each
 * call must be awaited. Crew-scoped reads take a crew id string, while most writes take the model
 * object or list to store. Only some members return Task<int>, which gives callers a numeric
 * result.
 */
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Data
{
    public interface ISettingService
    {
        /// <summary>
        /// In these crew-scoped pairs, each getter takes the crew id string and each matching save
        /// takes the model object to store, with no separate crew argument.
        /// </summary>
        Task<Assignment> GetAssignment(string crewId);
        Task SaveAssignment(Models.Assignment assignment);
        Task<CrewUniformSizes> GetCrewUniformSizes(string crewId);
        Task SaveCrewUniformSizes(CrewUniformSizes crewUniformSizes);
        Task<PhysicalCharacteristics> GetPhysicalCharacteristics(string crewId);
        Task SavePhysicalCharacteristics(PhysicalCharacteristics physicalCharacteristics);
        Task<CrewMemberOverview> GetCrewMemberOverviewByUser(string crewId);
        Task SaveCrewMemberOverview(CrewMemberOverview crewMemberOverview);
        /// <summary>
        /// This getter returns a list, so one crew id can map to several detail records, while the
        /// save below writes one record per call.
        /// </summary>
        Task<List<CrewMemberDetails>> GetCrewMemberDetailsByUser(string crewId);
        Task SaveCrewMemberDetails(CrewMemberDetails crewMemberDetails);
        /// <summary>
        /// Next-of-kin data can be saved as a whole list or one record at a time.
        /// </summary>
        Task SaveNextOfKinList(List<NextOfKinDetails> NextOfKinList);
        Task SaveNextOfKinDetails(NextOfKinDetails nextOfKinDetails);
        Task<NextAssignmentResponse> GetNextAssignmentResponseByUser(string crewId);
        Task SaveAllNextAssignment(NextAssignmentResponse nextAssignmentResponse);
        Task<List<PencilledAssignments>> GetPencilledAssignmentsByUser(string crewId);
        Task SaveAllPencilledAssignments(List<PencilledAssignments> pencilledAssignments);

        Task<List<Tasks>> GetTaskListByUser(string crewId);
        Task SaveAllTaskList(List<Tasks> taskLists);

        /// <summary>
        /// The notification read flag is neither read nor saved by crew id.
        /// </summary>
        Task<IsNotificationReadTable> GetIsReadNotification();
        Task SaveReadNotificationFlag(IsNotificationReadTable isRead);
        Task SaveTravelResponse(TravelResponse travelresponse);
        Task<List<TravelResponse>> GetTravelResponse();
        Task<List<TravelResponse>> GetTravelResponseByCrewId(string crewId);


        /// <summary>
        /// Only UpdateSetting and DeleteSetting report an int back; AddSetting and
        /// AddOrUpdateSetting complete with no value.
        /// </summary>
        Task AddSetting(AppSetting item);
        Task AddOrUpdateSetting(AppSetting item);
        Task<int> UpdateSetting(AppSetting item);
        Task<int> DeleteSetting(AppSetting item);
        Task<List<AppSetting>> GetAll();
        Task<AppSetting> GetSetting(string settingName);
        Task<int> AddFavourite(AppFavourite item);
        Task<List<Currency>> GetCurrency();
        Task<int> DeleteFavourite(AppFavourite item);
        Task<List<AppFavourite>> GetFavouriteByType(string type);
        Task SaveCurrency(List<Currency> currencyList);
        /// <summary>
        /// This returns an int rather than a bool, so callers must compare it themselves;
        /// GetFavouriteItem below takes the same type and id pair.
        /// </summary>
        Task<int> FavouriteExists(string type, string id);
        Task<AppFavourite> GetFavouriteItem(string type, string id);
        Task<int> SafeSettingDelete(string type);
        Task<AppSetting> GetSettingForLatestUser();
        Task AddOfficeModeSetting(OfficeMode item);
        Task<OfficeMode> GetOfficeModeSettingUser();
        Task<int> UpdateOfficeModeSetting(OfficeMode item);
        Task AddInputFeedBack(InputFeedBack item);
        Task<InputFeedBack> GetInputFeedBack(string emailId, string setId);
        /// <summary>
        /// Parameterless deletes, here and for message responses, client company and loyalty
        /// status, take no filter argument.
        /// </summary>
        Task<int> DeleteTravelResponse();
        Task SaveMobileAppMessageResponse(MobileAppMessageResponse mobileAppMessageResponse);
        Task<MobileAppMessageResponse> GetMobileAppMessageResponse(string messageGuid);
        Task<int> UpdateMobileAppMessageResponse(Models.MobileAppMessageResponse response);
        Task<int> DeleteMobileAppMessageResponses();
        Task SaveFreshChatDetail(FreshChatDetail freshChatDetail);
        /// <summary>
        /// This is keyed by an external id string rather than a crew id.
        /// </summary>
        Task<string> GetFreshChatRestoreId(string externalId);
        /// <summary>
        /// The flag is saved as a bool but read back as an AppSetting, so callers must pull the
        /// value from that record; the secure login key below follows the same pattern with a
        /// string.
        /// </summary>
        Task SaveUseBiometricAuthentication(bool useBiometricAuthentication);
        Task<AppSetting> UsesBiometricAuthentication();
        Task<AppSetting> GetSecureLoginKey();
        Task SaveSecureLoginKey(string SecureKey);
        Task SaveGlobalSetting(GlobalSetting globalSetting);
        Task<GlobalSetting> GetGlobalSetting();
        Task<List<DocumentTypeResponses>> GetDocumentTypes();
        Task SaveDocumentTypes(List<DocumentTypeResponses> documentTypes);
        Task<List<CountriesResponse>> GetCountries();
        Task SaveCountries(List<CountriesResponse> countries);
        Task<ClientCompany> GetClientCompany();
        Task SaveClientCompany(ClientCompany clientCompany);
        Task<int> DeleteClientCompany();
        Task SaveLanguageData(List<LangDictionaryDataTable> langDictionaryDatas);
        Task SaveLanguageTemplate(List<LangDictionaryTemplateTable> langDictionaryTemplates);
        /// <summary>
        /// This takes a list of ids, a language id and a variation, so one call can fetch many
        /// entries for one language.
        /// </summary>
        Task<List<LangDictionaryDataTable>> GetLangDictionaryDataList(List<string> id, string langId, string variation);
        Task<List<LangDictionaryTemplateTable>> GetLangDictionaryTemplateIdList(List<string> keys);
        Task SaveLanguageKey(LanguageKey languageKey);
        Task<LanguageKey> GetLanguageKey();
        Task SaveLocations(List<Locations> locations);
        Task SaveVRules(List<IconLookUp> vRules);
        Task SaveSafetyOperations(List<SafetyOperation> operations);
        Task SaveSafetyUnsafeAct(List<SafetyUnsafeAct> act);
        Task SaveSafetyUnsafeCondition(List<SafetyUnsafeCondition> condition);
        Task SaveSafetyVesselToolTip(List<SafetyVesselTooltipLookUp> vesselTooltip);
        Task SaveSafetyOfficeToolTip(List<SafetyOfficeTooltipLookUp> officeTooltip);
        /// <summary>
        /// Each lookup list has a bulk save above and a parameterless get-all here.
        /// </summary>
        Task<List<SafetyOperation>> GetAllSafetyOperation();
        Task<List<SafetyUnsafeAct>> GetAllSafetyUnsafeAct();
        Task<List<SafetyUnsafeCondition>> GetAllSafetyUnsafeCondition();
        Task<List<SafetyVesselTooltipLookUp>> GetAllSafetyVesselTooltipLookUp();
        Task<List<SafetyOfficeTooltipLookUp>> GetAllSafetyOfficeTooltipLookUp();
        Task<List<Locations>> GetAllLocations();
        Task<List<IconLookUp>> GetAllVRules();
        Task<List<PotentialConsequence>> GetPotentialConsequence();
        Task SaveTypeOfIncidents(List<ReportClassification> typeOfIncidents);
        Task SavePotentialConsequence(List<PotentialConsequence> consequences);
        /// <summary>
        /// The home page's name for SavePotentialConsequence: it replaces the stored consequences.
        /// </summary>
        Task SaveConsequences(List<PotentialConsequence> consequences);
        Task<List<ReportClassification>> GetTypeOfIncidents();
        /// <summary>
        /// Unlike most saves, the two incident saves return an int to the caller.
        /// </summary>
        Task<int> SaveIncidentDetails(IncidentDetails incidentDetails);
        Task<int> SaveIncidentPlaceDetails(Place incidentDetails);
        /// <summary>
        /// Selected rules are stored as VRule records, a different type from the IconLookUp list
        /// saved by SaveVRules.
        /// </summary>
        Task SaveSelectedVRules(List<VRule> vRules);
        Task<List<IncidentDetails>> GetAllIncidentDetails();
        Task SaveAttachmentOfSafety(Attachment attachment);
        Task<List<Attachment>> GetAllAttachmentOfSafety();
        Task<List<Place>> GetAllIncidentPlaceDetails();
        Task<List<VRule>> GetAllIncidentSelectedVRule();
        /// <summary>
        /// This removes one incident given its record, whereas DeleteAllVLoyaltyStatus takes no
        /// argument.
        /// </summary>
        Task DeleteIncidentDetail(IncidentDetails incidentDetails);
        Task SaveVLoyaltyStatus(VLoyaltyCrewRegistrationStatusResponse status);
        Task<VLoyaltyCrewRegistrationStatusResponse> GetVLoyaltyStatus();
        Task DeleteAllVLoyaltyStatus();


    }
}
