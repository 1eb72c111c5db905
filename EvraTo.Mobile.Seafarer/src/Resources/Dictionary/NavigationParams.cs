/*
 * Defines the string keys that name the parameters passed between pages, grouped by feature:
 * orders, certificates, inspections, finance, assignments, documents, expenses and next of kin.
 * Sender and receiver match only on the key's string value. Each value must therefore stay the
 * same for both sides and stay distinct from every other key that travels in the same parameter
 * set. Most keys are const, but a scattered set are static fields, which are read at run time and
 * can be reassigned.
 */
namespace EvraTo.Mobile.Seafarer.Resources.Dictionary
{
    public static class NavigationParams
    {
        public const string AddVisitResponse = "addvisitResponse";

        /// <summary>
        /// The value "securityMessage" does not match the field name, so a search for the string
        /// will not find the field.
        /// </summary>
        public const string SecurityException = "securityMessage";

        public const string ModuleRefresh = "appModuleRefresh";

        public const string ModalClose = "appModalClose";

        public const string PageDataRefetch = "appPageDataRefetch";

        /// <summary>
        /// The two popup keys have their own values, separate from NavContextVessel, so a popup
        /// context and a page context can each carry a vessel in one parameter set without
        /// overwriting each other.
        /// </summary>
        public const string NavContextVessel = "navVessel";
        public const string NavContextPopupVessel = "navPopupVessel";
        public const string NavContextPopupAddAction = "navPopupAddActions";

        public const string OrderId = "orderId";
        public const string OrderStage = "orderStage";
        public const string OrderStatusId = "orderStatusId";
        public const string PartId = "partId";
        public const string OrderHistoryId = "orderHistoryId";
        public const string SupplierId = "supplierId";
        public const string ManufacturerId = "manufacturerId";

        public const string NavContextSeafarer = "navSeafarer";
        public const string NavContextCrewSearch = "navCrewSearch";

        public const string GeoPosRequest = "goeposRequest";

        public const string CertificateId = "certificateId";
        public const string CertificateStatus = "certificateStatus";

        public const string HazOccId = "hazOccId";
        public const string HazOccFilter = "hazOccFilter";
        public const string HazOccRecommendation = "hazOccRecommendation";

        public const string InspectionId = "inspectionId";
        public const string InspectionType = "inspectionType";
        public const string InspectionFindingId = "inspectionFindingId";
        public const string InspectionStatus = "inspectionStatus";
        public const string InspectionItemHolder = "inspectionItemHolder";

        public const string PlannedMaintenanceCategory = "plannedMaintenanceCategory";
        public const string PlannedMaintenanceId = "plannedMaintenanceId";

        public const string FinanceBudgetItems = "financeBudgetItems";
        public const string FinanceBudgetItem = "financeBudgetItem";
        public const string FinanceReportStartDateTime = "financeReportStartDateTime";
        public const string FinanceReportEndDateTime = "financeReportEndDateTime";
        public const string FinanceBudgetLevel = "financeBudgetLevel";
        /// <summary>
        /// These two values drop the finance prefix and use just "companyId" and "reportId". Any
        /// other key with the same string in the same parameter set would clash with them.
        /// </summary>
        public const string FinanceCompanyId = "companyId";
        public const string FinanceReportId = "reportId";
        public const string FinanceCurrency = "financeCurrency";
        public const string FinancePeriodSummary = "financePeriodSummary";

        public const string TravelNewsItemId = "travelNewsItemId";

        public const string TodoId = "todoId";
        public const string AddTodo = "addTodo";

        public const string LoginAutomatically = "loginAutomatically";
        public const string LoginAutomaticallyUsername = "loginAutomaticallyUsername";
        public const string LoginAutomaticallyPassword = "loginAutomaticallyPassword";

        public const string DisclaimerId = "disclaimerId";
        public const string DisclaimerAccept = "disclaimerAccept";
        public const string DisclaimerVersionNumber = "disclaimerVersionNumber";

        public const string MyFleetFleetSummary = "myFleetFleetSummary";
        public const string MyFleetSelectonly ="myFleetSelectonly";
        public const string VersionNumber ="versionNumber";
        public const string Reference ="reference";

        public const string SelectDateTitle = "selectDateTitle";
        public const string SelectDateParameter = "selectDateParameter";
        public const string SelectDateCurrentDate = "selectDateCurrentDate";
        public const string SelectDateDateToReturn = "selectDateDateToReturn";

        /// <summary>
        /// The value matches the field name exactly, unlike most earlier keys, whose values are
        /// lower camelCase.
        /// </summary>
        public const string IsMobileInAppMessageReaded = "IsMobileInAppMessageReaded";
        
        /// <summary>
        /// Static and const keys are mixed from here on. The static ones cannot be used where a
        /// compile-time constant is required, such as switch case labels or attribute arguments.
        /// </summary>
        public static string Status = "status";
        public static string NotificationMessage = "NotificationMessage";
        public const string ViewPlainTextTitle = "viewPlainTextTitle";
        public const string ViewPlainTextContent = "viewPlainTextContent";
        public const string ViewPdfTitle = "viewPdfTitle";
        public const string ViewPdfFileName = "viewPdfFileName";
        public const string PageToLoad = "pageToLoad";
        public static string ServiceId = "ServiceId";
        public static string EventDetail = "EventDetail";
        public static string TravelTask = "TravelTask";
        public static string PageTitle = "PageTitle";
        public static string TravelTaskId = "TravelTaskId";
        public static string SetId = "SetId";

        public static string CheckUpdate = "CheckUpdate";
        public static string AcceptedAppointments = "AcceptedAppointments";
        
        public static string MissingScan = "MissingScan";

        public static string OnCompletePageParameters = "OnCompletePageParameters";
        public static string OnCompletePage = "OnCompletePage";

        public const string PencilledAssignment = "pencilledAssignment";
        public const string PencilledResponse = "pencilledResponse";
        public const string PencilledAssignmentAccepted = "pencilledAssignmentAccepted";
        public const string PencilledAssignmentRejected = "pencilledAssignmentRejected";

        public const string TasksResponse = "tasksResponse";

        public const string DocumentInfoResponse = "documentInfoResponse";
        /// <summary>
        /// The value "DocumentFilterUpdate" differs from the field name, and DocumentFilter further
        /// down is a separate key with the value "DocumentFilter".
        /// </summary>
        public static string DocumentFilterChanged = "DocumentFilterUpdate";
        public static string DocumentAdded = "DocumentAdded";

        public const string RefreshAvailability = "refreshAvailability";

        public const string RefreshAirport = "RefreshAirport";

        public const string MobileAppMessageResponse = "mobileAppMessageResponse";

        public const string SelectedLocation = "selectedLocation";
        public const string StockCountIndex = "stockCountIndex";
        public const string ScannedItem = "scannedItem";

        public const string UserDidSelect = "userDidSelect";
        public const string SelectedDate = "selectedDate";

        // Expense
        public const string ExpenseHeader = "ExpenseHeader";
        public const string ExpenseItem = "ExpenseItem";
        public static string TaskId = "TaskId";

        // Next of Kin (NOK)
        public const string NokId = "NextOfKinId";
        public const string NextOfKinList = "NextOfKinList";
        public const string NextOfKinDetail = "NextOfKinDetail";
        public const string IsPrimaryAlreadyExist = "IsPrimaryAlreadyExist";
        public const string ShouldRefreshNOKList = "ShouldRefreshNOKList";
        public const string ShouldRefreshNOKDetail = "ShouldRefreshNOKDetail";

        /// <summary>
        /// This general key has a value distinct from the next-of-kin refresh keys above, so
        /// setting one does not satisfy a check for another.
        /// </summary>
        public const string ShouldRefresh = "ShouldRefresh";
        public const string ShowTicketRaiseSection = "ShowTicketRaiseSection";

        public const string Url = "Url";
        public const string CrewCurrentStatus = "CrewCurrentStatus";

        /// <summary>
        /// The value drops the "Enable" prefix of the field name.
        /// </summary>
        public const string EnableEditAvailabilityDate = "EditAvailabilityDate";

        public const string AvailabilityResponse = "AvailabilityResponse";

        // Next assignment
        public const string AcceptedNextAssignment = "AcceptedNextAssignment";

        public const string AcceptedNextAssignmentDetailPageTitle = "AcceptedNextAssignmentDetailPageTitle";

        public const string FetchAcceptedNextAssignment = "FetchAcceptedNextAssignment";

        public const string RefreshPencilledAssignments = "RefreshPencilledAssignments";

        public const string CrewCountry = "CrewCountry";

        public const string DocumentFilter = "DocumentFilter";

        public const string Document = "Document";
        //Pdf Viewer 
        public const string PdfFilePath = "PdfFilePath";
    }
}
