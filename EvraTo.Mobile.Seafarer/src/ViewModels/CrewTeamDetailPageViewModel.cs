/*
 * Loads the crew member's support-team details and exposes them, with contact actions, to the
 * page. On each arrival it localises labels and fetches the team details. Mobilisation members
 * whose description mentions monitoring, or whose attribute name contains VC or PM, are removed;
 * planning members are kept only when their attribute name contains VC or PM. Assigning
 * CrewTeamDetail recomputes the two section-visibility flags. The commands open the dialler, mail
 * composer, chat screen, messaging app or a web page, and the help-desk link is a sign-on URL
 * signed with an HMAC of the user's name, email and a timestamp.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class CrewTeamDetailPageViewModel : SeafarerBaseViewModel
    {
        private readonly ICrewService _crewService;
        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;
        private readonly IChatService _chatService;
        private CrewTeamDetail _crewTeamDetail;
        private List<PlanningCellMember> _planningCellMembers;
        private DelegateCommand<object> _launchPhoneDailerCommand;
        private DelegateCommand<object> _launchEmailComposerCommand;
        private DelegateCommand _LaunchFreshChatMessagingCommand;
        private DelegateCommand<string> _launchWhatsappCommand;
        private DelegateCommand<object> _VisitWebCommand;

        private bool _isPlanningTeamContactVisible;
        private bool _isMobilizationTeamContactVisible;

        public CrewTeamDetailPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService,
            IEventAggregator eventAggregator, ICrewService crewService, IPageDialogService pageDialogService, ISettingService settingService,
            IChatService chatService)
            : base(exService, securityService, navigationService, eventAggregator)

        {
            _crewService = crewService;
            _pageDialogService = pageDialogService;
            _settingService = settingService;
            _chatService = chatService;
        }

        /// <summary>
        /// The visibility flags are recomputed only when SetProperty reports a new value, so both
        /// always follow the current detail object.
        /// </summary>
        public CrewTeamDetail CrewTeamDetail
        {
            get => _crewTeamDetail;
            set
            {
                if (SetProperty(ref _crewTeamDetail, value))
                {
                    IsPlanningTeamContactVisible = IsPlanningTeamContactSectionVisible(value);
                    IsMobilizationTeamContactVisible = IsMobilizationTeamContactSectionVisible(value);
                }
            }
        }
        public List<PlanningCellMember> PlanningCellMembers { get => _planningCellMembers; set => SetProperty(ref _planningCellMembers, value); }
        /// <summary>
        /// This is recomputed on every read, so each access carries a fresh timestamp and hash.
        /// </summary>
        public string FreshDeskLoginUrl => GetFreshDeskLoginUrl();
        public bool IsPlanningTeamContactVisible { get => _isPlanningTeamContactVisible; set => SetProperty(ref _isPlanningTeamContactVisible, value); }
        public bool IsMobilizationTeamContactVisible { get => _isMobilizationTeamContactVisible; set => SetProperty(ref _isMobilizationTeamContactVisible, value); }

        public DelegateCommand<object> LaunchPhoneDailerCommand => _launchPhoneDailerCommand ?? (_launchPhoneDailerCommand = new DelegateCommand<object>(LaunchPhoneDailer));
        public DelegateCommand<object> LaunchEmailComposerCommand => _launchEmailComposerCommand ?? (_launchEmailComposerCommand = new DelegateCommand<object>(LaunchEmailComposer));
        public DelegateCommand LaunchFreshChatMessagingCommand => _LaunchFreshChatMessagingCommand ?? (_LaunchFreshChatMessagingCommand = new DelegateCommand(ConfigureAndLaunchFreshChatConversationScreen));
        public DelegateCommand<string> LaunchWhatsappCommand => _launchWhatsappCommand ?? (_launchWhatsappCommand = new DelegateCommand<string>(LaunchWhatsapp));
        public DelegateCommand<object> VisitWebCommand => _VisitWebCommand ?? (_VisitWebCommand = new DelegateCommand<object>(VisitWebsite));
        /// <summary>
        /// Returns false when offline or when any step throws (after logging), and true otherwise;
        /// the caller in this class ignores the result.
        /// </summary>
        private async Task<bool> GetCrewTeamDetails()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(EvraTo.Mobile.Seafarer.Resources.SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }

                // Starts as an empty instance and is replaced by whatever the service callback
                // supplies.
                CrewTeamDetail crewTeam = new CrewTeamDetail();


                await InvokeAsync<CrewTeamDetail>(() => _crewService.GetCrewTeamDetails(GetCurrentCancellationToken()), result =>
                {
                    crewTeam = result;
                });
                // Matches are collected first and removed afterwards, because removing from the
                // list while enumerating it would throw InvalidOperationException.
                List<MobilisationCellMember> cell = new List<MobilisationCellMember>();
                foreach (MobilisationCellMember cellMember in crewTeam.MobilisationCellMembers)
                {
                    // The description test is case-insensitive because of ToLower, so "Monitoring
                    // Desk" matches. The AttributeName tests are case-sensitive, so "vc" does not
                    // match. A null description falls through to the attribute-name tests.
                    if ((cellMember.AttributeDescription != null && cellMember.AttributeDescription.ToLower().Contains("monitoring")) || cellMember.AttributeName.Contains("VC") || cellMember.AttributeName.Contains("PM"))
                    {
                        cell.Add(cellMember);
                    }
                }

                if (cell.Count > 0)
                    foreach (var cellMemberr in cell)
                    {
                        // List.Remove drops the first equal element for each collected member.
                        crewTeam.MobilisationCellMembers.Remove(cellMemberr);
                    }
                
                // The filtered data is assigned here, so the mobilisation visibility check sees
                // the trimmed list. If every member was removed and the office has no company
                // name, that section is hidden.
                CrewTeamDetail = crewTeam;

                // This filter works the opposite way to the mobilisation one: "PM Lead" is kept
                // and "Ops Lead" is dropped.
                PlanningCellMembers = crewTeam.PlanningCellMembers.Where(x => x.AttributeName.Contains("VC")|| x.AttributeName.Contains("PM")).ToList();


                return true;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// The planning section shows only when the planning cell exists and has a non-empty name.
        /// </summary>
        private bool IsPlanningTeamContactSectionVisible(CrewTeamDetail crewTeamDetail)
        {
            return crewTeamDetail != null
                && crewTeamDetail.CoreEntities != null
                && crewTeamDetail.CoreEntities.PlanningCell != null
                && !string.IsNullOrEmpty(crewTeamDetail.CoreEntities.PlanningCell.Name);
        }

        /// <summary>
        /// The mobilisation section needs an office object. It then shows if the office has a
        /// company name or at least one member remains after filtering.
        /// </summary>
        private bool IsMobilizationTeamContactSectionVisible(CrewTeamDetail crewTeamDetail)
        {
            return crewTeamDetail != null
                && crewTeamDetail.CoreEntities != null
                && crewTeamDetail.CoreEntities.CrewMobilisationOffice != null
                && (!string.IsNullOrEmpty(crewTeamDetail.CoreEntities.CrewMobilisationOffice.CompanyName)
                || (crewTeamDetail.MobilisationCellMembers != null && crewTeamDetail.MobilisationCellMembers.Any()));
        }

        /// <summary>
        /// Any object is turned into a tel: URI through ToString, and null does nothing.
        /// </summary>
        private void LaunchPhoneDailer(object contactNumber)
        {
            if (contactNumber != null)
            {
                Device.OpenUri(new Uri($"tel:{contactNumber.ToString()}"));
            }
        }

        /// <summary>
        /// Accepts either a plain email string or the tap arguments of a list whose item is a
        /// MobilisationCellMember with a non-empty email; any other parameter does nothing.
        /// </summary>
        private void LaunchEmailComposer(object parameter)
        {
            if (parameter is string emailId)
            {
                Device.OpenUri(new Uri($"mailto:{emailId}"));
            }
            else if (parameter is ItemTappedEventArgs itemTappedEventArgs && !string.IsNullOrEmpty(((MobilisationCellMember)itemTappedEventArgs.Item)?.UserEmail))
            {
                Device.OpenUri(new Uri($"mailto:{((MobilisationCellMember)itemTappedEventArgs.Item)?.UserEmail.ToString()}"));
            }
        }

        /// <summary>
        /// Configuration, user setup and event handling run on the chat service on every launch,
        /// before the conversation is shown.
        /// </summary>
        private void ConfigureAndLaunchFreshChatConversationScreen()
        {
            ConfigureAndSetUpFreshChatUser();
            ShowConversation();
        }

        private void ConfigureAndSetUpFreshChatUser()
        {
            _chatService.ConfigureFreshChat();
            _chatService.SetUpFreshChatUser();
            _chatService.HandleFreshChatEvent();
        }

        private void ShowConversation()
        {
            _chatService.ShowConversation();
        }

        private void VisitWebsite(object obj)
        {
            if (obj is string webUrl)
            {
                string url = string.IsNullOrEmpty(webUrl) ? FreshDeskLoginUrl : "http://" + webUrl;
                Device.OpenUri(new Uri(url));
            }
        }

        /// <summary>
        /// The user's name and email come from the application properties FullName and UserName.
        /// </summary>
        public string GetFreshDeskLoginUrl()
        {
            string baseUrl = ApiUriConstants.FreshDeskBaseUrl;
            string secret = ApiUriConstants.FreshDeskSecret;
            string name = GetApplicationPropertyValue("FullName");
            string email = GetApplicationPropertyValue("UserName");

            string url = GetSsoUrl(baseUrl, secret, name, email);
            return url;
        }


        /// <summary>
        /// A blank number falls back to a fixed number. Spaces are stripped for the messaging URI,
        /// so "+12 345" becomes "+12345".
        /// </summary>
        private void LaunchWhatsapp(string whatsappNumber)
        {
            if (string.IsNullOrWhiteSpace(whatsappNumber))
            {
                whatsappNumber = "+00000 0000000";
            }
            try
            {
                Device.OpenUri(new Uri($"whatsapp://send?phone={whatsappNumber.Replace(" ", "")}"));
            }
            catch (Exception)
            {
                Device.OpenUri(new Uri($"tel:{whatsappNumber.ToString()}"));

            }
        }

        /// <summary>
        /// TotalSeconds is a double, so the timestamp string can carry a fractional part. The same
        /// string is hashed and sent, so the two always agree. Name and email are URL-encoded only
        /// in the query; the hash uses them raw.
        /// </summary>
        private string GetSsoUrl(string baseUrl, string secret, string name, string email)
        {
            var timems = ((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
            var hash = GetFreshdeskHash(secret, name, email, timems);
            var url = $"{baseUrl}/login/sso?name={WebUtility.UrlEncode(name)}&email={WebUtility.UrlEncode(email)}&timestamp={timems}&hash={hash}";
            return url;
        }

        /// <summary>
        /// The message joins name, secret, email and timestamp with no separators, and it is keyed
        /// with the same secret. The 16-byte digest is written as two lowercase hex digits per
        /// byte, giving a 32-character string.
        /// </summary>
        private static string GetFreshdeskHash(string secret, string name, string email, string timems)
        {
            string message = name + secret + email + timems;
            byte[] secretBytes = Encoding.UTF8.GetBytes(secret);
            byte[] messageBytes = Encoding.UTF8.GetBytes(message);

            using (var hmacmd5 = new HMACMD5(secretBytes))
            {
                var digested = hmacmd5.ComputeHash(messageBytes);
                return digested.Select(b => b.ToString("x2")).Aggregate(new StringBuilder(), (current, next) => current.Append(next)).ToString();
            }
        }

        /// <summary>
        /// Because this override is async void, the page is shown before the details arrive. The
        /// details are reloaded on every navigation to the page.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            var keys = new System.Collections.Generic.List<string>
            {
               "CrewTeamDetail","PlanningTeamContact", "PlanningCell", "MobilizationTeamContact", "ContactWithColon", "CrewSupportCentreDetails","India","Ukraine","Poland","Brazil","Philippines","UK","Russia","Latvia"
            };
            SetSelectedLanguageByKey(keys);
            await GetCrewTeamDetails();
        }
    }
}
