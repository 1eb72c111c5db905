/*
 * Starts the Prism application and enforces its session rules. RegisterTypes maps navigation names
 * to pages and view models and registers the services, one instance each. OnInitialized saves the
 * shipped colours, subscribes to push messages and sends the user to the home page or the login
 * page; NotificationAction turns a message's JSON data into a path under the home page. Office
 * mode is an idle timeout shared through the static stopWatch and OfficeModeVal: OnSleep restarts
 * the watch, IsTimeElapsed reloads the setting at start-up and on resume, and OfficeMode ends the
 * session and shows the login page once a minute has passed. OnStart applies client branding
 * through IntitializeClientBranding, which falls back to the colours saved in OnInitialized, then
 * starts App Center.
 */
using EvraTo.Mobile.Seafarer;
using System;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Utility;
using EvraTo.Mobile.Seafarer.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using Key = EvraTo.Mobile.Seafarer.Services.Helpers.Key;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Services.Services;
using System.Diagnostics;
using EvraTo.Mobile.Seafarer.ViewModels;
using System.Net;
using System.Net.Security;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Prism.Unity.PrismApplication
    {
        /// <summary>
        /// Navigation target shared by OnInitialized, NotificationAction and OfficeMode; each
        /// assigns it before use, so it carries nothing from one call to the next.
        /// </summary>
        string _startPage;
        string _emailId;
        /// <summary>
        /// Set by Init and invoked by Exit; it stays null until Init runs.
        /// </summary>
        private static System.Action ExitAction { get; set; }
        /// <summary>
        /// Cached office-mode setting: ShowOfficerMode and OnSleep refresh it from ISettingService
        /// and OfficeMode reads it. It is false until the first refresh, so no session can end
        /// before then.
        /// </summary>
        public static bool OfficeModeVal = false;
        public const int defaultTimespan = 1;
        /// <summary>
        /// Application.Properties key that marks the app as disabled; IsDisabled checks only
        /// whether the key exists.
        /// </summary>
        private const string DisabledPropertyKey = "AppStatus";
        public static bool IsDisabled
        {
            get
            {
                // Becomes true once DisableIfCompromised(true) stores the key; nothing in this
                // class removes it.
                return Current.Properties.ContainsKey(DisabledPropertyKey);
            }
        }

        /// <summary>
        /// True while a user is signed in, that is while the session's "vsid" setting is stored.
        /// </summary>
        public static bool IsLoggedIn => ((App)Current).Container.Resolve<ISettingService>().GetSetting("vsid").Result != null;

        public static string AppVersion
        { 
            get
            { 
                // Development packages prefix the version with the current API environment name.
                var version = IsDevelopmentPackage ? ApiUriConstants.CurrentEnvironment : string.Empty;
                return  version + DependencyService.Get<IAppVersion>().Version;
            } 
        }

        public static bool IsDevelopmentPackage
        {
            get
            {
                // DependencyService supplies the platform's package name, and the property is true
                // for exactly the four names listed, compared case-sensitively.
                var packageName = DependencyService.Get<IPackageName>().PackageName;
                return packageName == "com.Seafarers.Android.dev"
                || packageName == "com.Seafarers.iOS.dev"
                    || packageName == "com.Seafarers.Android"
                    || packageName == "com.Seafarers.iOS";
            }
        }

        public App(IPlatformInitializer initializer)
            : base(initializer)
        {
            // Turns on the Xamarin.Forms experimental flags so XAML can use RadioButton, shapes,
            // brushes and Expander.
            Device.SetFlags(new[] { "RadioButton_Experimental", "Shapes_Experimental", "Brush_Experimental", "Expander_Experimental" });
        }

        /// <summary>
        /// The app's pages under the names it navigates to, and its services, one instance each
        /// (the session token, settings store and app settings are shared). The Android head
        /// registers the platform services (AndroidInitializer).
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Pages, each under its class name with its view model
            containerRegistry.RegisterForNavigation<NavigationPage>();
            // The two-type RegisterForNavigation uses the view's class name as its key, so
            // "HomePage" and the other strings passed to NavigateAsync must match these class
            // names exactly.
            containerRegistry.RegisterForNavigation<MasterPage, MasterPageViewModel>();
            containerRegistry.RegisterForNavigation<AcceptedNextAssignmentDetailPage, AcceptedNextAssignmentDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<AccountSettingsPage, AccountSettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<AddEditAirportPage, AddEditAirportPageViewModel>();
            containerRegistry.RegisterForNavigation<AddEditBankDetailsPage, AddEditBankDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<AddEditCompanionPage, AddEditCompanionPageViewModel>();
            containerRegistry.RegisterForNavigation<AddEditPlaceOfBirthPage, AddEditPlaceOfBirthPageViewModel>();
            containerRegistry.RegisterForNavigation<AddExpense, AddExpenseViewModel>();
            containerRegistry.RegisterForNavigation<AppointmentPage, AppointmentPageViewModel>();
            containerRegistry.RegisterForNavigation<AppraisalPage, AppraisalPageViewModel>();
            containerRegistry.RegisterForNavigation<AppraisalDetailsPage, AppraisalDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<AvailabilityPage, AvailabilityPageViewModel>();
            containerRegistry.RegisterForNavigation<BankAccountDetailsPage, BankAccountDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<BankAccountListPage, BankAccountListPageViewModel>();
            containerRegistry.RegisterForNavigation<CalendarPage, CalendarPageViewModel>();
            containerRegistry.RegisterForNavigation<ChangePasswordPage, ChangePasswordPageViewModel>();
            containerRegistry.RegisterForNavigation<ChangePhoneVericationPage, ChangePhoneVericationPageViewModel>();
            containerRegistry.RegisterForNavigation<CmsContentDetailsPage, CmsContentDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<ContactMainPage, ContactMainPageViewModel>();
            containerRegistry.RegisterForNavigation<CreateAccountVerificationPage, CreateAccountVerificationPageViewModel>();
            containerRegistry.RegisterForNavigation<CreatePasswordPage, CreatePasswordPageViewModel>();
            containerRegistry.RegisterForNavigation<CreateUserAccountPage, CreateUserAccountPageViewModel>();
            containerRegistry.RegisterForNavigation<CrewTeamDetailPage, CrewTeamDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<DataConsentPage, DataConsentPageViewModel>();
            containerRegistry.RegisterForNavigation<DocGuidlinesContainerPage, DocGuidlinesContainerPageViewModel>();
            containerRegistry.RegisterForNavigation<DocUploadListPage, DocUploadListPageViewModel>();
            containerRegistry.RegisterForNavigation<DocUploadMetaDataPage, DocUploadMetaDataPageViewModel>();
            containerRegistry.RegisterForNavigation<DocumentAndCertPage, DocumentAndCertPageViewModel>();
            containerRegistry.RegisterForNavigation<DocumentMetaDataPage, DocumentMetaDataPageViewModel>();
            containerRegistry.RegisterForNavigation<EditPPEDetailsPage, EditPPEDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<EnterEmailPage, EnterEmailPageViewModel>();
            containerRegistry.RegisterForNavigation<EventDetailPage, EventDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<ExpenseOverviewPage, ExpenseOverviewPageViewModel>();
            containerRegistry.RegisterForNavigation<ExpiringCertsUploadPage, ExpiringCertsUploadPageViewModel>();
            containerRegistry.RegisterForNavigation<ForgotPasswordPage, ForgotPasswordPageViewModel>();
            containerRegistry.RegisterForNavigation<HomePage, HomePageViewModel>();
            containerRegistry.RegisterForNavigation<JobFormPage, JobFormPageViewModel>();
            containerRegistry.RegisterForNavigation<LoginSeafarerPage, LoginSeafarerPageViewModel>();
            containerRegistry.RegisterForNavigation<MaritalStatusAddEditPage, MaritalStatusAddEditPageViewModel>();
            containerRegistry.RegisterForNavigation<MenuContentPage, MenuContentPageViewModel>();
            containerRegistry.RegisterForNavigation<MessageDetailPage, MessageDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<MobileAppMessagePage, MobileAppMessagePageViewModel>();
            containerRegistry.RegisterForNavigation<MyDocumentsPage, MyDocumentsPageViewModel>();
            containerRegistry.RegisterForNavigation<NewAssignmentPage, NewAssignmentPageViewModel>();
            containerRegistry.RegisterForNavigation<NextOfKinDetailsPage, NextOfKinDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<NextOfKinListPage, NextOfKinListPageViewModel>();
            containerRegistry.RegisterForNavigation<OpenWebUrlPage, OpenWebUrlPageViewModel>();
            containerRegistry.RegisterForNavigation<PayslipPage, PayslipPageViewModel>();
            containerRegistry.RegisterForNavigation<PdfViewerPage, PdfViewerPageViewModel>();
            containerRegistry.RegisterForNavigation<PhysicalCharacteristicsAddEditPage, PhysicalCharacteristicsAddEditPageViewModel>();
            containerRegistry.RegisterForNavigation<PlannedAssignmentsPage, PlannedAssignmentsPageViewModel>();
            containerRegistry.RegisterForNavigation<PolicySignPage, PolicySignPageViewModel>();
            containerRegistry.RegisterForNavigation<PortAgentDetailsPage, PortAgentDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<PrepaidPage, PrepaidPageViewModel>();
            containerRegistry.RegisterForNavigation<ProfileChecklistPage, ProfileChecklistPageViewModel>();
            containerRegistry.RegisterForNavigation<ProfileInformationPage, ProfileInformationPageViewModel>();
            containerRegistry.RegisterForNavigation<ProfilePhotoUploadPage, ProfilePhotoUploadPageViewModel>();
            containerRegistry.RegisterForNavigation<QrCodePage, QrCodePageViewModel>();
            containerRegistry.RegisterForNavigation<ReportSafetyConcernPage, ReportSafetyConcernPageViewModel>();
            containerRegistry.RegisterForNavigation<ReportSafetyQuestionPage, ReportSafetyQuestionPageViewModel>();
            containerRegistry.RegisterForNavigation<SafetyIncidentDetailsPage, SafetyIncidentDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<SafetyPage, SafetyPageViewModel>();
            containerRegistry.RegisterForNavigation<SafetyReportListPage, SafetyReportListPageViewModel>();
            containerRegistry.RegisterForNavigation<SchedulePage, SchedulePageViewModel>();
            containerRegistry.RegisterForNavigation<SeaServiceHistoryPage, SeaServiceHistoryPageViewModel>();
            containerRegistry.RegisterForNavigation<SeafarerAppPolicyPage, SeafarerAppPolicyPageViewModel>();
            containerRegistry.RegisterForNavigation<SeafarerHelpPage, SeafarerHelpPageViewModel>();
            containerRegistry.RegisterForNavigation<SeafarerTravelDetailsPage, SeafarerTravelDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<SecurityAndTaxUpdatePage, SecurityAndTaxUpdatePageViewModel>();
            containerRegistry.RegisterForNavigation<ShipMoneyRegistrationPage, ShipMoneyRegistrationPageViewModel>();
            containerRegistry.RegisterForNavigation<TasksDetailsPage, TasksDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<UpdateContactDetailsPage, UpdateContactDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<UpdateMobileNumberPage, UpdateMobileNumberPageViewModel>();
            containerRegistry.RegisterForNavigation<VCarePage, VCarePageViewModel>();
            containerRegistry.RegisterForNavigation<VLoyaltyPage, VLoyaltyPageViewModel>();
            containerRegistry.RegisterForNavigation<VerificationCodePage, VerificationCodePageViewModel>();
            containerRegistry.RegisterForNavigation<VesselDetailsPage, VesselDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<ViewMedicalDetailsPage, ViewMedicalDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<WebContentPage, WebContentPageViewModel>();
            // View models whose names break the XPage -> XPageViewModel rule
            containerRegistry.RegisterForNavigation<ExpenseMainPage, ExpenseMainViewModel>();
            containerRegistry.RegisterForNavigation<ContactUsPage, ContactUsViewModel>();
            containerRegistry.RegisterForNavigation<TermsAndConditionsPage, TermsConditionsViewModel>();
            containerRegistry.RegisterForNavigation<CampaignDetailsPage, CampaignDetailsViewModel>();
            containerRegistry.RegisterForNavigation<UserTasksDetailPage, UserTaskDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<ViewContactDetails, ViewContactDetailsPageViewModel>();
            // Pages the code navigates to under another name
            containerRegistry.RegisterForNavigation<AddEditNOKDetailPage, AddEditNOKDetailPageViewModel>(PageLibrary.AddEditNextOfKinDetailPage);
            containerRegistry.RegisterForNavigation<DocUploadStatusPage, DocUploadStatusPageViewModel>(PageLibrary.DocumentUploadStatus);
            // Pages with no view model of their own
            containerRegistry.RegisterForNavigation<DocumentsAttachmentListPage>();
            containerRegistry.RegisterForNavigation<MedicalListPage>();
            containerRegistry.RegisterForNavigation<MobilizationGuidancePage>();
            // Popups (their view models live outside the Views -> ViewModels naming rule)
            containerRegistry.RegisterForNavigation<OfficeModePopUp, OfficeModePopUpViewModel>();
            containerRegistry.RegisterForNavigation<FeedBackPopUp, FeedBackPopUpViewModel>();
            containerRegistry.RegisterForNavigation<DocGuidlinesPopUp, DocGuidlinesPopUpViewModel>();

            // Services
            containerRegistry.RegisterSingleton<IDbConnection, DbConnection>();
            containerRegistry.RegisterSingleton<ISettingService, SettingService>();
            containerRegistry.RegisterSingleton<ISecurityService, SecurityService>();
            containerRegistry.RegisterSingleton<ICrewService, CrewService>();
            containerRegistry.RegisterSingleton<ICrewingService, CrewingService>();
            containerRegistry.RegisterSingleton<IContentService, ContentService>();
            containerRegistry.RegisterSingleton<IDocumentService, DocumentService>();
            containerRegistry.RegisterSingleton<IExpenseService, ExpenseService>();
            containerRegistry.RegisterSingleton<ILanguageService, LanguageService>();
            containerRegistry.RegisterSingleton<INotificationService, NotificationService>();
            containerRegistry.RegisterSingleton<IScheduleService, ScheduleService>();
            containerRegistry.RegisterSingleton<ITaskService, TaskService>();
            containerRegistry.RegisterSingleton<ITravelService, TravelService>();
            containerRegistry.RegisterSingleton<ICryptoService, CryptoService>();
            containerRegistry.RegisterSingleton<IAppSettings, AppSettings>();
            containerRegistry.RegisterSingleton<IExceptionService, ExceptionService>();
        }

        protected  override async void OnInitialized()
        {
            // Loads App.xaml, which defines the Original* colour resources read below; those reads
            // fail if they run before it.
            InitializeComponent();
            // The shipped palette is saved before any client branding overwrites the live
            // resources, so IntitializeClientBranding can restore it when no client company is
            // stored. The casts throw if a key is missing or is not a Color.
            AppProperties.SetAppProperty(Key.ClientPrimaryColor, ((Color)Xamarin.Forms.Application.Current?.Resources["OriginalPrimaryColor"]).ToHex());
            AppProperties.SetAppProperty(Key.ClientPrimaryColorDark, ((Color)Xamarin.Forms.Application.Current?.Resources["OriginalPrimaryColorDark"]).ToHex());
            AppProperties.SetAppProperty(Key.ClientPrimaryColorLight, ((Color)Xamarin.Forms.Application.Current?.Resources["OriginalPrimaryColorLight"]).ToHex());

            AppProperties.SetAppProperty(Key.ClientSecondaryColor, ((Color)Xamarin.Forms.Application.Current?.Resources["OriginalSecondaryColor"]).ToHex());
            AppProperties.SetAppProperty(Key.ClientSecondaryColorDark, ((Color)Xamarin.Forms.Application.Current?.Resources["OriginalSecondaryColorDark"]).ToHex());
            AppProperties.SetAppProperty(Key.ClientSecondaryColorLight, ((Color)Xamarin.Forms.Application.Current?.Resources["OriginalSecondaryColorLight"]).ToHex());

            // Sets a process-wide callback for connections managed by ServicePointManager. A
            // server certificate is accepted only when validation reports SslPolicyErrors.None, so
            // a name mismatch or a chain error rejects the connection.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            // This settings instance is also captured by the message handler below and used on
            // every notification.
            ISettingService setting = Container.Resolve<ISettingService>();
            // Result blocks until the stored "vsid" setting is read; a null value means there is
            // no signed-in user.
            var user = setting.GetSetting("vsid").Result;
           
            // RegisterTypes has no mapping for this interface, so the platform head must register
            // it; otherwise Resolve throws here and start-up stops.
            INotificationManager notificationManger = Container.Resolve<INotificationManager>();
            #region Recieve Messages
            // Unsubscribing first keeps a single handler when OnInitialized runs again, so one
            // notification does not navigate twice.
            MessagingCenter.Instance.Unsubscribe<INotificationManager, NotificationMessage>(this, "MessageRecieved");

            // The message name must match the sender's string exactly, spelling included. The
            // handler runs for each message from any INotificationManager.
            MessagingCenter.Instance.Subscribe<INotificationManager, NotificationMessage>(this, "MessageRecieved", async (sender, arg) =>
              {
                  // The user is read again on each message, so notifications that arrive after
                  // sign-out are ignored.
                  var curuser = setting.GetSetting("vsid").Result;
                  if (!Equals(curuser, null))
                      await NotificationAction(sender, arg);
              });
            #endregion
            #region Auto Route To Appropriate Page
            // Equals(user, null) is the static object.Equals, so only a null setting means no
            // user; an empty stored string still counts as a signed-in user.
            if (!Equals(user, null))
            {
                  // When idle time has already ended the session, that path has handled navigation
                  // and start-up navigation is skipped.
                  bool IsTimeElapsedVar = await IsTimeElapsed();
                if (IsTimeElapsedVar)
                	return;
                else
                    _startPage = PageLibrary.GetPageWithPageRoot("HomePage");
            }
            else
            {
                // Without a user the login page is wrapped in a NavigationPage so it gets its own
                // navigation stack.
                _startPage = "NavigationPage/LoginSeafarerPage";   
            }
            #endregion
            // Reached when no user is stored, or when the idle check did not end the session.
            await NavigationService.NavigateAsync(_startPage);
        }





        /// <summary>
        /// Builds a route and parameters from a push message and navigates there. Data
        /// {"Action":"TasksDetailsPage","Id":" 12 "} gives the home root plus "/TasksDetailsPage",
        /// with NotificationMessage and Id "12". Data {"Action":"UserTasksDetailPage","Id":"3,4"}
        /// gives the home root alone. Data without an Action gives the home root plus
        /// "/MobileAppMessagePage".
        /// </summary>
        public async Task NotificationAction(INotificationManager sender, NotificationMessage arg)
        {
            NotificationMessage notificationMsg = arg;
            // Data is expected to be a flat JSON object of string values; other shapes make
            // DeserializeObject throw.
            var data = JsonConvert.DeserializeObject<Dictionary<string, string>>(notificationMsg.Data);
            var param = new NavigationParameters();
            // Exactly one of the branches below sets path, or it is left empty.
            var path = string.Empty;
            var Id = string.Empty;
            // Every notification route is built under the home page, so back navigation returns
            // there.
            _startPage = PageLibrary.GetPageWithPageRoot("HomePage");
            // Keys are compared case-sensitively, since the dictionary uses the default string
            // comparer, so "action" is not found.
            if (data.ContainsKey("Action"))
            {
                var pageName = data["Action"];
                // The whole message is passed under NavigationParams.NotificationMessage, whether
                // or not an Id follows.
                param.Add(NavigationParams.NotificationMessage, notificationMsg);
                 if (data.ContainsKey("Id"))
                {
                    // After Trim, an Id of " 12 " is passed as "12", and an all-space Id becomes
                    // empty and so produces no path below.
                    Id = data["Id"].Trim();
                    param.Add("Id", Id);
                }
                if(data.ContainsKey("Description"))
                {
                    // Description is passed unchanged and has no effect on the path.
                    param.Add("Description", data["Description"]);
                }

                // With an Action but no usable Id, path stays empty.
                if (pageName.IsNotNullOrWhiteSpace() && Id.IsNotNullOrWhiteSpace())
                {
                    // A comma-separated Id refers to several items; for UserTasksDetailPage the
                    // app then stays on the home page instead of opening one detail page.
                    if (Id.Split(',').Length > 1)
                    {
                        // Only this page name falls back to the home root; any other page receives
                        // the comma-separated Id as it is, for example "3,4".
                        if (pageName == "UserTasksDetailPage")
                            path = _startPage;
                        else
                            path = _startPage + "/" + pageName;
                    }
                    else
                        path = _startPage + "/" + pageName;
                }

            }
            else
            {
                // Messages without an Action add no navigation parameters; only the reload flag
                // below is set.
                path = _startPage + "/MobileAppMessagePage";
            }



            // Set before navigating so the target page can tell it should reload its data.
            AppProperties.SetAppProperty(Key.IsReloadScreen,true);
            await NavigationService.NavigateAsync(path, param);
        }

        /// <summary>
        /// Reads the stored client company, applies its branding, then starts App Center. The
        /// fallback branch of IntitializeClientBranding reads the colours that OnInitialized stores
        /// before its first await.
        /// </summary>
        protected override void OnStart()
        {
            ISettingService setting = null;
            setting = Container.Resolve<ISettingService>();
            // Result blocks until the client company is loaded; a null task or result falls back
            // to the shipped palette.
            ClientCompany ClientBrandInfo = setting.GetClientCompany()?.Result;
            IntitializeClientBranding(ClientBrandInfo);
                       
            StartAppCenterServicesBasedOnPackageName();
        }

        private void NotificationManger_NotificationAction(object sender, string e)
        {
        }

        /// <summary>
        /// As an async void override, it is not awaited by the platform, so the watch restarts
        /// whenever the settings read finishes. With office mode on, sleeping and resuming 90
        /// seconds later gives Elapsed of 1.5 minutes, and OfficeMode ends the session; with office
        /// mode off the watch is left untouched.
        /// </summary>
        protected override async void OnSleep()
        {
            ISettingService setting = null;
            setting = Container.Resolve<ISettingService>();

            // A missing office-mode setting counts as office mode off.
            var OfficeModeSettings = await setting.GetOfficeModeSettingUser();
            if (OfficeModeSettings == null)
            {
                OfficeModeVal = false;
            }
            else
            {
                OfficeModeVal = OfficeModeSettings.OfficeModeValue;
            }          

            if (OfficeModeVal == true)
            {
                // The idle timer restarts when the app goes to the background, so OfficeMode
                // measures time spent away.
                ResetStopWatch();
            }           
        }

        /// <summary>
        /// The result is not used; what matters is what IsTimeElapsed does, which can end the
        /// session, show the login page and restart the idle watch.
        /// </summary>
        protected override async void OnResume()
        {
           var isTimeElapsed = await IsTimeElapsed();

           

        }
        
        /// <summary>
        /// Applies a client's primary colour and its derived shades, or, for a null company,
        /// restores all six colours from AppProperties. A company whose primary colour is empty or
        /// whitespace changes nothing, and the current resources stay.
        /// </summary>
        public static void IntitializeClientBranding(ClientCompany ClientBrandInfo)
        {
            if(ClientBrandInfo != null)
            {
                if (ClientBrandInfo.ClientPrimaryColor.IsNotNullOrWhiteSpace())
                {
                    // Only the primary family is rebranded from client data; secondary colours
                    // keep whatever is already in the resources.
                    Xamarin.Forms.Application.Current.Resources["PrimaryColor"] = Color.FromHex(ClientBrandInfo.ClientPrimaryColor);
                    var color = Color.FromHex(ClientBrandInfo.ClientPrimaryColor);
                    // Dark and light shades are derived from the client colour's luminosity: at
                    // luminosity 0.5, dark is 0.4 (minus 20%) and light is 0.65 (plus 30%).
                    Color DarkColor = color.WithLuminosity(color.Luminosity - (color.Luminosity * .2));
                    Color LightLightColor = color.WithLuminosity(color.Luminosity + (color.Luminosity * .3));
                    // The round trip through ToHex stores the shades as plain RGBA hex values.
                    Xamarin.Forms.Application.Current.Resources["PrimaryColorDark"] = Color.FromHex(DarkColor.ToHex());
                    Xamarin.Forms.Application.Current.Resources["PrimaryColorLight"] = Color.FromHex(LightLightColor.ToHex());
                }
            }
            else
            {
                // With no client company, all six colours come from the values saved in
                // OnInitialized.
                var primarycolor = AppProperties.GetProperty<string>(Key.ClientPrimaryColor);
                // Color.FromHex parses the strings that OnInitialized wrote with ToHex, so this
                // round trip restores the shipped colours.
                Xamarin.Forms.Application.Current.Resources["PrimaryColor"] = Color.FromHex(primarycolor);
                var primarycolordark = AppProperties.GetProperty<string>(Key.ClientPrimaryColorDark);
                Xamarin.Forms.Application.Current.Resources["PrimaryColorDark"] = Color.FromHex(primarycolordark);
                var primarycolorlight = AppProperties.GetProperty<string>(Key.ClientPrimaryColorLight);
                Xamarin.Forms.Application.Current.Resources["PrimaryColorLight"] = Color.FromHex(primarycolorlight);

                var secondarycolor = AppProperties.GetProperty<string>(Key.ClientSecondaryColor);
                Xamarin.Forms.Application.Current.Resources["SecondaryColor"] = Color.FromHex(secondarycolor);
                var secondarycolordark = AppProperties.GetProperty<string>(Key.ClientSecondaryColorDark);
                Xamarin.Forms.Application.Current.Resources["SecondaryColorDark"] = Color.FromHex(secondarycolordark);
                var secondarycolorlight = AppProperties.GetProperty<string>(Key.ClientSecondaryColorLight);
                Xamarin.Forms.Application.Current.Resources["SecondaryColorLight"] = Color.FromHex(secondarycolorlight);
            }
        }

        /// <summary>
        /// Ends the session and shows the login page when office mode is on and the shared watch
        /// shows at least a minute. It returns true only when that whole path completes, and false
        /// when the minute has not passed or any step throws.
        /// </summary>
        public async Task<bool> OfficeMode(Page page)
        {
            try
            {
                // stopWatch is static and starts stopped, so Elapsed stays zero until the first
                // ResetStopWatch and no session ends before then. At 59 seconds TotalMinutes is
                // 0.98 and the method returns false; at 60 seconds it is 1.0 and the session ends.
                ISecurityService SecurityService = null;
                SecurityService = Container.Resolve<ISecurityService>();
                // TotalMinutes counts the whole idle time, so any idle time of a minute or more
                // ends the session.
                if (stopWatch.Elapsed.TotalMinutes >= 1 && OfficeModeVal == true)
                {

                    // EndSession is awaited before any navigation, so the login page appears only
                    // after the session is gone.
                    await SecurityService.EndSession();
                    
                    // With no page the login page becomes a fresh root; otherwise it is pushed
                    // through the current page's view model navigation.
                    if(page == null)
                    {
                        _startPage = "NavigationPage/LoginSeafarerPage";
                        await NavigationService.NavigateAsync(_startPage);
                    }
                    else
                    {
                        
                        _startPage = "LoginSeafarerPage";
                        // The current page's view model supplies the navigation service, so the
                        // login page is pushed from the current page rather than set as a new
                        // root.
                        var baseVM = page.BindingContext as BaseViewModel;
                        await baseVM.Navigation.NavigateAsync(_startPage);
                       
                       
                        
                    }
                    return true;

                }
            }
            catch (System.Exception)
            {
                 // Any exception from EndSession or from navigation is caught here and reported as
                 // false.
                 return false;
                
            }
            return false;


        }
        #region Root and Debug Check
        /// <summary>
        /// Stores the callback that Exit invokes; a later call replaces it.
        /// </summary>
        public static void Init(Action exitAction)
        {
            ExitAction = exitAction;
        }

        /// <summary>
        /// Passing false changes nothing and does not clear a mark set earlier.
        /// </summary>
        public static void DisableIfCompromised(bool wasCompromised)
        {
            if (wasCompromised)
            {
                // Only the key's presence matters to IsDisabled; the stored value is never read.
                Current.Properties[DisabledPropertyKey] = new Random().Next();
            }
        }

        public static void Exit()
        {
            // Init must run before Exit, since ExitAction is only set there.
            ExitAction.Invoke();
        }


        /// <summary>
        /// Restarts the shared idle clock from zero; it runs after the office-mode prompt and when
        /// the app sleeps with office mode on.
        /// </summary>
        void ResetStopWatch()
        {

            // Reset also stops the watch, so Start always runs afterwards.
            stopWatch.Reset();
            if (!stopWatch.IsRunning)
            {
                stopWatch.Start();
            }
        }

        /// <summary>
        /// Either package kind sets App Center to verbose logging and starts Analytics and Crashes
        /// with the same arguments.
        /// </summary>
        private void StartAppCenterServicesBasedOnPackageName()
        {
            if (IsDevelopmentPackage)
            {
                AppCenter.LogLevel = Microsoft.AppCenter.LogLevel.Verbose;
                AppCenter.Start("ios={your-app-center-secret};",
                          typeof(Analytics), typeof(Crashes));
            }
            else
            {
                AppCenter.LogLevel = Microsoft.AppCenter.LogLevel.Verbose;
                AppCenter.Start("ios={your-app-center-secret};",
                           typeof(Analytics), typeof(Crashes));
            }
        }

        #endregion
    }
}
