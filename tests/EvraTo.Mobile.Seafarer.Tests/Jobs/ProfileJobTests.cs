using System;
using System.Linq;
using System.Text.RegularExpressions;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Views;
using SeafarerBackend;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// Jobs C1-C18 (my profile), each done as a user does it on the app started as MainActivity
    /// starts it, against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class ProfileJobTests : IDisposable
    {
        /// <summary>
        /// A new app and backend per test, since xUnit makes a new instance for each fact; JobApp's
        /// Dispose undoes the process-wide state each one leaves.
        /// </summary>
        private readonly JobApp _app = new JobApp();

        /// <summary>
        /// Every test starts on the home page after login, with biometric login declined.
        /// </summary>
        public ProfileJobTests()
        {
            _app.LogIn();
        }

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        /// <summary>Opens the n-th row of the profile checklist from the home page's set-up card.</summary>
        private void Checklist(int row)
        {
            // The row number counts from 1 in the checklist as it is now ordered, and that order
            // changes as items are done, as C2 shows.
            Screen.Tap("ProfileSetupLayout");
            Screen.Item("ProfileCheckList", row);
        }

        /// <summary>From a page opened off the checklist, back to the home page and into the profile.</summary>
        private void BackToProfile()
        {
            // Called when the app is back on the checklist; two backs reach the home page, as C2
            // checks, before the profile opens.
            Screen.Back();
            Screen.Back();
            Screen.Tap("ProfileIconGrid");
        }

        /// <summary>
        /// Reads the seeded profile section by section; each header tap shows that section's values
        /// in the description.
        /// </summary>
        [Fact]
        public void C1_ViewMyProfile()
        {
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("PersonalDetailsHeaderStack");
            var shown = Screen.Describe();
            Assert.Contains("CrewRank: \"Second Officer\"", shown);
            Assert.Contains("\"12th Apr 1986\"", shown);
            Assert.Contains("\"Male\"", shown);
            Assert.Contains("\"Married\"", shown);
            Assert.Contains("\"PCN-48213\"", shown);
            Assert.Contains("NextOfKinRow: Next of kin details | 2 Records", shown);

            Screen.Tap("ViewPpeDetailsLayout");
            shown = Screen.Describe();
            Assert.Contains("\" 182 cm\"", shown);
            Assert.Contains("\" 43 EU\"", shown);
            Assert.Contains("\"Large\"", shown);

            Screen.Tap("AvailabilityHeader");
            // The seeded availability date is twenty days after today, so it is formatted from
            // today's date when the test runs rather than fixed.
            Assert.Contains($"\"{DateTime.Today.AddDays(20):dd MMM yyyy}\"", Screen.Describe());

            Screen.Tap("AirportsHeader");
            Assert.Contains("\"ABZ - Aberdeen\"", Screen.Describe());
        }

        /// <summary>
        /// Completing the first open checklist item, the international airport, raises the count
        /// from 11/14 to 12/14.
        /// </summary>
        [Fact]
        public void C2_CompleteMyProfileChecklist()
        {
            Assert.Contains("ProfileSetupLayout: Profile set up | 11/14", Screen.Describe());
            Screen.Tap("ProfileSetupLayout");
            Assert.IsType<ProfileChecklistPage>(_app.Page);
            Screen.Item("ProfileCheckList", 1);
            Assert.IsType<AddEditAirportPage>(_app.Page);

            Screen.Pick("CountryPicker", "India");
            Screen.Type("AirportEntry", "Mum");
            Screen.Tap("BOM - Mumbai Chhatrapati Shivaji");
            Screen.Tap("SaveAirportButton");
            Assert.Contains("StatusText: \"Successfully updated\"", Screen.Describe());
            Screen.Tap("Okay");

            Assert.IsType<ProfileChecklistPage>(_app.Page);
            // With the airport done, the item numbered 1 in the list is now the profile photo.
            Assert.Contains("Profile Photo", Screen.Describe().Split("1. ")[1]);
            Screen.Back();
            Screen.Back();
            Assert.IsType<HomePage>(_app.Page);
            Assert.Contains("ProfileSetupLayout: Profile set up | 12/14", Screen.Describe());
            // The backend must hold an international airport with the Mumbai code.
            Assert.Contains(_app.Crew()["airports"].AsArray(), a => (string)a["Type"] == "International" && (string)a["Airport"]["Id"] == "BOM");
        }

        [Fact]
        public void C3_UploadAProfilePhoto()
        {
            // Checklist row 2 opens the photo page while the airport is still open.
            Checklist(2);
            Assert.IsType<ProfilePhotoUploadPage>(_app.Page);
            Screen.Tap("GalleryButton");
            // The gallery is answered with a new 320x240 JPEG written to a temporary folder.
            Screen.File(JobApp.Photo());
            Screen.Tap("ApplyPhotoButton");
            Screen.Tap("SaveProfilePhotoButton");
            Assert.Contains($"StatusText: \"{SeafarerResources.ProfilePhotoUploadedSuccessfully}\"", Screen.Describe());
            Screen.Tap("Okay");

            Assert.IsType<ProfileChecklistPage>(_app.Page);
            // The photo item must no longer be listed before item 3.
            Assert.DoesNotContain("Profile Photo", Screen.Describe().Split("3. ")[0]);
            // The backend stores the photo under the crew's name with the file's extension, not
            // under the file name that was picked.
            Assert.Equal("John Mariner.jpg", (string)_app.Crew()["profile"]["ProfilePicture"]);
        }

        [Fact]
        public void C4_UpdateContactDetailsAndAddress()
        {
            _app.OpenSettings();
            Screen.Tap("ContactTitleLayout");
            Screen.Type("AddressLine1Entry", "7 Quay");
            Screen.Tap("SaveContactDetailsButton");
            // "7 Quay" is refused with the address rule alert; "7 Quay Road" is then accepted.
            Assert.Equal(SeafarerResources.AddressRule, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);

            Screen.Type("AddressLine1Entry", "7 Quay Road");
            Screen.Pick("countryPicker", "India");
            Screen.Pick("statePicker", "Kerala");
            Screen.Type("CityEntry", "Kochi");
            Screen.Type("PostcodeEntry", "682001");
            Screen.Tap("SaveContactDetailsButton");
            Assert.Contains($"StatusText: \"{SeafarerResources.UpdatedSuccessfully}\"", Screen.Describe());
            Screen.Tap("Okay");

            Assert.IsType<AccountSettingsPage>(_app.Page);
            var shown = Screen.Describe();
            Assert.Contains("\"7 Quay Road\"", shown);
            Assert.Contains("\"Kerala\"", shown);
            // The screen shows the country and state by name, while the backend holds their codes.
            var address = _app.Crew()["address"];
            Assert.Equal("IND", (string)address["CountryId"]);
            Assert.Equal("KL", (string)address["StateCodeId"]);
        }

        /// <summary>
        /// The seeded profile has no international airport, so the section first asks for one.
        /// </summary>
        [Fact]
        public void C5_UpdateTheInternationalAirport()
        {
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("AirportsHeader");
            Assert.Contains("\"Please add international airport\"", Screen.Describe());
            Screen.Tap("AddEditAirportButton");
            Screen.Pick("CountryPicker", "Philippines");
            Screen.Type("AirportEntry", "Man");
            Screen.Tap("MNL - Manila Ninoy Aquino");
            Screen.Tap("SaveAirportButton");
            Screen.Tap("Okay");

            Assert.IsType<ProfileInformationPage>(_app.Page);
            Assert.Contains("\"MNL - Manila Ninoy Aquino\"", Screen.Describe());
            Assert.Contains(_app.Crew()["airports"].AsArray(), a => (string)a["Type"] == "International" && (string)a["Airport"]["Id"] == "MNL");
        }

        [Fact]
        public void C6_UpdatePlaceOfBirth()
        {
            Checklist(9);
            Assert.IsType<AddEditPlaceOfBirthPage>(_app.Page);
            // The place-of-birth entry is reached by the number the description gives it: the
            // first "[n] entry" found becomes "#n".
            var entry = "#" + Regex.Match(Screen.Describe(), @"\[(\d+)\] entry").Groups[1].Value;
            // A lone space is refused as an empty place of birth.
            Screen.Type(entry, " ");
            Screen.Tap("Save");
            Assert.Equal(SeafarerResources.EnterPlaceOfBirth, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Screen.Type(entry, "Inverness");
            Screen.Tap("Save");
            Screen.Tap("Okay");

            Assert.IsType<ProfileChecklistPage>(_app.Page);
            BackToProfile();
            Screen.Tap("PersonalDetailsHeaderStack");
            Assert.Contains("\"Inverness\"", Screen.Describe());
            Assert.Equal("Inverness", (string)_app.Crew()["profile"]["PlaceOfBirth"]);
        }

        /// <summary>
        /// Checklist row 6 is marital status; the shown "Single" is stored as "s".
        /// </summary>
        [Fact]
        public void C7_UpdateMaritalStatus()
        {
            Checklist(6);
            Assert.Contains("picker maritalStatusPicker: \"Married\"", Screen.Describe());
            Screen.Pick("maritalStatusPicker", "Single");
            Screen.Tap("Save");
            Screen.Tap("Okay");

            BackToProfile();
            Screen.Tap("PersonalDetailsHeaderStack");
            Assert.Contains("\"Single\"", Screen.Describe());
            Assert.Equal("s", (string)_app.Crew()["profile"]["MaritalStatusId"]);
        }

        /// <summary>
        /// Height "1.80" is refused, and so is a weight of "0"; 182 and 86.6 are accepted.
        /// </summary>
        [Fact]
        public void C8_UpdatePhysicalCharacteristics()
        {
            Checklist(8);
            Assert.Contains("picker HairColorPicker: \"Brown\"", Screen.Describe());
            Screen.Type("HeightEntry", "1.80");
            Screen.Tap("SavePhysicalCharacteristicsButton");
            Assert.Equal(SeafarerResources.EnterValidHeight, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Screen.Type("HeightEntry", "182");
            Screen.Type("WeightEntry", "0");
            Screen.Tap("SavePhysicalCharacteristicsButton");
            Assert.Equal(SeafarerResources.EnterValidWeight, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Screen.Type("WeightEntry", "86.6");
            Screen.Pick("HairColorPicker", "Black");
            Screen.Tap("SavePhysicalCharacteristicsButton");
            Screen.Tap("Okay");

            BackToProfile();
            Screen.Tap("ViewPpeDetailsLayout");
            // A weight saved as 86.6 is shown rounded, as 87 kg.
            Assert.Contains("\" 87 kg\"", Screen.Describe());
            Assert.Equal("Black", (string)_app.Crew()["physicalCharacteristics"]["HairColour"]);
        }

        /// <summary>
        /// The pickers show the seeded "Large" and "43"; after the save the view shows "Extra
        /// Large" and 44 EU, and the backend holds the boiler suit size as "4".
        /// </summary>
        [Fact]
        public void C9_UpdatePpeSizes()
        {
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("EditPPEDetails");
            var shown = Screen.Describe();
            Assert.Contains("picker BoilerSuitSizePicker: \"Large\"", shown);
            Assert.Contains("picker ShoeSizePicker: \"43\"", shown);
            Screen.Pick("BoilerSuitSizePicker", "XL");
            Screen.Pick("ShoeSizePicker", "10");
            Screen.Tap("SaveButton");
            Assert.Contains($"StatusText: \"{SeafarerResources.UpdatedPPEDetailsSuccessfully}\"", Screen.Describe());
            Screen.Tap("Okay");

            Screen.Tap("ViewPpeDetailsLayout");
            shown = Screen.Describe();
            Assert.Contains("\" 44 EU\"", shown);
            Assert.Contains("\"Extra Large\"", shown);
            Assert.Equal("4", (string)_app.Crew()["uniformSizes"]["BoilerSuitSize"]);
        }

        [Fact]
        public void C10_UpdateSocialSecurityAndTaxNumbers()
        {
            Checklist(12);
            Assert.Contains("SecurityCountryFrame: UNITED KINGDOM", Screen.Describe());
            Screen.Tap("SecurityCountryFrame");
            // The country picker is searched by typing, and the match is then tapped by its shown
            // name.
            Screen.Type("securityCountryTypePicker", "Ind");
            Screen.Tap("INDIA");
            // A lone space is refused with the alert asking for a social security code.
            Screen.Type("SocialSecurityNumberEntry", " ");
            Screen.Tap("SaveSocialSecurityButton");
            Assert.Equal(SeafarerResources.AddSocialSecurityCode, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Screen.Type("SocialSecurityNumberEntry", "IN998877");
            Screen.Tap("SaveSocialSecurityButton");
            Screen.Tap("Okay");

            BackToProfile();
            Screen.Tap("PersonalDetailsHeaderStack");
            Assert.Contains("\"IN998877\"", Screen.Describe());
            // The number shows on the personal details, and the backend holds the new origin as
            // "IND".
            Assert.Equal("IND", (string)_app.Crew()["profile"]["CrewSocialSecOrigin"]);
        }

        [Fact]
        public void C11_ViewNextOfKin()
        {
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("NextOfKinRow");
            Assert.Contains("Robert Mariner | Secondary", Screen.Describe());
            // The first record of the list is opened; its contact section must show the email.
            Screen.Item("ListViewNextOfKinList", 1);
            Screen.Tap("ContactDetailsHeader");
            Assert.Contains("Email | anna.mariner@example.com", Screen.Describe());

            // MainActivity takes the first back as a warning; the second goes back.
            Screen.Back();
            Assert.IsType<NextOfKinDetailsPage>(_app.Page);
            Screen.Back();
            Assert.IsType<NextOfKinListPage>(_app.Page);
        }

        [Fact]
        public void C12_AddAndEditANextOfKin()
        {
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("NextOfKinRow");
            Screen.Tap("ButtonAddNOK");
            Screen.Type("FirstNameEntry", "Clara");
            Screen.Type("LastNameEntry", "Mariner");
            Screen.Tap("SaveNextOfKinButton");
            // Relationship is checked first: a save with only the names set is refused, and the
            // rest of the form is then filled.
            Assert.Equal(SeafarerResources.PleaseSelectRelationShip, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Screen.Pick("CustomPickerRelationships", "Sibling");
            Screen.Pick("CustomPickerNationalities", "British");
            Screen.Type("DateOfBirthEntry", "14/05/1990");
            Screen.Pick("CustomPickerGender", "Female");
            Screen.Type("AddressEntry", "3 Dock Lane");
            Screen.Type("CityEntry", "Leith");
            Screen.Pick("CustomPickerCountries", "United Kingdom");
            Screen.Tap("SaveNextOfKinButton");
            Assert.Equal(SeafarerResources.CommonAddSuccessFullyMsg, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Assert.Contains("Clara Mariner | Secondary", Screen.Describe());

            // The new record is second in the list; editing its mobile number must show on its
            // contact details.
            Screen.Item("ListViewNextOfKinList", 2);
            Screen.Tap("EditNextOfKinButton");
            Screen.Type("MobileNumberEntry", "7700900999");
            Screen.Tap("SaveNextOfKinButton");
            Screen.Answer(SeafarerResources.ButtonOk);
            Screen.Tap("ContactDetailsHeader");
            Assert.Contains("Mobile | 7700900999", Screen.Describe());
            var kin = _app.Crew()["nextOfKin"].AsArray();
            // The picked "Sibling" is stored as the code "SIB" on Clara's record.
            Assert.Equal("SIB", (string)kin.Single(k => (string)k["Name"] == "Clara")["RelationshipTypeId"]);
        }

        [Fact]
        public void C13_DeleteANextOfKin()
        {
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("NextOfKinRow");
            // The second record, Robert, is opened for edit.
            Screen.Item("ListViewNextOfKinList", 2);
            Screen.Tap("EditNextOfKinButton");
            // A delete that cannot be sent leaves the record as it was for the next save.
            Screen.Network(false);
            Screen.Tap("DeleteNextOfKinButton");
            Screen.Tap("ButtonDelete");
            Screen.Network(true);
            // Saving after the failed delete must leave Robert in the backend.
            Screen.Tap("SaveNextOfKinButton");
            Screen.Answer(SeafarerResources.ButtonOk);
            Assert.Contains(_app.Crew()["nextOfKin"].AsArray(), k => (string)k["Name"] == "Robert");

            // The same delete sent with the network on succeeds.
            Screen.Tap("EditNextOfKinButton");
            Screen.Tap("DeleteNextOfKinButton");
            Screen.Tap("ButtonDelete");
            Assert.Equal(SeafarerResources.DeleteSuccessFully, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);

            // Three back taps lead from the next-of-kin pages to the profile, where the count must
            // have dropped to one record.
            Screen.Tap("Go back");
            Screen.Tap("Go back");
            Screen.Tap("Go back");
            Assert.IsType<ProfileInformationPage>(_app.Page);
            Assert.Contains("NextOfKinRow: Next of kin details | 1 Record", Screen.Describe());
            Assert.DoesNotContain(_app.Crew()["nextOfKin"].AsArray(), k => (string)k["Name"] == "Robert");
        }

        /// <summary>
        /// A date two days back is refused as not in the future; forty days ahead is saved.
        /// </summary>
        [Fact]
        public void C14_ViewAndUpdateMyAvailability()
        {
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("AvailabilityHeader");
            Screen.Tap("AvailabilityButton");
            Screen.Tap("EditAvailableDate");
            Screen.Type("EnterNextAvailableDate", $"{DateTime.Today.AddDays(-2):dd/MM/yyyy}");
            Screen.Tap("SaveAvailability");
            Assert.Equal(SeafarerResources.FutureAvailabilityMessage, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            var date = DateTime.Today.AddDays(40);
            Screen.Type("EnterNextAvailableDate", $"{date:dd/MM/yyyy}");
            Screen.Tap("SaveAvailability");
            Screen.Tap("Go back");

            Assert.IsType<ProfileInformationPage>(_app.Page);
            Assert.Contains($"\"{date:dd MMM yyyy}\"", Screen.Describe());
            // The saved date is compared with the backend's stored FromDate, read with Store.Date.
            Assert.Equal(date, Store.Date(_app.Crew()["availability"]["FromDate"]));
        }

        /// <summary>
        /// The seeded history shows time in rank 4 and total experience 15, and a Third Officer
        /// stint of 6 months on Celtic Explorer.
        /// </summary>
        [Fact]
        public void C15_ViewSeaServiceHistoryAndVesselDetails()
        {
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("ServiceHistoryRow");
            var shown = Screen.Describe();
            Assert.Contains("TimeInRankValue: \"4\"", shown);
            Assert.Contains("TotalExperienceValue: \"15\"", shown);
            Assert.Contains("Celtic Explorer", shown);
            Assert.Contains("Third Officer | 6m 0d", shown);

            // The second row of the history list opens the vessel page for Celtic Explorer.
            Screen.Item("DetailsList", 2);

            Assert.IsType<VesselDetailsPage>(_app.Page);
            shown = Screen.Describe();
            Assert.Contains("VesselNameTitle: \"Celtic Explorer\"", shown);
            Assert.Contains("\"Malta\"", shown);
            Assert.Contains("\"81600\"", shown);
        }
        /// <summary>
        /// The appraisal can't be accepted before its checkbox is ticked; once accepted with a
        /// comment, its status moves to Awaiting Office Review.
        /// </summary>
        [Fact]
        public void C16_AcceptAnAppraisal()
        {
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("AppraisalsRow");
            Assert.Contains("Northern Star | Status Check", Screen.Describe());
            Screen.Item("#3", 1);
            Assert.IsType<AppraisalDetailsPage>(_app.Page);
            Screen.Tap("AcceptAppraisalButton");
            Assert.Equal("Please tick the checkbox", _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Screen.Toggle("AcceptCheckBox");
            Screen.Tap("AcceptAppraisalButton");
            Screen.Type("AppraisalCommentEditor", "Agreed, thank you.");
            Screen.Tap("SaveAcceptAppraisalButton");
            Assert.Contains("StatusText: \"Appraisal accepted Successfully\"", Screen.Describe());
            Screen.Tap("Okay");

            Assert.IsType<AppraisalPage>(_app.Page);
            Assert.Contains("Northern Star | Awaiting Office Review", Screen.Describe());
            var appraisal = _app.Crew()["appraisals"][0];
            // The backend's flag, spelled as stored, and the comment must both be set on the first
            // appraisal.
            Assert.True((bool)appraisal["IsAgreedBySeaferer"]);
            Assert.Equal("Agreed, thank you.", (string)appraisal["AppraiseeComment"]);
        }
        /// <summary>
        /// The list shows the salary account and the fixed allotment; its second row opens details
        /// in GBP with a sort code and an amount of 500.
        /// </summary>
        [Fact]
        public void C17_ViewMyBankAccounts()
        {
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("BankAccountRow");
            var shown = Screen.Describe();
            Assert.Contains("John Mariner | National Westminster Bank | Salary", shown);
            Assert.Contains("Anna Mariner | Harbour Savings Bank | Fixed allotment", shown);
            Screen.Item("#3", 2);

            Assert.IsType<BankAccountDetailsPage>(_app.Page);
            shown = Screen.Describe();
            Assert.Contains("BankDetailsAccountCurrencyLabel: \"GBP - Pound sterling\"", shown);
            Assert.Contains("BankDetailsBankCodeType1DescriptionLabel: \"Sort code\"", shown);
            Assert.Contains("BankDetailsAmountLabel: \"500\"", shown);
        }

        [Fact]
        public void C18_AddABankAccount()
        {
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("BankAccountRow");
            Screen.Tap("AddBankAccountButton");
            // The account is made for next of kin Anna, not as the salary account, and is
            // identified by IBAN.
            Screen.Toggle("NokYes");
            Screen.Pick("NextOfKinPicker", "Anna Mariner");
            Screen.Toggle("salaryAccountNo");
            Screen.Toggle("IbanYes");
            Screen.Type("IbanEntry", "GB82WEST12345698765432");
            // The IBAN is validated in a popup that has to be closed before the next step.
            Screen.Tap("ValidateIbanButton");
            Assert.Contains("IbanPopupTitle: \"GB82WEST12345698765432 IBAN is VALID\"", Screen.Describe());
            Screen.Tap("CloseIbanPopupButton");
            Screen.Tap("NextStepButton");
            // The bank name entry already holds "Westminster Bank" before any name is typed.
            Assert.Contains("entry BankNameEntry: \"Westminster Bank\"", Screen.Describe());
            Screen.Type("AccountNumberEntry", "98765432");
            Screen.Pick("currencyPicker", "GBP - Pound sterling");
            Screen.Type("SwiftCodeEntry", "WESTGB2A");
            Screen.Tap("NextStepButton");
            // This step is passed with nothing entered, straight on to the attachment step.
            Screen.Tap("NextStepButton");
            Screen.Tap("AddAttachmentButton");
            // Adds a page from a photo named statement.jpg; its thumbnail must show before the
            // account is saved.
            DocumentJobTests.AddPages(_app, "statement.jpg");

            Assert.Contains("image attachmentThumbNail", Screen.Describe());
            Screen.Tap("NextStepButton");
            Screen.Tap("AddBankButton");
            Assert.Contains($"StatusText: \"{SeafarerResources.BankDetailsSavedSuccessfully}\"", Screen.Describe());
            Screen.Tap("Okay");

            Assert.IsType<BankAccountListPage>(_app.Page);
            Assert.Contains("Anna | Westminster Bank", Screen.Describe());
            var account = _app.Crew()["bankAccounts"].AsArray().Last();
            Assert.Equal("GB82WEST12345698765432", (string)account["BankCodeType1Value"]);
            Assert.Equal("statement.jpg", (string)account["FileName"]);
            // The backend's new last account holds the IBAN, the attachment's file name and Anna's
            // next-of-kin id.
            Assert.Equal("NOK-1", (string)account["CrewNOKId"]);
        }
    }
}
