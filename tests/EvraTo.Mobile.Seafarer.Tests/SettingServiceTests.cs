/*
 * Exercises SettingService against its database file in a fresh LocalStore per test. Values are
 * often re-read through store.Open(), a second service on the same file, to show they survive a
 * restart. Write methods return row counts that the tests assert, and each test checks that one
 * kind of record leaves the others untouched: settings, favourites, messages, offline tasks,
 * translations and offline safety reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests
{
    public class SettingServiceTests
    {
        [Fact]
        public async Task LatestUserIsTheLastOneToSignInAndOutlivesARestart()
        {
            using var store = new LocalStore();
            // Adding an email setting twice keeps both rows, while the latest user is the one
            // added last.
            await store.Settings.AddSetting(new AppSetting { SettingName = SettingConstants.EmailAddress, SettingValue = "first@crew.test" });
            await store.Settings.AddSetting(new AppSetting { SettingName = SettingConstants.EmailAddress, SettingValue = "second@crew.test" });

            // A new service on the same file, so the reads below must come from what was stored,
            // not from the first instance.
            var restarted = store.Open();

            Assert.Equal("second@crew.test", (await restarted.GetSettingForLatestUser()).SettingValue);
            Assert.Equal(2, (await restarted.GetAll()).Count(s => s.SettingName == SettingConstants.EmailAddress));
        }

        [Fact]
        public async Task EndingTheSessionDeletesEverySettingOfThatNameOnly()
        {
            using var store = new LocalStore();
            await store.Settings.AddSetting(new AppSetting { SettingName = SettingConstants.SessionToken, SettingValue = "old" });
            await store.Settings.AddSetting(new AppSetting { SettingName = SettingConstants.SessionToken, SettingValue = "new" });
            await store.Settings.AddSetting(new AppSetting { SettingName = SettingConstants.EmailAddress, SettingValue = "crew@crew.test" });

            // Deletes by name and returns the row count. Both session tokens go (2), and the email
            // setting stays.
            int deleted = await store.Settings.SafeSettingDelete(SettingConstants.SessionToken);

            Assert.Equal(2, deleted);
            Assert.Null(await store.Settings.GetSetting(SettingConstants.SessionToken));
            Assert.Equal("crew@crew.test", (await store.Settings.GetSettingForLatestUser()).SettingValue);
        }

        [Fact]
        public async Task RefreshedTokenReplacesTheStoredOne()
        {
            using var store = new LocalStore();
            await store.Settings.AddSetting(new AppSetting { SettingName = SettingConstants.SessionToken, SettingValue = "expired" });
            // The setting is read back before updating, so the updated object carries the stored
            // row's identity. The update affects one row.
            AppSetting token = await store.Settings.GetSetting(SettingConstants.SessionToken);

            token.SettingValue = "refreshed";
            int updated = await store.Settings.UpdateSetting(token);

            Assert.Equal(1, updated);
            Assert.Equal("refreshed", (await store.Open().GetSetting(SettingConstants.SessionToken)).SettingValue);
        }

        [Fact]
        public async Task LoginKeyAndBiometricChoiceKeepOneCurrentValue()
        {
            using var store = new LocalStore();
            // Unlike AddSetting, these saves keep one current value: two saves leave a single
            // Securekey row holding "key-2".
            await store.Settings.SaveSecureLoginKey("key-1");
            await store.Settings.SaveSecureLoginKey("key-2");
            await store.Settings.SaveUseBiometricAuthentication(true);
            await store.Settings.SaveUseBiometricAuthentication(false);

            var all = await store.Settings.GetAll();
            Assert.Equal("key-2", (await store.Settings.GetSecureLoginKey()).SettingValue);
            Assert.Single(all, s => s.SettingName == SettingConstants.Securekey);
            // The biometric choice is stored as the bool's text, so it is compared with
            // false.ToString(), both through UsesBiometricAuthentication and by name.
            Assert.Equal(false.ToString(), (await store.Settings.UsesBiometricAuthentication()).SettingValue);
            Assert.Equal(false.ToString(), (await store.Settings.GetSetting(SettingConstants.UseBiometricAuthentication)).SettingValue);
        }

        [Fact]
        public async Task OfficeModeIsAddedOffThenTurnedOn()
        {
            using var store = new LocalStore();
            // There is no office-mode record until one is added, so the getter returns null.
            Assert.Null(await store.Settings.GetOfficeModeSettingUser());
            await store.Settings.AddOfficeModeSetting(new OfficeMode { OfficeModeValue = false });
            OfficeMode stored = await store.Settings.GetOfficeModeSettingUser();

            // The update uses the SettingId of the stored record and turns the value on; it
            // survives a reopen.
            int updated = await store.Settings.UpdateOfficeModeSetting(new OfficeMode { SettingId = stored.SettingId, OfficeModeValue = true });

            Assert.Equal(1, updated);
            Assert.True((await store.Open().GetOfficeModeSettingUser()).OfficeModeValue);
        }

        [Fact]
        public async Task FavouritesAreFoundByTypeAndIdBesideTheSettings()
        {
            using var store = new LocalStore();
            await store.Settings.AddSetting(new AppSetting { SettingName = SettingConstants.EmailAddress, SettingValue = "crew@crew.test" });
            var vessel = new AppFavourite { FavType = SettingConstants.FavTypeVessel, FavId = "V1", FavKindName = "Tanker" };
            await store.Settings.AddFavourite(vessel);
            // The same FavId "V1" is added under a second type, so the checks below show that
            // lookups by type see only the vessel entry.
            await store.Settings.AddFavourite(new AppFavourite { FavType = SettingConstants.FavTypeVesselContext, FavId = "V1" });

            // FavouriteExists returns a count, 1 here and 0 after the delete.
            Assert.Equal(1, await store.Settings.FavouriteExists(SettingConstants.FavTypeVessel, "V1"));
            Assert.Equal("Tanker", (await store.Settings.GetFavouriteItem(SettingConstants.FavTypeVessel, "V1")).FavKindName);
            Assert.Single(await store.Settings.GetFavouriteByType(SettingConstants.FavTypeVessel));

            // Deleting the favourite removes one row and leaves the email setting in place.
            Assert.Equal(1, await store.Settings.DeleteFavourite(vessel));
            Assert.Equal(0, await store.Settings.FavouriteExists(SettingConstants.FavTypeVessel, "V1"));
            Assert.Equal("crew@crew.test", (await store.Settings.GetSettingForLatestUser()).SettingValue);
        }

        [Fact]
        public async Task InAppMessageIsKeptReadAndCleared()
        {
            using var store = new LocalStore();
            // The message is stored and found again by its MessageGuid.
            await store.Settings.SaveMobileAppMessageResponse(new MobileAppMessageResponse { MessageGuid = "m1", Title = "Welcome" });
            MobileAppMessageResponse message = await store.Settings.GetMobileAppMessageResponse("m1");

            message.IsRead = true;
            Assert.Equal(1, await store.Settings.UpdateMobileAppMessageResponse(message));
            Assert.True((await store.Open().GetMobileAppMessageResponse("m1")).IsRead);

            // Clearing messages returns the number removed, 1, after which the lookup gives null.
            Assert.Equal(1, await store.Settings.DeleteMobileAppMessageResponses());
            Assert.Null(await store.Settings.GetMobileAppMessageResponse("m1"));
        }

        [Fact]
        public async Task OfflineTasksComeBackWithTheirContactsAndAreReplacedBySavingAgain()
        {
            using var store = new LocalStore();
            var task = new Tasks
            {
                Id = "T1",
                CrewId = "C1",
                Title = "Medical",
                AdditionalData = new List<TaskAdditionalData>
                {
                    new TaskAdditionalData { Value = new TaskAdditionalDataValue { Text = "Clinic", ContactDetails = new MedicalContactDetails { Firstname = "Ann", Address = "1 Quay" } } }
                },
                OutcomeDocumentData = new OutcomeDocumentData { DocumentTypeId = "DT1", DocumentName = "Passport" }
            };
            // Two tasks for different crew ids are saved. Reading for "C1" from a reopened store
            // returns only T1, with its additional data, contact details and outcome document
            // rebuilt.
            await store.Settings.SaveAllTaskList(new List<Tasks> { task, new Tasks { Id = "T2", CrewId = "C2" } });

            List<Tasks> read = await store.Open().GetTaskListByUser("C1");

            Tasks stored = Assert.Single(read);
            TaskAdditionalData data = Assert.Single(stored.AdditionalData);
            Assert.Equal("Clinic", data.Value.Text);
            Assert.Equal("1 Quay", data.Value.ContactDetails.Address);
            Assert.Equal("Passport", stored.OutcomeDocumentData.DocumentName);

            // Saving a new list replaces what was held, so "C1" now has only T3 and T1 is no
            // longer returned.
            await store.Settings.SaveAllTaskList(new List<Tasks> { new Tasks { Id = "T3", CrewId = "C1" } });
            Assert.Equal(new[] { "T3" }, (await store.Settings.GetTaskListByUser("C1")).Select(t => t.Id));
        }

        [Fact]
        public async Task TranslationsAreReadByKeyLanguageAndVariation()
        {
            using var store = new LocalStore();
            await store.Settings.SaveLanguageTemplate(new List<LangDictionaryTemplateTable> { new LangDictionaryTemplateTable { Id = "tmpl", Key = "hello" } });
            await store.Settings.SaveLanguageData(new List<LangDictionaryDataTable>
            {
                new LangDictionaryDataTable { Id = "d1", Key = "hello", LanguageId = "es", Variation = "es", Value = "Hola" },
                new LangDictionaryDataTable { Id = "d2", Key = "hello", LanguageId = "fr", Variation = "fr", Value = "Bonjour" },
                new LangDictionaryDataTable { Id = "d3", Key = "bye", LanguageId = "es", Variation = "es", Value = "Adios" }
            });

            // Of the three data rows, only d1 matches key "hello", language "es" and variation
            // "es"; d2 differs in language and d3 in key.
            var hello = await store.Settings.GetLangDictionaryDataList(new List<string> { "hello" }, "es", "es");

            Assert.Equal(new[] { "Hola" }, hello.Select(d => d.Value));
            // Template ids are looked up by key alone.
            Assert.Equal(new[] { "tmpl" }, (await store.Settings.GetLangDictionaryTemplateIdList(new List<string> { "hello" })).Select(t => t.Id));
        }

        [Fact]
        public async Task OfflineSafetyReportKeepsItsPlaceAndIsDeletedWithIt()
        {
            using var store = new LocalStore();
            var report = new IncidentDetails { Observations = "Oil on deck", Place = new Place { Site = "Deck 2" } };

            // The report, its place and its selected rules are saved in separate calls. The rule
            // is linked through report.IncidentId as it stands after the report is saved.
            int saved = await store.Settings.SaveIncidentDetails(report);
            await store.Settings.SaveIncidentPlaceDetails(report.Place);
            await store.Settings.SaveSelectedVRules(new List<VRule> { new VRule { IncidentId = report.IncidentId, RuleId = "R1" } });

            Assert.Equal(1, saved);
            IncidentDetails stored = Assert.Single(await store.Settings.GetAllIncidentDetails());
            // The report comes back with its Place filled in, and the place is also held as its
            // own row.
            Assert.Equal("Deck 2", stored.Place.Site);
            Assert.Single(await store.Settings.GetAllIncidentPlaceDetails());

            // Only the report is deleted here, yet both the report list and its selected rules
            // must be empty afterwards.
            await store.Settings.DeleteIncidentDetail(stored);
            Assert.Empty(await store.Settings.GetAllIncidentDetails());
            Assert.Empty(await store.Settings.GetAllIncidentSelectedVRule());
        }
    }
}
