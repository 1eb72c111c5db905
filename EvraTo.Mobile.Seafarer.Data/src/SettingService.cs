/*
 * Stores the app's local data in SQLite over one shared connection: crew records, settings,
 * favourites, reference lookups, language tables and offline safety reports. Every public method
 * goes through Run, which takes a lock, creates any extra tables the work needs and returns a Task
 * that is already complete, holding either the result or the exception. Tables are created on
 * first use through Table, Open, WithChildren, Save or Run's list of types, and _createdTables
 * keeps CreateTable to one call per type. Reference lists go through ReplaceAll, which empties a
 * table and writes the new rows in one transaction. Rows with child objects are read and written
 * with SQLiteNetExtensions' WithChildren calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace EvraTo.Mobile.Seafarer.Data
{
    /// <summary>
    /// The app's local store over the SQLite database of IDbConnection. Each table is created the
    /// first time it is used. Settings are rows of the "appsetting" table; a name may be added
    /// more than once and the newest row (highest SettingId) is the one read back. Lists saved
    /// with SaveAll... or Save(list) replace the list stored before.
    /// </summary>
    public class SettingService : ISettingService
    {
        /// <summary>
        /// The single connection that every query and write in this class uses; it is only touched
        /// inside Run's lock.
        /// </summary>
        private readonly SQLiteConnection _connection;
        /// <summary>
        /// Serializes all work, so the connection and the non-thread-safe _createdTables set are
        /// used by one caller at a time.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Types whose CreateTable call has already been issued by this instance, so repeat uses
        /// skip the schema call.
        /// </summary>
        private readonly HashSet<Type> _createdTables = new HashSet<Type>();

        public SettingService(IDbConnection dbConnection)
        {
            // Only the connection is kept here; no table is created until a method first needs it.
            _connection = dbConnection.Connection;
        }

        #region Crew data

        public Task<Assignment> GetAssignment(string crewId)
        {
            // The first row for the crew id, or null when the crew member has none stored.
            return Run(() => Table<Assignment>().Where(a => a.CrewId == crewId).FirstOrDefault());
        }

        public Task SaveAssignment(Assignment assignment)
        {
            // Replaces the row with the same primary key, or adds it when that key is new.
            return Run(() => Open<Assignment>().InsertOrReplace(assignment));
        }

        public Task<CrewUniformSizes> GetCrewUniformSizes(string crewId)
        {
            // BoilerSuitSizes is passed so its table exists before the children are loaded;
            // WithChildren only creates the parent table.
            return Run(() => WithChildren<CrewUniformSizes>(u => u.CrewId == crewId).LastOrDefault(), typeof(BoilerSuitSizes));
        }

        /// <summary>
        /// Keeps one row per crew member: the sizes stored before for the same crew id go.
        /// </summary>
        public Task SaveCrewUniformSizes(CrewUniformSizes crewUniformSizes)
        {
            return Run(() =>
            {
                // Called only for its side effect: the child table must exist before the children
                // are written.
                Table<BoilerSuitSizes>();
                string crewId = crewUniformSizes.CrewId;
                // This delete removes only CrewUniformSizes rows for the crew id; then the new
                // sizes are written with their children.
                Table<CrewUniformSizes>().Delete(u => u.CrewId == crewId);
                _connection.InsertOrReplaceWithChildren(crewUniformSizes);
                // Run needs a value to return, so a placeholder 0 stands in for the result.
                return 0;
            });
        }

        public Task<PhysicalCharacteristics> GetPhysicalCharacteristics(string crewId)
        {
            return Run(() => Table<PhysicalCharacteristics>().Where(p => p.CrewId == crewId).FirstOrDefault());
        }

        public Task SavePhysicalCharacteristics(PhysicalCharacteristics physicalCharacteristics)
        {
            return Run(() => Open<PhysicalCharacteristics>().InsertOrReplace(physicalCharacteristics));
        }

        public Task<CrewMemberOverview> GetCrewMemberOverviewByUser(string crewId)
        {
            // Item is passed so the child table exists; the overview is loaded with its Item
            // children.
            return Run(() => WithChildren<CrewMemberOverview>(o => o.CrewId == crewId).FirstOrDefault(), typeof(Item));
        }

        public Task SaveCrewMemberOverview(CrewMemberOverview crewMemberOverview)
        {
            return Run(() =>
            {
                // Both the parent and child tables are created before InsertOrReplaceWithChildren
                // writes across them.
                Table<CrewMemberOverview>();
                Table<Item>();
                _connection.InsertOrReplaceWithChildren(crewMemberOverview);
                return 0;
            });
        }

        public Task<List<CrewMemberDetails>> GetCrewMemberDetailsByUser(string crewId)
        {
            // Every details row for the crew id; the list is empty, not null, when there are none.
            return Run(() => Table<CrewMemberDetails>().Where(d => d.CrewId == crewId).ToList());
        }

        public Task SaveCrewMemberDetails(CrewMemberDetails crewMemberDetails)
        {
            return Run(() => Open<CrewMemberDetails>().InsertOrReplace(crewMemberDetails));
        }

        public Task SaveNextOfKinList(List<NextOfKinDetails> NextOfKinList)
        {
            // ReplaceAll empties the whole NextOfKinDetails table, rows of other crew ids
            // included, before it writes this list.
            return Run(() => ReplaceAll(NextOfKinList));
        }

        public Task SaveNextOfKinDetails(NextOfKinDetails nextOfKinDetails)
        {
            return Run(() => Open<NextOfKinDetails>().InsertOrReplace(nextOfKinDetails));
        }

        public Task<NextAssignmentResponse> GetNextAssignmentResponseByUser(string crewId)
        {
            return Run(() => Table<NextAssignmentResponse>().Where(n => n.CrewId == crewId).FirstOrDefault());
        }

        public Task SaveAllNextAssignment(NextAssignmentResponse nextAssignmentResponse)
        {
            // Despite the name, this stores one response, replacing any row with the same key.
            return Run(() => Open<NextAssignmentResponse>().InsertOrReplace(nextAssignmentResponse));
        }

        public Task<List<PencilledAssignments>> GetPencilledAssignmentsByUser(string crewId)
        {
            return Run(() => Table<PencilledAssignments>().Where(p => p.CrewId == crewId).ToList());
        }

        public Task SaveAllPencilledAssignments(List<PencilledAssignments> pencilledAssignments)
        {
            // The whole PencilledAssignments table is replaced, not only this crew's rows.
            return Run(() => ReplaceAll(pencilledAssignments));
        }

        public Task<List<Tasks>> GetTaskListByUser(string crewId)
        {
            // recursive loads the children of children too, and TaskTables makes sure every table
            // in that tree exists first.
            return Run(() => WithChildren<Tasks>(t => t.CrewId == crewId, true), TaskTables);
        }

        /// <summary>
        /// Replaces the stored tasks, with their additional data, contacts, document and notes.
        /// </summary>
        public Task SaveAllTaskList(List<Tasks> taskLists)
        {
            return Run(() =>
            {
                // The deletes and the insert run in one transaction, so a failed insert leaves the
                // old tasks in place.
                _connection.RunInTransaction(() =>
                {
                    foreach (Type table in new[] { typeof(Tasks) }.Concat(TaskTables))
                    {
                        // The non-generic DeleteAll takes a mapping, which lets one loop empty
                        // tables whose types are only known at runtime.
                        _connection.DeleteAll(_connection.GetMapping(table));
                    }
                    // A null list leaves all six tables empty; recursive writes the nested
                    // children as well.
                    _connection.InsertOrReplaceAllWithChildren(taskLists ?? new List<Tasks>(), true);
                });
                return 0;
            }, new[] { typeof(Tasks) }.Concat(TaskTables).ToArray());
        }

        /// <summary>
        /// The child types of Tasks; the read and the save share this list so that both cover the
        /// same tables.
        /// </summary>
        private static readonly Type[] TaskTables = { typeof(TaskAdditionalData), typeof(TaskAdditionalDataValue), typeof(MedicalContactDetails), typeof(OutcomeDocumentData), typeof(TaskNotes) };

        public Task<IsNotificationReadTable> GetIsReadNotification()
        {
            // The row with the highest NotificationId, or null when none is stored.
            return Run(() => Table<IsNotificationReadTable>().OrderByDescending(n => n.NotificationId).FirstOrDefault());
        }

        public Task SaveReadNotificationFlag(IsNotificationReadTable isRead)
        {
            // A NotificationId of 0 is treated as a new row and inserted; any other id replaces
            // the row with that key.
            return Run(() => Save(isRead, isRead.NotificationId == 0));
        }

        public Task SaveTravelResponse(TravelResponse travelresponse)
        {
            return Run(() =>
            {
                // Both tables are created before the response and its segments are written
                // together.
                Table<TravelResponse>();
                Table<TravelSegment>();
                _connection.InsertOrReplaceWithChildren(travelresponse);
                return 0;
            });
        }

        public Task<List<TravelResponse>> GetTravelResponse()
        {
            // A null filter reads every response, each loaded with its segments.
            return Run(() => WithChildren<TravelResponse>(null), typeof(TravelSegment));
        }

        public Task<List<TravelResponse>> GetTravelResponseByCrewId(string crewId)
        {
            return Run(() => WithChildren<TravelResponse>(t => t.CrewId == crewId), typeof(TravelSegment));
        }

        public Task<int> DeleteTravelResponse()
        {
            return Run(() =>
            {
                // Segments are emptied first, then the responses; the returned count covers the
                // deleted TravelResponse rows only.
                Open<TravelSegment>().DeleteAll<TravelSegment>();
                return Open<TravelResponse>().DeleteAll<TravelResponse>();
            });
        }

        #endregion

        #region Settings

        public Task AddSetting(AppSetting item)
        {
            // Always adds a row, even when the name already exists; LatestSetting then reads the
            // newest of them.
            return Run(() => Open<AppSetting>().Insert(item));
        }

        /// <summary>
        /// Sets the value of the newest setting with the item's name, or adds the item when the
        /// name is not stored yet.
        /// </summary>
        public Task AddOrUpdateSetting(AppSetting item)
        {
            // Only the item's name and value are used; its SettingId and any other fields are
            // ignored.
            return Run(() => SetSettingValue(item.SettingName, item.SettingValue));
        }

        public Task<int> UpdateSetting(AppSetting item)
        {
            // Matches by primary key and returns the number of rows changed, 0 when no row has
            // that key.
            return Run(() => Open<AppSetting>().Update(item));
        }

        public Task<int> DeleteSetting(AppSetting item)
        {
            // Deletes by the item's primary key and returns the number of rows removed.
            return Run(() => Open<AppSetting>().Delete(item));
        }

        /// <summary>
        /// Every row of the settings table, favourites included (their names are empty).
        /// </summary>
        public Task<List<AppSetting>> GetAll()
        {
            return Run(() => Table<AppSetting>().ToList());
        }

        public Task<AppSetting> GetSetting(string settingName)
        {
            // The newest row with that name, or null when the name is not stored.
            return Run(() => LatestSetting(settingName));
        }

        public Task<int> SafeSettingDelete(string type)
        {
            // Removes every row with that name, older duplicates included, and returns how many
            // went.
            return Run(() => Table<AppSetting>().Delete(s => s.SettingName == type));
        }

        /// <summary>
        /// The e-mail address of the user who signed in last.
        /// </summary>
        public Task<AppSetting> GetSettingForLatestUser()
        {
            return Run(() => LatestSetting(SettingConstants.EmailAddress));
        }

        public Task SaveUseBiometricAuthentication(bool useBiometricAuthentication)
        {
            // bool.ToString stores "True" or "False", so readers must compare against that text.
            return Run(() => SetSettingValue(SettingConstants.UseBiometricAuthentication, useBiometricAuthentication.ToString()));
        }

        public Task<AppSetting> UsesBiometricAuthentication()
        {
            // Returns the whole row, or null when the setting was never saved; callers read and
            // parse SettingValue.
            return Run(() => LatestSetting(SettingConstants.UseBiometricAuthentication));
        }

        public Task<AppSetting> GetSecureLoginKey()
        {
            return Run(() => LatestSetting(SettingConstants.Securekey));
        }

        public Task SaveSecureLoginKey(string SecureKey)
        {
            // Updates the newest row for the key, or adds one when there is none.
            return Run(() => SetSettingValue(SettingConstants.Securekey, SecureKey));
        }

        private AppSetting LatestSetting(string settingName)
        {
            // For example, if rows with SettingId 3 and 7 share the name, row 7 is returned; the
            // comparison is exact text equality.
            return Table<AppSetting>().Where(s => s.SettingName == settingName).OrderByDescending(s => s.SettingId).FirstOrDefault();
        }

        private int SetSettingValue(string settingName, string settingValue)
        {
            // Only the newest row is changed; older rows with the same name keep their old values.
            AppSetting setting = LatestSetting(settingName);
            if (setting == null)
            {
                // Returns the row count from Insert, which is 1 for a new setting.
                return _connection.Insert(new AppSetting { SettingName = settingName, SettingValue = settingValue });
            }
            setting.SettingValue = settingValue;
            // Update writes every column of the row found, matched by its SettingId.
            return _connection.Update(setting);
        }

        #endregion

        #region Favourites

        public Task<int> AddFavourite(AppFavourite item)
        {
            // Inserts without checking for an existing type and id, so the same favourite can be
            // stored twice.
            return Run(() => Open<AppFavourite>().Insert(item));
        }

        public Task<int> DeleteFavourite(AppFavourite item)
        {
            return Run(() => Open<AppFavourite>().Delete(item));
        }

        public Task<List<AppFavourite>> GetFavouriteByType(string type)
        {
            // All favourites of the type; the list is empty when there are none.
            return Run(() => Table<AppFavourite>().Where(f => f.FavType == type).ToList());
        }

        public Task<int> FavouriteExists(string type, string id)
        {
            // The number of matching rows: 0 means not stored, and it can be above 1 when
            // duplicates were added.
            return Run(() => Table<AppFavourite>().Where(f => f.FavType == type && f.FavId == id).Count());
        }

        public Task<AppFavourite> GetFavouriteItem(string type, string id)
        {
            // The first match, or null when the favourite is not stored.
            return Run(() => Table<AppFavourite>().Where(f => f.FavType == type && f.FavId == id).FirstOrDefault());
        }

        #endregion

        #region Office mode, feedback and messages

        public Task AddOfficeModeSetting(OfficeMode item)
        {
            return Run(() => Open<OfficeMode>().Insert(item));
        }

        public Task<OfficeMode> GetOfficeModeSettingUser()
        {
            // The newest office mode row by SettingId, or null when none was ever added.
            return Run(() => Table<OfficeMode>().OrderByDescending(o => o.SettingId).FirstOrDefault());
        }

        public Task<int> UpdateOfficeModeSetting(OfficeMode item)
        {
            return Run(() => Open<OfficeMode>().Update(item));
        }

        public Task AddInputFeedBack(InputFeedBack item)
        {
            return Run(() => Open<InputFeedBack>().Insert(item));
        }

        public Task<InputFeedBack> GetInputFeedBack(string emailId, string setId)
        {
            // Both email id and set id must match exactly; returns null when none does.
            return Run(() => Table<InputFeedBack>().Where(f => f.EmailID == emailId && f.SetID == setId).FirstOrDefault());
        }

        public Task SaveMobileAppMessageResponse(MobileAppMessageResponse mobileAppMessageResponse)
        {
            // Adds the response or replaces the one with the same key.
            return Run(() => Open<MobileAppMessageResponse>().InsertOrReplace(mobileAppMessageResponse));
        }

        public Task<MobileAppMessageResponse> GetMobileAppMessageResponse(string messageGuid)
        {
            // The stored response for the message guid, or null.
            return Run(() => Table<MobileAppMessageResponse>().Where(m => m.MessageGuid == messageGuid).FirstOrDefault());
        }

        public Task<int> UpdateMobileAppMessageResponse(MobileAppMessageResponse response)
        {
            return Run(() => Open<MobileAppMessageResponse>().Update(response));
        }

        public Task<int> DeleteMobileAppMessageResponses()
        {
            // Empties the table and returns the number of rows removed.
            return Run(() => Open<MobileAppMessageResponse>().DeleteAll<MobileAppMessageResponse>());
        }

        public Task SaveFreshChatDetail(FreshChatDetail freshChatDetail)
        {
            return Run(() => Open<FreshChatDetail>().InsertOrReplace(freshChatDetail));
        }

        public Task<string> GetFreshChatRestoreId(string externalId)
        {
            // Null when no detail is stored for the external id, or when the stored restore id is
            // itself null.
            return Run(() => Table<FreshChatDetail>().Where(f => f.ExternalId == externalId).FirstOrDefault()?.RestoreId);
        }

        #endregion

        #region Reference data

        public Task<List<Currency>> GetCurrency()
        {
            return Run(() => Table<Currency>().ToList());
        }

        public Task SaveCurrency(List<Currency> currencyList)
        {
            // The stored currencies become exactly this list.
            return Run(() => ReplaceAll(currencyList));
        }

        public Task SaveGlobalSetting(GlobalSetting globalSetting)
        {
            // Wrapping the single object in a list makes ReplaceAll leave exactly one
            // GlobalSetting row.
            return Run(() => ReplaceAll(new List<GlobalSetting> { globalSetting }));
        }

        public Task<GlobalSetting> GetGlobalSetting()
        {
            // Reads back the one row that SaveGlobalSetting leaves, or null before the first save.
            return Run(() => Table<GlobalSetting>().FirstOrDefault());
        }

        public Task<List<DocumentTypeResponses>> GetDocumentTypes()
        {
            return Run(() => Table<DocumentTypeResponses>().ToList());
        }

        public Task SaveDocumentTypes(List<DocumentTypeResponses> documentTypes)
        {
            return Run(() => ReplaceAll(documentTypes));
        }

        public Task<List<CountriesResponse>> GetCountries()
        {
            return Run(() => Table<CountriesResponse>().ToList());
        }

        public Task SaveCountries(List<CountriesResponse> countries)
        {
            return Run(() => ReplaceAll(countries));
        }

        public Task<ClientCompany> GetClientCompany()
        {
            return Run(() => Table<ClientCompany>().FirstOrDefault());
        }

        public Task SaveClientCompany(ClientCompany clientCompany)
        {
            // Same single-row pattern as SaveGlobalSetting.
            return Run(() => ReplaceAll(new List<ClientCompany> { clientCompany }));
        }

        public Task<int> DeleteClientCompany()
        {
            // Returns the number of rows removed, 0 when none was stored.
            return Run(() => Open<ClientCompany>().DeleteAll<ClientCompany>());
        }

        #endregion

        #region Language

        /// <summary>
        /// Data and template rows share the "LangDictionaryTemplate" table; its key is the data
        /// rows' id, so the data table is always created first.
        /// </summary>
        public Task SaveLanguageData(List<LangDictionaryDataTable> langDictionaryDatas)
        {
            // The "OR REPLACE" extra makes each insert replace a row with the same key instead of
            // failing on it.
            return Run(() => _connection.InsertAll(langDictionaryDatas, "OR REPLACE"), LanguageTables);
        }

        public Task SaveLanguageTemplate(List<LangDictionaryTemplateTable> langDictionaryTemplates)
        {
            // Written into the same table as the data rows, with the same replace-on-key rule.
            return Run(() => _connection.InsertAll(langDictionaryTemplates, "OR REPLACE"), LanguageTables);
        }

        /// <summary>
        /// The translations of the given keys (compared in lower case) in one language and
        /// variation.
        /// </summary>
        public Task<List<LangDictionaryDataTable>> GetLangDictionaryDataList(List<string> id, string langId, string variation)
        {
            // The whole table is loaded and then filtered in memory, because ToLower and
            // List.Contains run in C#. Keys in id must already be lower case: a stored
            // "Home_Title" matches "home_title" but not "Home_Title". Rows with a null key are
            // skipped.
            return Run(() => _connection.Table<LangDictionaryDataTable>().ToList()
                .Where(d => d.LanguageId == langId && d.Variation == variation && d.Key != null && id.Contains(d.Key.ToLower()))
                .ToList(), LanguageTables);
        }

        public Task<List<LangDictionaryTemplateTable>> GetLangDictionaryTemplateIdList(List<string> keys)
        {
            // Template rows are those with a null LanguageId. Their keys are compared exactly,
            // case included, unlike the data query above.
            return Run(() => _connection.Query<LangDictionaryTemplateTable>("select * from \"LangDictionaryTemplate\" where \"LanguageId\" is null")
                .Where(t => keys.Contains(t.Key))
                .ToList(), LanguageTables);
        }

        /// <summary>
        /// Order matters: Run creates tables in this order, so the data table comes before the
        /// template table.
        /// </summary>
        private static readonly Type[] LanguageTables = { typeof(LangDictionaryDataTable), typeof(LangDictionaryTemplateTable) };

        public Task SaveLanguageKey(LanguageKey languageKey)
        {
            // Replaces the stored key row that has the same primary key, or adds it.
            return Run(() => Open<LanguageKey>().InsertOrReplace(languageKey));
        }

        public Task<LanguageKey> GetLanguageKey()
        {
            // The first stored language key, or null when none is saved.
            return Run(() => Table<LanguageKey>().FirstOrDefault());
        }

        #endregion

        #region Safety lookups and offline reports

        public Task SaveLocations(List<Locations> locations)
        {
            // Locations and the lookup lists below are each replaced as a whole list.
            return Run(() => ReplaceAll(locations));
        }

        public Task SaveVRules(List<IconLookUp> vRules)
        {
            return Run(() => ReplaceAll(vRules));
        }

        public Task SaveSafetyOperations(List<SafetyOperation> operations)
        {
            return Run(() => ReplaceAll(operations));
        }

        public Task SaveSafetyUnsafeAct(List<SafetyUnsafeAct> act)
        {
            return Run(() => ReplaceAll(act));
        }

        public Task SaveSafetyUnsafeCondition(List<SafetyUnsafeCondition> condition)
        {
            return Run(() => ReplaceAll(condition));
        }

        public Task SaveSafetyVesselToolTip(List<SafetyVesselTooltipLookUp> vesselTooltip)
        {
            return Run(() => ReplaceAll(vesselTooltip));
        }

        public Task SaveSafetyOfficeToolTip(List<SafetyOfficeTooltipLookUp> officeTooltip)
        {
            return Run(() => ReplaceAll(officeTooltip));
        }

        public Task<List<SafetyOperation>> GetAllSafetyOperation()
        {
            return Run(() => Table<SafetyOperation>().ToList());
        }

        public Task<List<SafetyUnsafeAct>> GetAllSafetyUnsafeAct()
        {
            return Run(() => Table<SafetyUnsafeAct>().ToList());
        }

        public Task<List<SafetyUnsafeCondition>> GetAllSafetyUnsafeCondition()
        {
            return Run(() => Table<SafetyUnsafeCondition>().ToList());
        }

        public Task<List<SafetyVesselTooltipLookUp>> GetAllSafetyVesselTooltipLookUp()
        {
            return Run(() => Table<SafetyVesselTooltipLookUp>().ToList());
        }

        public Task<List<SafetyOfficeTooltipLookUp>> GetAllSafetyOfficeTooltipLookUp()
        {
            return Run(() => Table<SafetyOfficeTooltipLookUp>().ToList());
        }

        public Task<List<Locations>> GetAllLocations()
        {
            return Run(() => Table<Locations>().ToList());
        }

        public Task<List<IconLookUp>> GetAllVRules()
        {
            return Run(() => Table<IconLookUp>().ToList());
        }

        public Task<List<PotentialConsequence>> GetPotentialConsequence()
        {
            // The full stored list; empty before the first save.
            return Run(() => Table<PotentialConsequence>().ToList());
        }

        public Task SaveTypeOfIncidents(List<ReportClassification> typeOfIncidents)
        {
            return Run(() => ReplaceAll(typeOfIncidents));
        }

        public Task SavePotentialConsequence(List<PotentialConsequence> consequences)
        {
            return Run(() => ReplaceAll(consequences));
        }

        public Task SaveConsequences(List<PotentialConsequence> consequences)
        {
            // Stores into the same PotentialConsequence table as SavePotentialConsequence, which
            // it calls.
            return SavePotentialConsequence(consequences);
        }

        public Task<List<ReportClassification>> GetTypeOfIncidents()
        {
            return Run(() => Table<ReportClassification>().ToList());
        }

        /// <summary>
        /// Stores a report made offline with its place; the new IncidentId is set on the report.
        /// </summary>
        public Task<int> SaveIncidentDetails(IncidentDetails incidentDetails)
        {
            // The incident and its Place children are written together; both tables are created
            // first through Run's list.
            return Run(() =>
            {
                _connection.InsertOrReplaceWithChildren(incidentDetails);
                // Always reports 1, whatever the write did.
                return 1;
            }, typeof(IncidentDetails), typeof(Place));
        }

        public Task<int> SaveIncidentPlaceDetails(Place incidentDetails)
        {
            // A PlaceId of 0 is inserted as new; any other id replaces the stored place.
            return Run(() => Save(incidentDetails, incidentDetails.PlaceId == 0));
        }

        public Task SaveSelectedVRules(List<VRule> vRules)
        {
            // Appends to the stored rules; nothing earlier is removed.
            return Run(() => Open<VRule>().InsertAll(vRules));
        }

        public Task<List<IncidentDetails>> GetAllIncidentDetails()
        {
            // Every stored incident, each loaded with its places.
            return Run(() => WithChildren<IncidentDetails>(null), typeof(Place));
        }

        public Task SaveAttachmentOfSafety(Attachment attachment)
        {
            // An Id of 0 is inserted as new; any other id replaces the attachment with that key.
            return Run(() => Save(attachment, attachment.Id == 0));
        }

        public Task<List<Attachment>> GetAllAttachmentOfSafety()
        {
            return Run(() => Table<Attachment>().ToList());
        }

        public Task<List<Place>> GetAllIncidentPlaceDetails()
        {
            return Run(() => Table<Place>().ToList());
        }

        public Task<List<VRule>> GetAllIncidentSelectedVRule()
        {
            return Run(() => Table<VRule>().ToList());
        }

        /// <summary>
        /// Removes the report with its place, selected rules and attachments.
        /// </summary>
        public Task DeleteIncidentDetail(IncidentDetails incidentDetails)
        {
            return Run(() =>
            {
                // The id is read once so every delete in the transaction uses the same value.
                int incidentId = incidentDetails.IncidentId;
                // Children go first, then the incident, in one transaction, so a failure leaves
                // the report and its parts intact.
                _connection.RunInTransaction(() =>
                {
                    _connection.Table<Place>().Delete(p => p.IncidentId == incidentId);
                    _connection.Table<VRule>().Delete(r => r.IncidentId == incidentId);
                    _connection.Table<Attachment>().Delete(a => a.IncidentId == incidentId);
                    // Deletes the incident by primary key.
                    _connection.Delete<IncidentDetails>(incidentId);
                });
                return 0;
            }, typeof(IncidentDetails), typeof(Place), typeof(VRule), typeof(Attachment));
        }

        #endregion

        #region V-Loyalty

        public Task SaveVLoyaltyStatus(VLoyaltyCrewRegistrationStatusResponse status)
        {
            // Leaves exactly one status row, in the same way as SaveGlobalSetting.
            return Run(() => ReplaceAll(new List<VLoyaltyCrewRegistrationStatusResponse> { status }));
        }

        public Task<VLoyaltyCrewRegistrationStatusResponse> GetVLoyaltyStatus()
        {
            return Run(() => Table<VLoyaltyCrewRegistrationStatusResponse>().FirstOrDefault());
        }

        public Task DeleteAllVLoyaltyStatus()
        {
            // Empties the status table.
            return Run(() => Open<VLoyaltyCrewRegistrationStatusResponse>().DeleteAll<VLoyaltyCrewRegistrationStatusResponse>());
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Runs the work on the one connection, one call at a time, after creating the tables it
        /// names besides the ones it opens with Table.
        /// </summary>
        private Task<T> Run<T>(Func<T> work, params Type[] tables)
        {
            // The work runs at once on the caller's thread, and the returned Task is already
            // complete, so awaiting it adds no asynchrony and callers that block on Result get the
            // value straight away.
            try
            {
                // Nested table creation and the work share this lock, so no two calls interleave
                // on the connection.
                lock (_lock)
                {
                    // Tables that the work reaches only indirectly (children, raw SQL,
                    // transactions) are created here before it starts.
                    foreach (Type table in tables)
                    {
                        EnsureTable(table);
                    }
                    return Task.FromResult(work());
                }
            }
            catch (Exception ex)
            {
                // Any failure, in table creation or in the work, reaches the caller as a faulted
                // Task instead of a thrown exception.
                return Task.FromException<T>(ex);
            }
        }

        /// <summary>
        /// The connection, once the type's table exists.
        /// </summary>
        private SQLiteConnection Open<T>()
        {
            // Used for connection calls that do not go through a TableQuery, such as Insert,
            // Update or DeleteAll.
            EnsureTable(typeof(T));
            return _connection;
        }

        private TableQuery<T> Table<T>() where T : new()
        {
            EnsureTable(typeof(T));
            // The query is lazy; it runs when the caller applies ToList, FirstOrDefault, Count or
            // Delete, which all happen inside Run's lock.
            return _connection.Table<T>();
        }

        private void EnsureTable(Type type)
        {
            // HashSet.Add returns false for a type seen before, so CreateTable runs at most once
            // per type for this instance.
            if (_createdTables.Add(type))
            {
                _connection.CreateTable(type);
            }
        }

        private List<T> WithChildren<T>(Expression<Func<T, bool>> filter, bool recursive = false) where T : new()
        {
            // Only the parent table is created here; the child tables come from the types passed
            // to Run.
            EnsureTable(typeof(T));
            // A null filter returns every row; recursive also loads the children of children.
            return _connection.GetAllWithChildren(filter, recursive);
        }

        /// <summary>
        /// Replaces every stored row of the type with the given list.
        /// </summary>
        private int ReplaceAll<T>(List<T> items) where T : new()
        {
            // Called only to make sure the table exists before the transaction.
            Table<T>();
            _connection.RunInTransaction(() =>
            {
                // The delete is inside the transaction, so a failed insert rolls it back and the
                // old list stays.
                _connection.DeleteAll<T>();
                // A null list just empties the table.
                foreach (T item in items ?? new List<T>())
                {
                    // Rows with an auto-increment key of 0 get a new key; the others keep the key
                    // they carry.
                    Save(item, IsNewAutoIncrementRow(item));
                }
            });
            // Returns the length of the given list, not the number of rows written; 0 for null.
            return items?.Count ?? 0;
        }

        private bool IsNewAutoIncrementRow(object item)
        {
            // The mapping of the runtime type is used, so subclasses map to their own table.
            TableMapping map = _connection.GetMapping(item.GetType());
            // With an auto-increment key of 0 this is true, so the row gets a new key; a key of 5
            // gives false, and the row replaces key 5. It is false when there is no primary key.
            // Convert.ToInt64 accepts both int and long keys.
            return map.PK != null && map.PK.IsAutoInc && Convert.ToInt64(map.PK.GetValue(item)) == 0;
        }

        /// <summary>
        /// Inserts a new row (its auto-increment key is then set on the item) or replaces the row
        /// with the item's key.
        /// </summary>
        private int Save(object item, bool isNew)
        {
            // Creates the table from the item's runtime type, since the object parameter carries
            // no generic type.
            EnsureTable(item.GetType());
            // Insert assigns a fresh auto-increment key, while InsertOrReplace overwrites any row
            // that already has the item's key.
            return isNew ? _connection.Insert(item) : _connection.InsertOrReplace(item);
        }

        #endregion
    }
}
