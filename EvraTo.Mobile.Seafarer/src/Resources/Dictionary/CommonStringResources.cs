/*
 * Holds the user-facing English text for login, emailing of certificates and invoices, calendar
 * reminders, vessel search, favourites and the help screens, so that callers share the same
 * wording. The entries down to CloseText are const, so their values are compiled into the code
 * that uses them; the entries after that are static string fields read at run time. Several
 * entries contain a {0} placeholder for string.Format. Some help entries are fragments whose
 * leading or trailing spaces let them be joined with other text.
 */
namespace EvraTo.Mobile.Seafarer.Resources.Dictionary
{
    public static class CommonStringResources
    {
        public const string LoginAuthenticateFail = "User credentials could not be authenticated";

        public const string LoginNoProfile =
            "You have no security profile setup for this app, contact technical support";

        public const string LoginDialogError = "Login Error";
        /// <summary>
        /// Status texts; the trailing ellipsis marks an operation that is still running.
        /// </summary>
        public const string LoginStatusAuthenticating = "Authenticating...";
        public const string LoginStatusProfileFetch = "Getting profile...";

        public const string EmailCertificateNoticeTitle = "Email Certificate";

        public const string EmailCertificateNoticeText =
            "This will email a copy of the certificate to your email account. Do you wish to continue?";

        public const string CertificateSentNoticeTitle = "Certificate Sent";

        public const string CertificateSentNoticeText =
            "A copy of the certificate has been sent to your email account.";

        /// <summary>
        /// The argument fills {0}; for example, formatting with "Crew" gives "Please find the
        /// certificate requested by the Crew mobile application attached".
        /// </summary>
        public const string EmailCertificateBodyText =
            "Please find the certificate requested by the {0} mobile application attached";

        public const string EmailCertificateSubjectText = "Requested Certificate";

        public const string EmailCertificateErrorText =
            "There was a problem sending the certificate to your email account.";

        public const string EmailInvoiceNoticeTitle = "Email Invoice";

        public const string EmailInvoiceNoticeText =
            "This will email a copy of the invoice to your email account. Do you wish to continue?";

        public const string InvoiceSentNoticeTitle = "Invoice Sent";
        public const string InvoiceSentNoticeText = "A copy of the invoice has been sent to your email account.";

        public const string EmailInvoiceErrorText = "There was a problem sending the invoice to your email account.";
        /// <summary>
        /// Same pattern as the certificate body: the single format argument goes where {0} sits.
        /// </summary>
        public const string EmailInvoiceBodyText = "Please find the invoice requested by the {0} mobile application attached";
        public const string EmailInvoiceSubjectText = "Requested Invoice";

        public const string ReminderAddedTitle = "Reminder Added";
        public const string ReminderRemovedTitle = "Reminder Removed";
        public const string ReminderFailedTitle = "Reminder Failed";
        public const string ReminderAddedText = "A reminder has been added to the calendar.";
        /// <summary>
        /// Plural form of ReminderAddedText for more than one calendar; the removed and failed
        /// texts cover both cases with "calendar(s)".
        /// </summary>
        public const string RemindersAddedText = "A reminder has been added to the chosen calendars.";
        public const string ReminderRemovedText = "The reminder has been removed from the calendar(s).";
        public const string ReminderFailedText = "The reminder could not be added to the calendar(s).";

        public const string ClearanceByShipsStaff = "Clearance by Ship's Staff";

        public const string PrimaryStatusText = "Primary";
        public const string SecondaryStatusText = "Secondary";
        public const string RejectedText = "Rejected";
        public const string AcceptedText = "Accepted";
        public const string OpenText = "Open";
        public const string CloseText = "Close";

        /// <summary>
        /// From here the entries are static fields, not const, so they are evaluated at run time
        /// and can be reassigned; code that needs a compile-time constant, such as a switch case
        /// label, cannot use them.
        /// </summary>
        public static string AppPlatformNotSupported = "Platform is currently not supported";

        /// <summary>
        /// Formatted with a count; for example, 12 gives "Found 12 vessels". Separate texts follow
        /// for the cases where nothing is found or listed.
        /// </summary>
        public static string SearchVesselFoundRecords = "Found {0} vessels";
        public static string SearchVesselFoundNoRecords = "Found no vessels";
        public static string SearchNoVesselsListed = "0 vessels listed";
        public static string SearchNoActiveSession = "No active user session";
        
        /// <summary>
        /// {0} takes the name of the position data source, giving "Source: ..." for the pin.
        /// </summary>
        public static string GeoPosPinDataSource = "Source: {0}";
        
        /// <summary>
        /// {0} takes the vessel, so the message names which vessel has no position data.
        /// </summary>
        public static string DetailsCommonNoPosition = "No position data available for vessel {0}";
        public static string DetailsCommonDlgTitlePosition = "Vessel Position";
        
        public static string VesselFavItemAdded = "Vessel added to favourites";
        public static string VesselFavItemExists = "Vessel already added to favourites";
        
        /// <summary>
        /// Unlike its neighbours, this holds a page name rather than text meant for display.
        /// </summary>
        public static string CampaignDetail = "CampaignDetailsPage";
        
        public static string FavNoGeoPosData = "No position data found for favourite vessels";
        
        public static string NoVesselSelected = "Favourites";

        // ships help
        public const string VshipHelpEmailId = "help@crewportal.example";
        /// <summary>
        /// The web entries are stored without a scheme, as plain display strings.
        /// </summary>
        public const string VshipWeb = "www.crewportal.example";
        public const string SupportVshipWeb = "support.crewportal.example";
        /// <summary>
        /// The phone numbers are display strings, and their spacing differs from entry to entry, so
        /// code comparing or dialling them cannot assume a single format.
        /// </summary>
        public const string IndiaNumber = "+00 0000000001";
        public const string PolandNumber = "+00000000002";
        public const string PhilippinesNumber = "+00000000003";
        public const string RussiaNumber = "+00000000004";
        public const string UkraineNumber = "+00000000005";
        public const string UKNumber = "+00000000006";
        public const string BrazilNumber = "+00000000007";
        public const string LativaNumber = "+00000000008";
        public const string WhatsAppNumber = "+00000 0000009";
        public const string ManagerText = "Manager";
        /// <summary>
        /// These are sentence fragments. The trailing spaces on the prefixes, and the leading
        /// spaces on LiveSupportChat and WhatsAppUsMsg, keep the words apart when the fragments are
        /// joined with ClickHere or a contact value.
        /// </summary>
        public const string EmailUsAtMsg = "You can also email us at ";
        public const string ComingSoonChatMsg = "Coming soon live support chat ";
        public const string ClickHere = "Click here";
        public const string LiveSupportChat = " for live chat Support";
        public const string VisitWebMsg = "Visit our website at ";
        // live chat support
        public const string LiveAgentMsg = "Talk to a live agent for assistance";
        public const string NeedHelp = "Need Help ?";
        public const string RaiseTicketMsg = "Raise ticket here";
        public const string InAppRaiseTicketMsg = "Raise ticket In App here";
        public const string WhatsAppUsMsg = " to send us a WhatsApp message";

    }
}
