/*
 * Collects an email address for password recovery and checks it with the security service before
 * moving on. The Send command is enabled only while the page is idle, EmailId is non-empty and
 * IsEmailValid is true. SendAction then checks the data connection and asks
 * Security.IsCrewEmailAddressValid about the trimmed address. On acceptance it navigates to
 * ForgotPasswordPage, passing the trimmed address as EmailId. The Back command returns to
 * LoginSeafarerPage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class EnterEmailPageViewModel : SeafarerBaseViewModel
    {
        private string _emailId;
        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;
        private DelegateCommand _sendCommand;
        private readonly IEventAggregator _eventAggregator;
        private DelegateCommand _backCommand;
        /// <summary>
        /// Must be true for Send to be enabled; nothing in this class sets it.
        /// </summary>
        private bool _isEmailValid = false;

        public EnterEmailPageViewModel(ISecurityService security,
            IPageDialogService pageDialogService, IExceptionService ex, IEventAggregator eventAggregator, INavigationService navigationService, ISettingService setting) : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
        }

        public string EmailId
        {
            get => _emailId;
            set => SetProperty(ref _emailId, value);
        }

        public bool IsEmailValid
        {
            get => _isEmailValid;
            set => SetProperty(ref _isEmailValid, value);
        }

        public DelegateCommand SendCommand
        {
            get
            {
                // ObservesProperty re-evaluates the condition whenever Busy, EmailId or
                // IsEmailValid changes, so the button follows typing and the validity flag.
                return _sendCommand ?? (_sendCommand = new DelegateCommand(async () => await SendAction(),
                    () =>
                    {
                        return !Busy && !string.IsNullOrEmpty(EmailId) && IsEmailValid;
                    }).ObservesProperty(() => Busy).ObservesProperty(() => EmailId).ObservesProperty(() => IsEmailValid));
            }
        }

        public DelegateCommand BackCommand =>
            _backCommand ?? (_backCommand = new DelegateCommand(async () => await Back()));

        async Task Back()
        {
            try
            {
                // A timed-out session blocks navigation.
                if (App.IsSessionOut)
                    return;

                await Navigation.NavigateAsync("LoginSeafarerPage");
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }


        async Task SendAction()
        {
            try
            {
                if (App.IsSessionOut)
                    return;

                // The offline check returns before Busy is set, so the command stays enabled
                // behind the alert.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                Busy = true;

                bool emailAccepted = false;
                // The email is trimmed for the check. Navigation continues only when the check
                // accepts it, and the trimmed EmailId is what gets passed on.
                await InvokeAsync(async () => await Security.IsCrewEmailAddressValid(EmailId.Trim()), result => emailAccepted = result != null);
                // Any non-null result counts as acceptance. A null result, or no result from
                // InvokeAsync, leaves emailAccepted false and shows the EnterValidEmail alert
                // instead.
                if (!emailAccepted)
                {
                    Busy = false;
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.EnterValidEmail, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                NavigationParameters navParams = new NavigationParameters
                {
                    { "EmailId", EmailId.Trim() }
                };

                // Busy is cleared before navigating, so the command is enabled again if the user
                // comes back.
                Busy = false;
                await Navigation.NavigateAsync("ForgotPasswordPage", navParams);
            }
            catch (Exception ex)
            {
                // Any exception clears Busy, reports the error and leaves the user on this page.
                Busy = false;
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Hands this page's three resource keys to SetSelectedLanguageByKey.
            var keys = new List<string> { "ForgotYourPwd", "AccessCodeLink", "ButtonSend" };
            SetSelectedLanguageByKey(keys);
        }
    }
}
