/*
 * Drives a feedback popup where the user picks one of three ratings, may type a suggestion, and
 * submits it to a feedback service. An InputFeedBackEvent supplies the set id, and at that moment
 * the latest user's setting value is loaded as the email. Each rating command sets Rating, dims
 * the two unselected faces and decides whether a suggestion is required. Submit validates the
 * input, base64-encodes the suggestion and posts it through Security.PostFeedback. On success it
 * stores an InputFeedBack record for that email and set, then closes the popup. Closing without
 * submitting stores the same record.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Text;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Event;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class FeedBackPopUpViewModel : SeafarerBaseViewModel
    {
        #region Private Members
        /// <summary>
        /// Filled by UpdateSetId and copied into each stored InputFeedBack record; SetId is also
        /// sent in the posted optionalData.
        /// </summary>
        private string _emailId;

        private string _setId;

        /// <summary>
        /// Free text from the user, required to be non-blank only when Rating is "Bad", and
        /// base64-encoded before posting.
        /// </summary>
        private string _suggestions;

        private string _suggestionsText;

        /// <summary>
        /// Holds "Bad", "Ok" or "Good" as set by the rating commands, and is null until one is
        /// chosen; Submit parses it by name into the Rating enum, so these strings must match that
        /// enum's member names.
        /// </summary>
        private string _rating;

        private bool _isSuggestionLabelVisible;

        private bool _isButtonEnable;

        /// <summary>
        /// All three faces start fully opaque; choosing a rating keeps the chosen face at 1 and
        /// drops the other two to 0.2.
        /// </summary>
        private double _badOpacity = 1;

        private double _okOpacity = 1;

        private double _goodOpacity = 1;

        private readonly IPageDialogService _pageDialogService;

        private readonly ISettingService _settingService;

        private readonly IEventAggregator _eventAggregator;

        private readonly IAppSettings _appSettings;         

        private DelegateCommand _closePopUpCommand;

        private DelegateCommand _badFeedBackCommand;

        private DelegateCommand _okFeedBackCommand;

        private DelegateCommand _goodFeedBackCommand;

        private DelegateCommand _enableSubmitCommand;

        private DelegateCommand _submitCommand;

        private InputFeedBack _inputFeedBack;

        #endregion

        #region Public Members

        public string EmailId { get => _emailId; set => SetProperty(ref _emailId, value); }

        public string SetId { get => _setId; set => SetProperty(ref _setId, value); }

        public string SuggestionsText { get => _suggestionsText; set => SetProperty(ref _suggestionsText, value); }

        public string Suggestions { get => _suggestions; set => SetProperty(ref _suggestions, value); }

        public string Rating { get => _rating; set => SetProperty(ref _rating, value); }

        public double BadOpacity { get => _badOpacity; set => SetProperty(ref _badOpacity, value); }

        public double OkOpacity { get => _okOpacity; set => SetProperty(ref _okOpacity, value); }

        public double GoodOpacity { get => _goodOpacity; set => SetProperty(ref _goodOpacity, value); }

        public bool IsSuggestionLabelVisible { get => _isSuggestionLabelVisible; set => SetProperty(ref _isSuggestionLabelVisible, value); }

        public bool IsButtonEnable { get => _isButtonEnable; set => SetProperty(ref _isButtonEnable, value); }

        public InputFeedBack InputFeedBack { get => _inputFeedBack; set => SetProperty(ref _inputFeedBack, value); }

        public DelegateCommand ClosePopUpCommand => _closePopUpCommand ?? (_closePopUpCommand = new DelegateCommand(async () => await CloseAllPopup()));

        public DelegateCommand BadFeedBackCommand => _badFeedBackCommand ?? (_badFeedBackCommand = new DelegateCommand(SadFeedBack));

        public DelegateCommand OkFeedBackCommand => _okFeedBackCommand ?? (_okFeedBackCommand = new DelegateCommand(SilentFeedBack));

        public DelegateCommand GoodFeedBackCommand => _goodFeedBackCommand ?? (_goodFeedBackCommand = new DelegateCommand(GoodFeedBack));

        public DelegateCommand EnableSubmitCommand => _enableSubmitCommand ?? (_enableSubmitCommand = new DelegateCommand(EnableSubmit));

        /// <summary>
        /// Submit may run only when not Busy and a rating has been chosen.
        /// </summary>
        public DelegateCommand SubmitCommand => _submitCommand ?? (_submitCommand = new DelegateCommand(Submit, () => !Busy && !string.IsNullOrEmpty(Rating)));
        #endregion

        #region Constructor
        public FeedBackPopUpViewModel(ISecurityService security, IPageDialogService pageDialogService, 
            IExceptionService ex, IEventAggregator eventAggregator, INavigationService navigationService,
            ISettingService setting, IAppSettings appSettings) : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
            // The event payload is taken as the set id, and each publish also reloads EmailId.
            _eventAggregator.GetEvent<InputFeedBackEvent>().Subscribe(UpdateSetId);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Uses the latest user's setting value as the email; if no setting is found, EmailId
        /// becomes null. SetId is assigned only after the await completes.
        /// </summary>
        public async void UpdateSetId(string param)
        {
            var latestUserSetting = await _settingService.GetSettingForLatestUser();
            var emailId = latestUserSetting?.SettingValue;
            EmailId = emailId;
            SetId = param;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Close feedback popup
        /// </summary>
        /// <returns></returns>
        private async Task CloseAllPopup()
        {
            // Closing marks feedback as given for this email and set, writing the same record a
            // successful Submit writes.
            try
            {
                await _settingService.AddInputFeedBack(new InputFeedBack
                {
                    EmailID = EmailId,
                    SetID = SetId,
                    FeedBackGiven = true
                });
            }
            catch(Exception ex)
            {
                // A storage failure is logged and not rethrown, so the popup still closes below.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
           await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Set feedback as bad
        /// </summary>
        private void SadFeedBack()
        {
            // A Bad rating requires a suggestion: the button is enabled only if Suggestions
            // already holds non-whitespace text, and the suggestion prompt is shown.
            Rating = "Bad";
            BadOpacity = 1;
            OkOpacity = 0.2;
            GoodOpacity = 0.2;
            IsSuggestionLabelVisible = true;
            if (!string.IsNullOrWhiteSpace(Suggestions))
                IsButtonEnable = true;
            else
                IsButtonEnable = false;
            SuggestionsText = SeafarerResources.SeafarerSuggestionFeedBackText;            
        }

        /// <summary>
        /// Set feedback as Ok
        /// </summary>
        private void SilentFeedBack()
        {
            // Ok and Good need no suggestion, so the button is enabled at once and the prompt is
            // hidden and cleared.
            Rating = "Ok";
            BadOpacity = 0.2;
            OkOpacity = 1;
            GoodOpacity = 0.2;
            IsSuggestionLabelVisible = false;
            IsButtonEnable = true;
            SuggestionsText = string.Empty;
        }

        /// <summary>
        /// Set feedback as good
        /// </summary>
        private void GoodFeedBack()
        {
            Rating = "Good";
            BadOpacity = 0.2;
            OkOpacity = 0.2;
            GoodOpacity = 1;
            IsSuggestionLabelVisible = false;
            IsButtonEnable = true;
            SuggestionsText = string.Empty;
        }

        /// <summary>
        /// Enable Submit button
        /// </summary>
        private void EnableSubmit()
        {
            // Re-evaluated as input changes. Rating "Bad" with Suggestions "   " gives false, and
            // with "late" gives true; Ok or Good gives true whatever the text. With no rating yet
            // (null), the result is false.
            if (Rating == "Good" || Rating == "Ok")
                IsButtonEnable = true;
            else if(!string.IsNullOrWhiteSpace(Suggestions) && Rating == "Bad")
                IsButtonEnable = true;
            else
                IsButtonEnable = false;
        }

        /// <summary>
        /// Submit feedback to API
        /// </summary>
        private async void Submit()
        {
            // The checks run in order, and each one shows an alert and returns early. Because
            // those returns leave the method from inside the try, the reset of AllowNavigation,
            // Busy and IsButtonEnable at the end does not run for them.
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync("Information", "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                else if (string.IsNullOrWhiteSpace(Suggestions)  && Rating == "Bad")
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.NoFeedBackTitle, SeafarerResources.NoFeedBackText, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                   
                else if (!string.IsNullOrWhiteSpace(Suggestions) && IsEntryTextValid(Suggestions))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.SpecialCharacterErrorMsg, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }                                  
                else
                {
                    // Navigation and the button stay locked while the request is in flight; they
                    // are restored after the try/catch.
                    AllowNavigation = false;
                    Busy = true;
                    IsButtonEnable = false;

                    // Enum.Parse matches the Rating string to the Rating enum by name and throws
                    // for null or unknown text, which the outer catch logs. The integer sent is
                    // that enum member's underlying value.
                    Rating RatingVal = (Rating)Enum.Parse(typeof(Rating), Rating);
                    var ConvertedRatingValue = Convert.ToInt32(RatingVal);
                    var encodeSuggestions = string.Empty;
                    // The suggestion is sent as the base64 of its UTF-8 bytes, so "Hi" becomes
                    // "SGk="; blank text is sent as an empty string.
                    if (!string.IsNullOrWhiteSpace(Suggestions))
                        encodeSuggestions = Convert.ToBase64String(Encoding.UTF8.GetBytes(Suggestions)).ToString();
                    if (Rating == "Good" || Rating == "Ok")
                    {
                        if (string.IsNullOrWhiteSpace(Suggestions))
                            encodeSuggestions = string.Empty;
                    }

                    // The same encoded text also goes out as optionalData.Title, alongside the set
                    // id.
                    var optionalData = new optionalData
                    {
                        SetId = SetId,
                        Title = encodeSuggestions
                    };

                    // PostFeedback is called with the current cancellation token, and the callback
                    // receives the post's outcome as success.
                    await InvokeAsync(() => Security.PostFeedback(new PostFeedbackRequest
                    {
                        encodedText = encodeSuggestions,
                        rating = ConvertedRatingValue,
                        optionalData = optionalData
                    }, GetCurrentCancellationToken()), async success =>
                    {
                        // On success, the feedback-given record is stored (a failure here is only
                        // logged), a success alert is shown and the popup is closed. On failure,
                        // an error alert is shown and the popup stays open.
                        if (success)
                        {
                            try
                            {
                                await _settingService.AddInputFeedBack(new InputFeedBack
                                {
                                    EmailID = EmailId,
                                    SetID = SetId,
                                    FeedBackGiven = true
                                });
                            }
                            catch(Exception ex)
                            {
                                IsPopUpDisplayed = true;
                                Exception.Error(GetType().Name, ex);
                                IsPopUpDisplayed = false;
                            }
                            IsPopUpDisplayed = true;
                            await _pageDialogService.DisplayAlertAsync(SeafarerResources.FeedBackTitle, SeafarerResources.FeedBackSuccessText, SeafarerResources.ButtonOk);
                            IsPopUpDisplayed = false;
                            await PopupNavigation.Instance.PopAsync(true);
                        }
                        else
                        {
                            IsPopUpDisplayed = true;
                            await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.ErrorMessage, SeafarerResources.ButtonOk);
                            IsPopUpDisplayed = false;
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            // Reached after a post attempt or a caught exception; navigation and Busy are released
            // and the button is re-enabled so the user can submit again.
            AllowNavigation = true;
            Busy = false;
            IsButtonEnable = true;
        }
    }
    #endregion
}
