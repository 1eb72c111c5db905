namespace EvraTo.Mobile.Seafarer.Resources.Dictionary
{
    /// <summary>
    /// Route names for Prism navigation. Each value must equal the name its page is registered
    /// under, because Prism resolves every URI segment by that name. Being const, the values are
    /// compiled into each calling assembly, so callers need rebuilding after a value changes.
    /// </summary>
    public static class PageLibrary
    {
        /// <summary>
        /// Every helper method below formats this value into its result, so changing it changes all
        /// URIs they build. The MdPageKey and SeafarerMdPage constants spell out "NavigationPage"
        /// themselves and would not follow such a change.
        /// </summary>
        public const string MainNavigationPage = "NavigationPage";
        /// <summary>
        /// This differs from MainNavigationPage, and no helper in this class inserts it, so a route
        /// that needs this page has to name it directly.
        /// </summary>
        public const string ModalNavigationPage = "ModalNavigationPage";
        /// <summary>
        /// Only GetPageWithPageRoot reads this value. MdPageKeyRoot spells its root as
        /// AppMasterDetailPage instead, so the two roots are different page names.
        /// </summary>
        public const string MasterPage = "MasterPage";
        /// <summary>
        /// NavigateToLogin and NavigateToLoginWithException further down end in this same name,
        /// while the Seafarer login URIs end in LoginSeafarerPage instead.
        /// </summary>
        public const string PageKeyLogin = "LoginPage";
        /// <summary>
        /// PageKeyHome and HomePage hold the same string, and SeafarerPageHome repeats it a third
        /// time. GetPageWithNavigationHomePage reads PageKeyHome, so that is the constant whose
        /// value reaches the helper-built URIs.
        /// </summary>
        public const string PageKeyHome = "HomePage";
        public const string HomePage = "HomePage";
        public const string PageKeyFav = "FavPage";
        public const string PageKeyGeoPos = "GeoPosPage";
        public const string PageDisclaimer = "DisclaimerPage";

        /// <summary>
        /// Two-segment routes: NavigationPage is created first and the named page is placed inside
        /// it.
        /// </summary>
        public const string MdPageKeyFav = "NavigationPage/FavPage";
        /// <summary>
        /// Equal to the result of GetPageFromMasterPage(HomePage), but fixed at compile time rather
        /// than formatted at run time.
        /// </summary>
        public const string MdPageKeyHome = "NavigationPage/HomePage";
        /// <summary>
        /// Nested form of PageKeyMyFleet; GetPageFromMasterPage(PageKeyMyFleet) yields the
        /// identical route string.
        /// </summary>
        public const string MdPageKeyMyFleet = "NavigationPage/MyFleetPage";

        public const string MdPageKeyRoot = "app:///AppMasterDetailPage/NavigationPage/";

        /// <summary>
        /// Popup names are plain single segments like every other route here. Nothing in this class
        /// marks them apart, so how each one is shown follows from how its name is registered.
        /// </summary>
        public const string PopupPageKeyFleet = "FleetPopupPage";

        public const string PopupPageAddNew = "AddNewPopupPage";

        public const string PopupPageSettings = "SettingsPopupPage";

        public const string PopupPageTerms = "TermsPopupPage";
        public const string PopupPageAbout = "AboutPopupPage";
        /// <summary>
        /// Same value as PageDisclaimer, so both constants open the same registered page.
        /// </summary>
        public const string PopupDisclaimer = "DisclaimerPage";

        public const string PopupPageSearchContext = "SearchContextPopupPage";

        public const string PopupPageFeedback = "FeedbackPopupPage";

        public const string PopupCalendar = "CalendarPopupPage";

        /// <summary>
        /// Both Seafarer login URIs below end with this same name, so renaming the page means
        /// editing all three strings together.
        /// </summary>
        public const string SeafarerPageLoginSeafarer = "LoginSeafarerPage";

        public const string ForgotPasswordPage = "ForgotPasswordPage";

        public const string CreatePasswordPage = "CreatePasswordPage";
        public const string SeafarerPageRegisterSeafarer = "RegisterSeafarerPage";

        /// <summary>
        /// Absolute URI, so the login page becomes the only page on the stack and back navigation
        /// cannot return to earlier screens.
        /// </summary>
        public const string SeafarerNavigateToLogin = "app:///NavigationPage/LoginSeafarerPage";
        /// <summary>
        /// Callers append the message text, which Prism reads as the securityMessage navigation
        /// parameter. Text containing '&amp;', '=' or '#' would be split into other parts of the
        /// query unless escaped before appending.
        /// </summary>
        public const string SeafarerNavigateToLoginWithException = "app:///NavigationPage/LoginSeafarerPage?securityMessage=";
        public const string CreateUserAccountPage = "CreateUserAccountPage";

        public const string AccountSettingsPage = "AccountSettingsPage";

        public const string QrCodePage = "QrCodePage";


        public const string SeafarerAppPolicyPage = "SeafarerAppPolicyPage";
        public const string ProfileInformationPage = "ProfileInformationPage";
        public const string EditPPEDetailsPage = "EditPPEDetailsPage";

        public const string CreateAccountVerificationPage = "CreateAccountVerificationPage";
        public const string AvailabilityPage = "AvailabilityPage";

        public const string UploadGuidelines = "UploadGuidelines";
        public const string DocumentUploadStatus = "DocumentUploadStatus";
        public const string TasksDetailsPage = "TasksDetailsPage";
        public const string SeafarerHelpPage = "SeafarerHelpPage";
        public const string CalendarPage = "CalendarPage";
        public const string NewAssignmentPage = "NewAssignmentPage";
        /// <summary>
        /// Routes are matched by the string value, not by the constant name. This field resolves
        /// "SeafarerTravelDetailsPage", and the two safety constants below also carry values that
        /// differ from their field names.
        /// </summary>
        public const string TravelDetailsPage = "SeafarerTravelDetailsPage";
        public const string SafetyConcernPage = "ReportSafetyConcernPage";
        public const string SafetyTitlePage = "SafetyPage";
        public const string PlannedAssignmentsPage = "PlannedAssignmentsPage";
        public const string WebContentPage = "WebContentPage";
        public const string UserTasksDetailPage = "UserTasksDetailPage";
        public const string CampaignDetailsPage = "CampaignDetailsPage";
        public const string ProfileChecklistPage = "ProfileChecklistPage";
        public const string VLoyaltyPage = "VLoyaltyPage";
        public const string ShipMoneyRegistrationPage = "ShipMoneyRegistrationPage";
        public const string VCarePage = "VCarePage";

        /// <summary>
        /// Same string as MdPageKeyHome. Editing one leaves the other pointing at the old route.
        /// </summary>
        public const string SeafarerMdPageHome = "NavigationPage/HomePage";
        /// <summary>
        /// These nest pages that also appear singly further down, such as SeafarerPageYourDetails.
        /// The result is the same page with a NavigationPage above it in the URI.
        /// </summary>
        public const string SeafarerMdPageYourDetails = "NavigationPage/YourDetailsPage";
        public const string SeafarerMdPageServiceHistory = "NavigationPage/ServiceHistoryPage";
        public const string SeafarerMdPageExpiringCerts = "NavigationPage/ExpiringCertsPage";

        public const string SeafarerPagePencilledAssignments = "PencilledAssignmentsPage";
        public const string SeafarerPagePencilledResponse = "PencilledResponsePage";
        public const string SeafarerPageContract = "ContractPage";
        /// <summary>
        /// Same value as AvailabilityPage, so both constants open the same registered page.
        /// </summary>
        public const string SeafarerPageAvailability = "AvailabilityPage";
        public const string SeafarerPageTraining = "TrainingPage";
        public const string SeafarerPageTravel = "TravelPage";
        public const string SeafarerPageCompliance = "CompliancePage";
        public const string SeafarerPageTask = "TaskPage";
        public const string SeafarerPageNote = "NotePage";
        public const string SeafarerPageTaskDocument = "TaskDocumentPage";

        /// <summary>
        /// Third constant holding "HomePage", after PageKeyHome and HomePage, so all three open the
        /// same page.
        /// </summary>
        public const string SeafarerPageHome = "HomePage";
        public const string SeafarerPageYourDetails = "YourDetailsPage";
        public const string SeafarerPageServiceHistory = "ServiceHistoryPage";
        public const string SeafarerPageExpiringCerts = "ExpiringCertsPage";
        public const string SeafarerPageExpiringCertsUpload = "ExpiringCertsUploadPage";
        public const string SeafarerPageUpdateContactDetails = "UpdateContactDetailsPage";

        public const string SeafarerPageDocumentsUploadMetaData = "DocUploadMetaDataPage";
        public const string SeafarerPageDocGuidlinesContainerPage = "DocGuidlinesContainerPage";
        public const string SeafarerPageDocGuidlinesPopUp = "DocGuidlinesPopUp";

        public const string DocumentMetaDataPage = "DocumentMetaDataPage";

        public const string SeafarerPageOfficeModePopUp = "OfficeModePopUp";

        public const string SeafarerPageFeedBackPopUp = "FeedBackPopUp";

        public const string SeafarerPageAppointmentPage = "AppointmentPage";
        public const string SeafarerPageViewMedicalDetailPage = "ViewMedicalDetailsPage";
        /// <summary>
        /// The value has no "Page" suffix, unlike the field name, so the page must be registered
        /// under "ViewContactDetails" exactly for this route to resolve.
        /// </summary>
        public const string SeafarerPageViewContactDetailPage = "ViewContactDetails";

        public const string DataConsentPage = "DataConsentPage";
        public const string TermsAndConditionsPage = "TermsAndConditionsPage";
        public const string PortAgentDetailsPage = "PortAgentDetailsPage";

        public const string UpdateMobileNumberPage = "UpdateMobileNumberPage";
        public const string ChangePhoneVericationPage = "ChangePhoneVericationPage";

        public const string SeaServiceHistoryPage = "SeaServiceHistoryPage";
        public const string VesselDetailsPage = "VesselDetailsPage";
        public const string MyDocumentsPage = "MyDocumentsPage";

        public const string CrewTeamDetailPage = "CrewTeamDetailPage";

        public const string MobileAppMessagePage = "MobileAppMessagePage";

        public const string ContactUsPage = "ContactUsPage";
        public const string ContactMainPage = "ContactMainPage";

        public const string PolicySignPage = "PolicySignPage";
        public const string OpenWebUrlPage = "OpenWebUrlPage";

        public const string AcceptedNextAssignmentDetailPage = "AcceptedNextAssignmentDetailPage";
        public const string SeafarerAvailabilityDateInfoPopup = "AvailabilityDateInfoPopup";

        public const string SeafarerPageDocumentsUploadList = "DocumentsUploadListPage";

        public const string SecurityAndTaxUpdatePage = "SecurityAndTaxUpdatePage";

        public const string ProfilePhotoUploadPage = "ProfilePhotoUploadPage";

        public const string AddEditAirportPage = "AddEditAirportPage";

        public const string MenuContentPage = "MenuContentPage";

        public const string CmsContentDetailsPage = "CmsContentDetailsPage";

        public const string AddEditPlaceOfBirthPage = "AddEditPlaceOfBirthPage";

        public const string AppraisalPage = "AppraisalPage";
        public const string AppraisalDetailsPage = "AppraisalDetailsPage";

        public const string MaritalStatusAddEditPage = "MaritalStatusAddEditPage";

        public const string PhysicalCharacteristicsAddEditPage = "PhysicalCharacteristicsAddEditPage";

        public const string BankAccountListPage = "BankAccountListPage";
        public const string BankAccountDetailsPage = "BankAccountDetailsPage";
        public const string AddEditBankDetailsPage = "AddEditBankDetailsPage";

        public const string AddEditCompanionPage = "AddEditCompanionPage";
        public const string SafetyReportListPage = "SafetyReportListPage";
        public const string SafetyIncidentDetailsPage = "SafetyIncidentDetailsPage";
        public const string ReportSafetyQuestionPage = "ReportSafetyQuestionPage";

        public const string JobFormPage = "JobFormPage";

        public const string SeafarerPageSelectDate = "SelectDatePage";
        public const string SeafarerPageViewPlainText = "ViewPlainTextPage";
        public const string SeafarerPageViewPdf = "ViewPdfPage";
        public const string SeafarerPageViewImage = "ViewImagePage";

        public const string SeafarerPageVerifyMobile = "VerifyMobilePage";
        public const string SeafarerPageVerifyCode = "VerificationCodePage";
        public const string SeafarerPageVerifyEmail = "EnterEmailPage";
        public const string SeafarerPageChangeUsername = "ChangeUsernamePage";
        public const string SeafarerPageChangePassword = "ChangePasswordPage";
        public const string PageKeyCrewDetail = "CrewDetailPage";
        public const string PageKeyCrewSearch = "CrewSerachPage";
        public const string PageKeyCrewlistReliever = "CrewlistRelieverPage";

        public const string PageKeyFinanceDash = "FinanceDashboard";
        public const string PageKeyInvoiceSearch = "InvoiceSearchPage";
        public const string PageKeyFinanceCostsList = "FinanceCostsList";
        public const string PageKeyFinanceTransactionsList = "FinanceTransactionsList";
        public const string PageKeyOrderDetails = "OrderDetailsPage";
        public const string PageKeyOrderSearch = "OrderSearchPage";
        public const string PageKeyOrderDash = "OrderDashboard";
        public const string PageKeyOrderList = "OrderListPage";
        public const string PageKeyOrderMemo = "OrderMemoPage";
        public const string PageKeyOrderAuth = "OrderAuthorisePage";

        public const string PopupPageKeySupplier = "SupplierPopupPage";
        public const string PopupPageKeyPart = "PartPopupPage";
        public const string PopupPageKeyOrderStage = "OrderStagePopupPage";
        public const string PopupPageKeyManufacturer = "ManufacturerPopupPage";

        public const string PageKeyOutstanding = "OutstandingOrdersPage";

        /// <summary>
        /// The value lacks the Popup wording in its field name; only the string itself takes part
        /// in navigation.
        /// </summary>
        public const string PopupPageKeyPurchaseOrderCodes= "PurchaseOrderCodesPage";
        public const string PageKeyVesPosition = "PositionPage";
        public const string PageKeyVesSearch = "SearchPage";
        public const string PageKeyInspectionList = "InspectionListPage";
        public const string PageKeyInspectionFindingList = "InspectionFindingListPage";
        public const string PageKeyInspectionFindingDetail = "InspectionFindingDetailPage";
        public const string PageKeyInspectionFindingAddAction = "InspectionFindingAddActionPage";
        public const string PageKeyInspectionPlannerList = "InspectionPlannerListPage";

        public const string PageKeyVisitLog = "VisitLogPage";
        public const string PageKeyVisitEditor = "VisitEditPage";
        public const string PageKeyCompSearch = "CompanySearchPage";

        public const string PageKeyCertificateList = "CertificateListPage";
        public const string PageKeyCertificateDetail = "CertificateDetailPage";

        public const string PageKeyHazOccList = "HazOccListPage";
        public const string PageKeyHazOccDetail = "HazOccDetailPage";
        public const string PageKeyHazOccRecommendation = "HazOccRecommendationPage";

        public const string PageKeyPlannedMaintenanceList = "PlannedMaintenanceListPage";
        public const string PageKeyPlannedMaintenanceDetail = "PlannedMaintenanceDetailPage";

        public const string PageKeyTravelNewsList = "TravelNewsListPage";
        public const string PageKeyTravelNewsDetail = "TravelNewsDetailPage";

        public const string PageKeyAddTodo = "AddTodo";
        public const string PageKeyViewTodoList = "TodoListPage";
        public const string PageKeyAddMemo = "AddMemo";

        /// <summary>
        /// Absolute URI that resets the stack to LoginPage. The "WithException" form below expects
        /// the message text to be appended after "=".
        /// </summary>
        public const string NavigateToLogin = "app:///NavigationPage/LoginPage";
        public const string NavigateToLoginWithException = "app:///NavigationPage/LoginPage?securityMessage=";

        public const string PageKeyMyFleet = "MyFleetPage";
        /// <summary>
        /// Differs from PageKeyMyFleet only by its trailing "Select", so the two resolve to
        /// separate registrations.
        /// </summary>
        public const string PageKeyMyFleetSelect = "MyFleetPageSelect";

        public const string PageScanner = "Scanner";

        public const string StockCountPage = "StockCountPage";

        public const string NextOfKinDetailsPage = "NextOfKinDetailsPage";
        public const string AddEditNextOfKinDetailPage = "AddEditNextOfKinDetailPage";
        public const string NextOfKinListPage = "NextOfKinListPage";

        public const string DocumentAndCertPage = "DocumentAndCertPage";
        public const string PayslipPage = "PayslipPage";
        public const string PdfViewerPage = "PdfViewerPage";

        public const string ExpenseOverviewPage = "ExpenseOverviewPage";
        public const string AddExpense = "AddExpense";
        public const string ExpenseMainPage = "ExpenseMainPage";
        public const string SchedulePage = "SchedulePage";
        public const string MessageDetailPage = "MessageDetailPage";
        public const string EventDetailPage = "EventDetailPage";
        public const string AlertPopup = "AlertPopup";
        public const string PrepaidPage = "PrepaidPage";

        /// <summary>
        /// Nests the page inside the main navigation page, e.g. "ContactUsPage" gives
        /// "NavigationPage/ContactUsPage".
        /// </summary>
        public static string GetPageFromMasterPage(string pageName)
        {
            // The result is relative, so the navigation page and the named page are pushed on top
            // of whatever is current. String.Format writes a null argument as an empty string, so
            // null or "" gives "NavigationPage/". Passing HomePage gives the same text as
            // MdPageKeyHome.
            return string.Format("{0}/{1}", MainNavigationPage, pageName);
        }

        /// <summary>
        /// With "../", Prism removes the current page before pushing the target, so the target
        /// replaces the current page instead of stacking on it. For example, "SchedulePage" gives
        /// "../SchedulePage".
        /// </summary>
        public static string GetTabPageFromMasterPage(string pageName)
        {
            // A name that already starts with "../" stacks the prefix: "../SchedulePage" gives
            // "../../SchedulePage". That removes two pages before the push instead of one.
            return string.Format("../{0}", pageName);
        }

        /// <summary>
        /// HomePage sits beneath the target, so going back from it lands on home. For example,
        /// "QrCodePage" gives "NavigationPage/HomePage/QrCodePage".
        /// </summary>
        public static string GetPageWithNavigationHomePage(string pageName)
        {
            // All three segments go in one URI, so the pages are created in order within a single
            // navigation. A name that carries its own slashes, such as "A/B", adds further pages
            // after HomePage.
            return string.Format("{0}/{1}/{2}", MainNavigationPage, PageKeyHome, pageName);
        }

        /// <summary>
        /// Replaces the current page with a new navigation page that hosts the target. For example,
        /// "PayslipPage" gives "../NavigationPage/PayslipPage".
        /// </summary>
        public static string GetPageWithNavigationPage(string pageName)
        {
            // Unlike GetPageFromMasterPage, the "../" prefix removes the current page first, so
            // the new navigation page is not left stacked above it. A null name gives
            // "../NavigationPage/".
            return string.Format("../{0}/{1}", MainNavigationPage, pageName);
        }

        /// <summary>
        /// The leading "/" makes this absolute, so the stack is rebuilt from MasterPage. For
        /// example, "PayslipPage" gives "/MasterPage/NavigationPage/PayslipPage". This root differs
        /// from AppMasterDetailPage used by MdPageKeyRoot.
        /// </summary>
        public static string GetPageWithPageRoot(string pageName)
        {
            return string.Format("/{0}/{1}/{2}", MasterPage, MainNavigationPage, pageName);
        }
    }
}
