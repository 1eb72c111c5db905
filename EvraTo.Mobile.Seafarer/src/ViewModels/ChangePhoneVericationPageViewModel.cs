/*
 * Drives the screen where a seafarer enters the code sent to a new phone number. Navigation
 * supplies the country code and number. The submit command sends them, together with the entered
 * code, to the crew service, and the resend command asks the service for a fresh code for the same
 * pair. The submit result sets a status panel through shared flags. The close-status command then
 * reads UpdateFailed and either hides the panel for another try or moves on to account settings.
 * Busy gates the submit and close-status commands while a call runs.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class ChangePhoneVericationPageViewModel : SeafarerBaseViewModel
    {
        private DelegateCommand _close;
        private string _newNumber;
        private string _countryCode;
        private string _accessCode;
        private DelegateCommand _sendCodeForUpdatePhone;
        private DelegateCommand _closeStatusCommand;
        private readonly IPageDialogService _dialogService;
        private ICrewService _crewService;
        private DelegateCommand _resendCommand;

        public ChangePhoneVericationPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator, IPageDialogService pageDialogService, ICrewService crewService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _dialogService = pageDialogService;
            _crewService = crewService;
        }

        /// <summary>
        /// To verify access code and update the phone number
        /// </summary>
        public DelegateCommand SendCodeForUpdatePhone => _sendCodeForUpdatePhone ?? (_sendCodeForUpdatePhone = new DelegateCommand(async () => await SendCodeForUpdatePhoneAction(), () => !Busy && !String.IsNullOrEmpty(AccessCode))
                                                        .ObservesProperty(() => Busy)
                                                        .ObservesProperty(() => AccessCode));
        /// <summary>
        /// To close the current Popup 
        /// </summary>
        public DelegateCommand CloseStatusCommand => _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(async () => await CloseStatusCommandAction(), () => !Busy)
                                                    .ObservesProperty(() => Busy));
        /// <summary>
        /// To navigate back
        /// </summary>
        public DelegateCommand CloseCommandAction => _close ?? (_close = new DelegateCommand(async () => await CloseAction()));

        /// <summary>
        /// Has no CanExecute, so it stays enabled whatever Busy or AccessCode hold. A resend needs
        /// only the CountryCode and NewNumber set in OnNavigatingTo.
        /// </summary>
        public DelegateCommand ResendCommand => _resendCommand ?? (_resendCommand = new DelegateCommand(async () => await SendRegistrationCode()));

        #region Properties
        /// <summary>
        /// Data bind with access code field
        /// </summary>
        public string AccessCode
        {
            get { return _accessCode; }
            // SetProperty raises the change notification that the submit command's
            // ObservesProperty hook listens to.
            set { SetProperty(ref _accessCode, value); }
        }

        /// <summary>
        /// Data bind with country code field
        /// </summary>
        public string CountryCode
        {
            get { return _countryCode; }
            // Filled from the "countryCode" navigation parameter and passed unchanged to both crew
            // service calls.
            set { SetProperty(ref _countryCode, value); }
        }
        
        /// <summary>
        /// Data bind with new number field
        /// </summary>
        public string NewNumber
        {
            get { return _newNumber; }
            // Filled from the "newNumber" navigation parameter and used, with CountryCode, by both
            // submit and resend.
            set { SetProperty(ref _newNumber, value); }
        }
        #endregion

        #region Private methods
        private async Task CloseAction()
        {
            try
            {
                // The base-class stack clearing runs before going back. If either step throws, the
                // error goes to the exception service, with IsPopUpDisplayed raised around the
                // report.
                ClearNavigationStack();
                await Navigation.GoBackAsync();
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// To resend 
        /// </summary>
        private async Task SendRegistrationCode()
        {
            try
            {
                // A timed-out session ends the resend silently, before any alert is shown or Busy
                // is changed.
                if (App.IsSessionOut) { return; }
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("PopupDialogGeneralInfo"), GetDynamicStringByKey("CommonNoInternetConenction"), GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
                    return;
                }

                // Busy is set only after the session and connectivity checks, so those early
                // returns leave it untouched and need no reset.
                Busy = true;
                // The callback receives the service's success flag and picks the alert:
                // "Success"/"NewCodeSent" when true, "Error"/"TryAgain" when false. The texts are
                // looked up by key from the set loaded in OnNavigatingTo.
                await InvokeAsync(() => _crewService.SendPhoneNumberVerificationCode(CountryCode, NewNumber, GetCurrentCancellationToken()), async (success) =>
                {
                    if (success)
                    {
                        IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("Success"), GetDynamicStringByKey("NewCodeSent"), GetDynamicStringByKey("ButtonOk"));
                        IsPopUpDisplayed = false;
                    }
                    else
                    {
                        IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"), GetDynamicStringByKey("TryAgain"), GetDynamicStringByKey("ButtonOk"));
                        IsPopUpDisplayed = false;
                    }
                });
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }

            // Sits outside the try, so Busy clears both after a finished call and after a caught
            // exception.
            Busy = false;

        }

        /// <summary>
        /// To close the current popupfrom static content
        /// </summary>
        private async Task CloseStatusCommandAction()
        {
            try
            {
                Busy = true;
                // UpdateFailed holds the last submit result. On failure the panel is only hidden,
                // so the user stays on the page and can correct the code and submit again.
                if (UpdateFailed)
                {
                    StatusVisibility = false;
                    // Reset here because the return skips the Busy = false at the end of the
                    // method.
                    Busy = false;
                    return;
                }

                //To navigate When the popup is triggered through Static Content

                await Navigation.NavigateAsync(Resources.Dictionary.PageLibrary.GetPageWithPageRoot("AccountSettingsPage"));
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true ;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }

        /// <summary>
        /// To send phone number for new code for update phone process
        /// </summary>
        private async Task SendCodeForUpdatePhoneAction()
        {
            try
            {
                if (App.IsSessionOut) { return; }
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("PopupDialogGeneralInfo"), GetDynamicStringByKey("CommonNoInternetConenction"), GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
                    return;
                }
                // Repeats the submit command's CanExecute condition, so an empty code produces the
                // MissingPassword alert rather than a service call if the method runs anyway.
                if (string.IsNullOrEmpty(AccessCode))
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("MissingPassword"), GetDynamicStringByKey("EnterPassword"), GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
                    return;
                }

                Busy = true;
                // Sends country code, number and entered code together. The callback only sets
                // view state, and CloseStatusCommandAction acts on that state later.
                await InvokeAsync(() => _crewService.AddVerifiedPhoneNumber(CountryCode, NewNumber, AccessCode, GetCurrentCancellationToken()),
                (success) =>
                {
                    if (success)
                    {
                        //Display Success popup
                        StatusVisibility = true;
                        SuccessVisibility = true;
                        // Cleared on success, so closing the panel after an earlier failure
                        // navigates on instead of just hiding it.
                        UpdateFailed = false;
                        StatusText = Resources.SeafarerResources.PhoneUpdateSuccess;                        

                    }
                    else
                    {
                        //Display failed popup
                        StatusVisibility = true;
                        SuccessVisibility = false;
                        // Set so that the next close of the status panel keeps the user on this
                        // page.
                        UpdateFailed = true;
                        StatusText = Resources.SeafarerResources.PhoneUpdateFailed;
                    }
                });
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }
        #endregion

        #region Events
        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // The keys whose localized texts this page needs. Every GetDynamicStringByKey call in
            // this class uses a key from this list.
            var list = new System.Collections.Generic.List<string>() { "UpdateNumber", "AccessCode",
            "Enteraccess", "OTPPlaceholder", "ResentVerificationPin","ButtonOk", "PopupDialogGeneralInfo", "CommonNoInternetConenction","ButtonOk",
            "Success", "NewCodeSent",
            "Error", "TryAgain",
            "PopupDialogGeneralInfo", "CommonNoInternetConenction",
            "EnterPassword", "MissingPassword"};
            SetSelectedLanguageByKey(list);
            // Each parameter is optional. A missing one leaves the property at its previous value,
            // which is null on a freshly created page.
            if (parameters.ContainsKey("countryCode"))
                CountryCode = parameters.GetValue<string>("countryCode");

            if (parameters.ContainsKey("newNumber"))
                NewNumber = parameters.GetValue<string>("newNumber");
        }
        #endregion
    }
}
