/*
 * View model for a contact page that turns bound values into platform URIs (phone, mail, web,
 * WhatsApp) opened through Device.OpenUri, or hands off to the chat service and to an in-app web
 * page. The help-desk single sign-on link is built on demand: GetFreshDeskLoginUrl reads the
 * user's name and e-mail from application properties, GetSsoUrl adds a timestamp, and
 * GetFreshdeskHash signs them. On navigation the page picks its language keys and may hide the
 * ticket-raising section.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class ContactUsViewModel : SeafarerBaseViewModel
    {
        private readonly ICrewService _crewService;
        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;
        private readonly IChatService _chatService;
        private DelegateCommand<object> _launchPhoneDailerCommand;
        private DelegateCommand<object> _launchEmailComposerCommand;
        private DelegateCommand<object> _VisitWebCommand;
        private DelegateCommand _LaunchFreshChatMessagingCommand;
        private DelegateCommand _NavigateToOpenWebUriPageCommand;
        private DelegateCommand<string> _launchWhatsappCommand;
        /// <summary>
        /// Starts true, so the ticket section shows unless the navigation parameters turn it off.
        /// </summary>
        bool isTicketRaiseSectionVisible = true;
        public ContactUsViewModel(IExceptionService exService, ISecurityService securityService,
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            ICrewService crewService,
            IPageDialogService pageDialogService,
            ISettingService settingService,
            IChatService chatService) :
           base(exService, securityService, navigationService, eventAggregator)
        {
            _crewService = crewService;
            _pageDialogService = pageDialogService;
            _settingService = settingService;
            _chatService = chatService;
        }

        public DelegateCommand<object> LaunchPhoneDailerCommand
        {
            // Each command is created on first read and then cached, so bindings always see the
            // same instance.
            get => _launchPhoneDailerCommand ??
                   (_launchPhoneDailerCommand = new DelegateCommand<object>(LaunchPhoneDailer));
        }
        public DelegateCommand<object> LaunchEmailComposerCommand
        {
            get => _launchEmailComposerCommand ??
                   (_launchEmailComposerCommand = new DelegateCommand<object>(LaunchEmailComposer));
        }
        public DelegateCommand<object> VisitWebCommand
        {
            get => _VisitWebCommand ??
                   (_VisitWebCommand = new DelegateCommand<object>(VisitWebsite));
        }

        public DelegateCommand LaunchFreshChatMessagingCommand
        {
            get => _LaunchFreshChatMessagingCommand ??
                   (_LaunchFreshChatMessagingCommand = new DelegateCommand(ConfigureAndLaunchFreshChatConversationScreen));
        }

        public DelegateCommand NavigateToOpenWebUriPageCommand
        {
            get => _NavigateToOpenWebUriPageCommand ??
                   (_NavigateToOpenWebUriPageCommand = new DelegateCommand(NavigateToOpenWebUriPage));
        }
        public DelegateCommand<string> LaunchWhatsappCommand
        {
            get => _launchWhatsappCommand ??
                   (_launchWhatsappCommand = new DelegateCommand<string>(LaunchWhatsapp));
        }


        /// <summary>
        /// Not cached: every read calls GetFreshDeskLoginUrl again, producing a new timestamp and
        /// hash.
        /// </summary>
        public string FreshDeskLoginUrl
        {
            get
            {
                return GetFreshDeskLoginUrl();
            }
        }

        public bool IsTicketRaiseSectionVisible
        {
            get
            {
                return isTicketRaiseSectionVisible;
            }

            set
            {
                SetProperty(ref this.isTicketRaiseSectionVisible, value);
            }
        }
        /// <summary>
        /// Any object is accepted and turned into text with ToString, so "+123" opens "tel:+123";
        /// null does nothing.
        /// </summary>
        private void LaunchPhoneDailer(object contactNumber)
        {
            if (contactNumber != null)
            {
                Device.OpenUri(new Uri(string.Format("tel:{0}", contactNumber.ToString())));
            }
        }

        /// <summary>
        /// A string is used directly as the mail address; a tapped list item supplies its UserEmail
        /// instead.
        /// </summary>
        private void LaunchEmailComposer(object parameter)
        {
            if (parameter is string)
            {
                Device.OpenUri(new Uri(string.Format("mailto:{0}", parameter as string)));
            }
            else if (parameter is ItemTappedEventArgs)
            {
                // The tapped item is cast to MobilisationCellMember; if the tap arguments or the
                // address are null or empty, the `?.` chain leaves nothing to open and no mail is
                // started.
                if (!string.IsNullOrEmpty(((MobilisationCellMember)(parameter as ItemTappedEventArgs)?.Item)?.UserEmail))
                {
                    Device.OpenUri(new Uri(string.Format("mailto:{0}", ((MobilisationCellMember)(parameter as ItemTappedEventArgs)?.Item)?.UserEmail.ToString())));
                }
            }
        }
        private void VisitWebsite(object obj)
        {
            if (obj is string)
            {
                string url = (string.IsNullOrEmpty((string)obj)) ? FreshDeskLoginUrl : "http://" + obj;
                Device.OpenUri(new Uri(url));
            }

        }

        public string GetFreshDeskLoginUrl()
        {
            string baseUrl = ApiUriConstants.FreshDeskBaseUrl;
            string secret = ApiUriConstants.FreshDeskSecret;
            string name = GetApplicationPropertyValue("FullName");
            string email = GetApplicationPropertyValue("UserName");

            string url = GetSsoUrl(baseUrl, secret, name, email);
            return url;
        }

        private string GetSsoUrl(string baseUrl, string secret, string name, string email)

        {
            // Seconds since the Unix epoch as a double, so the text can keep a fractional part;
            // the same string goes into both the URL and the hash, which keeps them consistent.
            string timeSinceEpoch = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds.ToString();

            // Name and e-mail are URL-encoded in the query, but GetFreshdeskHash receives the raw
            // values.
            return string.Format("{0}/login/sso?name={1}&email={2}&timestamp={3}&hash={4}", baseUrl,
                                  WebUtility.UrlEncode(name), WebUtility.UrlEncode(email),
                                 timeSinceEpoch, GetFreshdeskHash(secret, name, email, timeSinceEpoch));
        }
        /// <summary>
        /// HMAC-MD5 keyed with the secret over name, secret, e-mail and timestamp joined in that
        /// order; the 16-byte digest becomes 32 lowercase hex characters, two per byte via "x2".
        /// </summary>
        private static string GetFreshdeskHash(string secret, string name, string email, string timems)
        {
            string concatString = name + secret + email + timems;
            byte[] keyByte = Encoding.UTF8.GetBytes(secret);
            byte[] messageBytes = Encoding.UTF8.GetBytes(concatString);
            HMACMD5 hmac = new HMACMD5(keyByte);
            byte[] hashmessage = hmac.ComputeHash(messageBytes);
            string hash = hashmessage.Select(b => b.ToString("x2"))
                                     .Aggregate(new StringBuilder(),
                                               (current, next) => current.Append(next))
                                     .ToString();
            return hash;
        }

        /// <summary>
        /// The user is configured before the conversation is shown, so the chat service has its
        /// settings and user when the screen opens.
        /// </summary>
        private void ConfigureAndLaunchFreshChatConversationScreen()
        {
            ConfigureAndSetUpFreshChatUser();
            ShowConversation();
        }

        /// <summary>
        /// Configuration, user setup and event handling are run on each launch, not once per view
        /// model.
        /// </summary>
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

        /// <summary>
        /// Passes a freshly signed login URL under the "Url" key for the target page to load.
        /// </summary>
        private async void NavigateToOpenWebUriPage()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Url", FreshDeskLoginUrl);
            await Navigation.NavigateAsync("OpenWebUrlPage", parameters);
        }
        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            List<string> Languages = new List<string> { "ContactUs", "India", "Ukraine", "Poland", "Brazil", "Philippines", "UK", "Russia", "Latvia" };
            SetSelectedLanguageByKey(Languages);
            // IsTicketRaiseSectionVisible changes only when "ShowTicketRaiseSection" is passed;
            // otherwise it keeps its current value.
            if (parameters != null && parameters.Any())
            {
                if (parameters.ContainsKey("ShowTicketRaiseSection"))
                {
                    IsTicketRaiseSectionVisible = parameters.GetValue<bool>("ShowTicketRaiseSection");
                }
            }
        }

        private void LaunchWhatsapp(string whatsappNumber)
        {
            // Null, empty or blank input falls back to a fixed number.
            if (string.IsNullOrWhiteSpace(whatsappNumber))
            {
                whatsappNumber = "+63900 0000000";
            }

            try
            {
                // Spaces are removed for the WhatsApp URI, so "+1 234" is sent as "+1234".
                Device.OpenUri(new Uri(string.Format("whatsapp://send?phone={0}", whatsappNumber.Replace(" ", ""))));
            }
            catch (Exception)
            {
                Device.OpenUri(new Uri(string.Format("tel:{0}", whatsappNumber.ToString())));
            }

        }
    }
}
