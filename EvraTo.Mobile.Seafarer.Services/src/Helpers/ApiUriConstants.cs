using System;

namespace EvraTo.Mobile.Seafarer.Services.Helpers
{
    /// <summary>
    /// Addresses of the REST servers, the header names the services send and the app's client
    /// identity. Every base address comes from one setting, the environment variable SEAFARER_API
    /// (default http://127.0.0.1:5080/), each server under its own path below it.
    /// </summary>
    public static class ApiUriConstants
    {
        public const string ApiSettingName = "SEAFARER_API";
        public const string DefaultApiUri = "http://127.0.0.1:5080/";

        // Header names and the authorisation scheme. The services pass a dictionary
        // { AuthorizationHeader, token } that RestServiceCall turns into "Authorization: Bearer
        // token".
        public const string AuthorizationHeader = "Bearer";
        public const string xApiKey = "x-api-key";
        public const string ApplicationName = "ApplicationName";
        public const string ApplicationVersion = "ApplicationVersion";
        public const string DeviceInfo = "DeviceInfo";
        public const string Ip = "Ip";
        public const string Os = "Os";

        // The app's identity towards the token server and the push, chat and safety services.
        public const string ClientId = "VCrewConnect";
        public const string ApplicationId = ClientId;
        public const string DebugTag = "Seafarer";
        public const string NotificationChannelName = "Seafarer";
        public const string NotificationHubName = "seafarer";

        /// <summary>
        /// Keys and secrets that the first commit does not hold; the servers here take them empty.
        /// </summary>
        public static string ClientSecret { get; private set; } = string.Empty;
        public static string ExpenseApiKey { get; private set; } = string.Empty;
        public static string VLoyaltyApiKey { get; private set; } = string.Empty;
        public static string FreshDeskSecret { get; private set; } = string.Empty;
        public static string ListenConnectionString { get; private set; } = string.Empty;

        /// <summary>
        /// The environment the app runs against; the gangway (runway) address is chosen by it.
        /// </summary>
        public static string CurrentEnvironment { get; private set; }

        public static string WebFrameworkApiBaseUri { get; private set; }
        public static string TokenApiBaseUri { get; private set; }
        public static string DocumentApiBaseUri { get; private set; }
        public static string DocumentAttachmentApiBaseUri { get; private set; }
        public static string ExpenseApiBaseUrl { get; private set; }
        public static string ShipmoneyApiBaseUri { get; private set; }
        public static string ShipsureMaintainerAPIBaseUri { get; private set; }
        public static string VLoyaltyBaseUri { get; private set; }
        public static string DevsSharedApiBaseUri { get; private set; }
        public static string UserConsentServiceApiBaseUri { get; private set; }
        public static string ComplianceApiBaseUri { get; private set; }
        public static string MarineClientBaseUri { get; private set; }
        public static string SSMarineBaseUri { get; private set; }
        public static string SSMarineOfficeBaseUri { get; private set; }
        public static string CmsBaseUri { get; private set; }
        public static string HelpdeskSyncBaseUri { get; private set; }
        public static string PolicySignURL { get; private set; }
        public static string FreshDeskBaseUrl { get; private set; }

        static ApiUriConstants()
        {
            InitiatizeApplicationConstants();
        }

        /// <summary>
        /// Sets every address from SEAFARER_API. Call it again after changing the setting.
        /// </summary>
        public static void InitiatizeApplicationConstants()
        {
            string api = Environment.GetEnvironmentVariable(ApiSettingName);
            if (string.IsNullOrWhiteSpace(api))
            {
                api = DefaultApiUri;
            }
            if (!api.EndsWith("/"))
            {
                api += "/";
            }

            CurrentEnvironment = AppEnvironment.Development.ToString();
            WebFrameworkApiBaseUri = api + "wf/";
            TokenApiBaseUri = api + "token/";
            DocumentApiBaseUri = api + "doc/";
            DocumentAttachmentApiBaseUri = api + "docatt/";
            ExpenseApiBaseUrl = api + "exp/";
            ShipmoneyApiBaseUri = api + "shipmoney/";
            ShipsureMaintainerAPIBaseUri = api + "maint/";
            VLoyaltyBaseUri = api + "vloyalty/";
            DevsSharedApiBaseUri = api + "devshared/";
            UserConsentServiceApiBaseUri = api + "consent/";
            ComplianceApiBaseUri = api + "compliance/";
            MarineClientBaseUri = api + "marine/";
            SSMarineBaseUri = api + "ssmarine/";
            SSMarineOfficeBaseUri = api + "ssmarineoffice/";
            CmsBaseUri = api + "cms/";
            HelpdeskSyncBaseUri = api + "helpdesk/";
            PolicySignURL = api + "policysign/";
            FreshDeskBaseUrl = api + "freshdesk";
        }
    }
}
