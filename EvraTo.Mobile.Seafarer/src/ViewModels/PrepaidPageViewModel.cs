/*
 * Backs the prepaid card page. On arrival it fetches the crew member's prepaid cards through the
 * crew service and splits them into an active group and a previous group. When the active card's
 * bank is ship money, it also loads that card's companion cards and the allowed maximum. Commands
 * switch between the card list and the companion list using the HideList and ShowCampanionCardList
 * flags. Cancelling or editing a companion card either shows a status result or navigates to the
 * add/edit page. The shared "MyPrepaidCardTitle" application resource is overwritten while the
 * companion list is shown and restored by Back and by closing the status.
 */
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Essentials;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.ComponentModel;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class PrepaidPageViewModel : SeafarerBaseViewModel
    {
        #region Private Variables
        private ICrewService _crewService;
        private readonly IPageDialogService _pageDialogService;
        private ObservableCollection<PrepaidCardDetail> _prepaidCardDetails;
        /// <summary>
        /// Last list fetched by GetCards, read again by SetCompanionCard. It stays null or keeps
        /// its earlier value if the service callback never assigns it.
        /// </summary>
        private List<PrepaidCardDetail> prepaidCardDetails;
        /// <summary>
        /// Companion cards whose StatusName is "active" in any letter case; RequestedCampanionCards
        /// holds those whose status is "requested".
        /// </summary>
        private List<CampanionCard> _campanionCards;
        private List<CampanionCard> _requestedCampanionCards;
        private ObservableCollection<PrepaidViewModel> prepaidCards;
        private bool _isCardAvialable;
        private Color _shipMoneyStatusColor;
        private bool _hideList;
        private bool _showActiveCompanionCard;
        private bool _showAddCompanionCard;
        private bool _isShipMoneyCard;
        private bool _showCampanionCardList;
        private string _activeTitleLabel;
        private string _requestedTitleLabel;
        #endregion

        #region Public Properties

        /// <summary>
        /// GetCards sets this to true only when the fetch returned null or an empty list, which is
        /// the opposite of HideList.
        /// </summary>
        public bool IsCardAvailable
        {
            get
            {
                return _isCardAvialable;
            }
            set
            {
                SetProperty(ref _isCardAvialable, value);

            }
        }

        public Color ShipMoneyStatusColor
        {
            get
            {
                return _shipMoneyStatusColor;
            }
            set
            {
                SetProperty(ref _shipMoneyStatusColor, value);

            }
        }
        /// <summary>
        /// True when cards exist and the card list is in view. ShowCampanionCards clears it to make
        /// way for the companion list, and GoBack sets it again.
        /// </summary>
        public bool HideList
        {
            get
            {
                return _hideList;
            }
            set
            {
                SetProperty(ref _hideList, value);

            }
        }
        /// <summary>
        /// Selects between the active and the requested companion tab. SetCompanionCard sets it
        /// from the card counts, and ToggelCompanionCardCommand flips it.
        /// </summary>
        public bool ShowActiveCompanionCard
        {
            get
            {
                return _showActiveCompanionCard;
            }
            set
            {
                SetProperty(ref _showActiveCompanionCard, value);

            }
        }

        /// <summary>
        /// True only for a ship-money card whose active plus requested companions number fewer than
        /// the allowed maximum.
        /// </summary>
        public bool ShowAddCompanionCard
        {
            get
            {
                return _showAddCompanionCard;
            }
            set
            {
                SetProperty(ref _showAddCompanionCard, value);

            }
        }

        public bool IsShipMoneyCard
        {
            get
            {
                return _isShipMoneyCard;
            }
            set
            {
                SetProperty(ref _isShipMoneyCard, value);

            }
        }

        public bool ShowCampanionCardList
        {
            get
            {
                return _showCampanionCardList;
            }
            set
            {
                SetProperty(ref _showCampanionCardList, value);

            }
        }

        /// <summary>
        /// Holds a tab caption with a count, for example "Active (2)" when two active companion
        /// cards are loaded.
        /// </summary>
        public string ActiveTitleLabel
        {
            get
            {
                return _activeTitleLabel;
            }
            set
            {
                SetProperty(ref _activeTitleLabel, value);

            }
        }

        public string RequestedTitleLabel
        {
            get
            {
                return _requestedTitleLabel;
            }
            set
            {
                SetProperty(ref _requestedTitleLabel, value);

            }
        }

        public ObservableCollection<PrepaidViewModel> PrepaidCards
        {
            get => prepaidCards;
            set => SetProperty(ref prepaidCards, value);
        }

        public ObservableCollection<PrepaidCardDetail> PrepaidCardDetails
        {
            get
            {
                return _prepaidCardDetails;
            }
            set
            {
                SetProperty(ref _prepaidCardDetails, value);

            }
        }

        public List<CampanionCard> CampanionCards
        {
            get
            {
                return _campanionCards;
            }
            set
            {
                SetProperty(ref _campanionCards, value);

            }
        }

        public List<CampanionCard> RequestedCampanionCards
        {
            get
            {
                return _requestedCampanionCards;
            }
            set
            {
                SetProperty(ref _requestedCampanionCards, value);

            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// The PrepaidCardDetail argument is handed to ShowCampanionCards, which does not read it.
        /// </summary>
        public DelegateCommand<PrepaidCardDetail> NavigateToCampanionCardCommand => _NavigateToCampanionCardCommand ?? (_NavigateToCampanionCardCommand = new DelegateCommand<PrepaidCardDetail>(async (prepaidViewModel) => await ShowCampanionCards(prepaidViewModel)));
        DelegateCommand<PrepaidCardDetail> _NavigateToCampanionCardCommand;

        public DelegateCommand NavigateToShipmoneyApp => _NavigateToShipmoneyApp ?? (_NavigateToShipmoneyApp = new DelegateCommand(async () => await NavigateToStore()));

        DelegateCommand _NavigateToShipmoneyApp;

        public DelegateCommand<CampanionCard> CancelCampanionCardCommand => _cancelCampanionCardCommand ?? (_cancelCampanionCardCommand = new DelegateCommand<CampanionCard>(async (companionCard) => await CancelCompanionCard(companionCard)));
        DelegateCommand<CampanionCard> _cancelCampanionCardCommand;

        public DelegateCommand<CampanionCard> UpdateCampanionCardCommand => _updateCampanionCardCommand ?? (_updateCampanionCardCommand = new DelegateCommand<CampanionCard>(async (companionCard) => await UpdateCompanionCard(companionCard)));

        DelegateCommand<CampanionCard> _updateCampanionCardCommand;

        public DelegateCommand GoBackCommand => _goBackCommand ?? (_goBackCommand = new DelegateCommand(() => GoBack()));

        DelegateCommand _goBackCommand;

        public DelegateCommand ToggelCompanionCardCommand => _toggelCompanionCardCommand ?? (_toggelCompanionCardCommand = new DelegateCommand(() => ToggleShowCompanionCard()));

        DelegateCommand _toggelCompanionCardCommand;

        public DelegateCommand NavigateToAddCompanionPageCommand => _navigateToAddCompanionPageCommand ?? (_navigateToAddCompanionPageCommand = new DelegateCommand(async () => await NavigateToAddCompanionCard()));
        DelegateCommand _navigateToAddCompanionPageCommand;

        /// <summary>
        /// Executes only while Busy is false. ObservesProperty re-raises CanExecuteChanged whenever
        /// Busy changes, so the command is disabled during GetCards.
        /// </summary>
        public DelegateCommand CloseStatusCommand =>
            _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(async () => await CloseStatusCommandAction(), () => !Busy).ObservesProperty(() => Busy));

        DelegateCommand _closeStatusCommand;
        #endregion

        #region Constructor
        public PrepaidPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService,
            IEventAggregator eventAggregator,
           IPageDialogService dialogService, IScheduleService scheduleService, ITaskService taskService, ICrewService crewService, IPageDialogService pageDialogService)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _crewService = crewService;
            _pageDialogService = pageDialogService;
        }
        #endregion

        /// <summary>
        /// Resets the view flags before the base handler runs and then loads the cards.
        /// IsShipMoneyCard starts false so a stale value cannot trigger companion loading before
        /// GetCards decides it again.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            ShowCampanionCardList = false;
            base.OnNavigatedTo(parameters);
            ShowAddCompanionCard = false;
            IsShipMoneyCard = false;
            // These keys include the ones GetCards later reads through GetDynamicStringByKey, so
            // they must be loaded before GetCards runs.
            var keys = new List<string>() { "MyPrepaidCardTitle", "NoPrepaidMessage", "CardId", "ClientName", "BankName", "ActiveCard", "PreviousCard", "NoActiveCardMessage", "NoPreviousCardMessage" };
            SetSelectedLanguageByKey(keys);
            await GetCards();

            // The check must follow the awaited GetCards, because GetCards is where
            // IsShipMoneyCard is set.
            if (IsShipMoneyCard)
            {
                await SetCompanionCard();
            }
        }

        /// <summary>
        /// Returns false only when a load is already running. It returns true after a successful
        /// load and also after an exception has been reported.
        /// </summary>
        private async Task<bool> GetCards()
        {
            try
            {
                if (Busy)
                    return false;
                Busy = true;

                // The callback stores the service result in the field that SetCompanionCard later
                // reuses.
                await this.InvokeAsync(() =>
                   _crewService.GetPrepaidDetail(GetCurrentCancellationToken()),
                    (result) => prepaidCardDetails = result);

                if (prepaidCardDetails != null && prepaidCardDetails.Any())
                {
                    IsCardAvailable = false;
                    HideList = true;
                }
                else
                {
                    HideList = false;
                    IsCardAvailable = true;
                }

                // Substitutes an empty list so the Where calls below work when the fetch produced
                // null.
                var cards = prepaidCardDetails ?? new List<PrepaidCardDetail>();
                // IsActive is a string compared in lower case: "True" goes to the active group,
                // "FALSE" to the previous group, and any other text to neither. Each group is
                // ordered by RegistrationDate ascending. A null IsActive throws and lands in the
                // catch block.
                var ActiveCard = new PrepaidViewModel(GetDynamicStringByKey("ActiveCard"), cards.Where((x) => "true".Equals(x.IsActive.ToLower())).OrderBy((x) => x.RegistrationDate).ToList(), GetDynamicStringByKey("NoActiveCardMessage"));
                var PreviousCard = new PrepaidViewModel(GetDynamicStringByKey("PreviousCard"), cards.Where((x) => "false".Equals(x.IsActive.ToLower())).OrderBy((x) => x.RegistrationDate).ToList(), GetDynamicStringByKey("NoPreviousCardMessage"));

                // Takes the first active card in the service's order and compares its bank name
                // with "shipmoney" ignoring case. If there is no list, no active card or no bank
                // name, the null-conditional chain yields null and the result is false.
                IsShipMoneyCard = "shipmoney".Equals(prepaidCardDetails?.Where((x) => "true".Equals(x.IsActive.ToLower()))?.FirstOrDefault()?.BankName?.ToLower());

                // Both groups are always added, even when empty, so each one can show its own
                // empty-group message.
                var PrepaidCards = new ObservableCollection<PrepaidViewModel>{ ActiveCard,
                PreviousCard};
                this.PrepaidCards = PrepaidCards;

                return true;
            }
            catch (Exception x)
            {
                // The error is reported between setting IsPopUpDisplayed to true and back to
                // false.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, x);
                IsPopUpDisplayed = false;
                return true;
            }
            finally
            {
                // Clears Busy once the try block exits, whether it exits by return or by
                // exception.
                Busy = false;
            }

        }

        /// <summary>
        /// Returns from the companion list to the card list without reloading and without restoring
        /// the page title, unlike Back.
        /// </summary>
        private void GoBack()
        {
            ShowCampanionCardList = false;
            HideList = true;
        }

        private void ToggleShowCompanionCard()
        {
            ShowActiveCompanionCard = !ShowActiveCompanionCard;
        }

        private async Task NavigateToAddCompanionCard()
        {
            await Navigation.NavigateAsync("AddEditCompanionPage");
        }

        /// <summary>
        /// Asks for confirmation first, and nothing is sent if the user answers No. A successful
        /// cancel or a failure is shown through the status flags, and closing that status through
        /// CloseStatusCommand reloads the cards and companions. Any exception is swallowed here.
        /// </summary>
        private async Task CancelCompanionCard(CampanionCard campanionCard)
        {
            try
            {
                var result = await _pageDialogService.DisplayAlertAsync(SeafarerResources.Confirm, "Are you sure you want to cancel this Requested Companion Card", "Yes", "No");
                if (result)
                {
                    Result<string> response = null;

                    var request = new Dictionary<string, string>();
                    // The service receives the card's CcxId as the only key in the request
                    // dictionary.
                    request.Add("CcxId", campanionCard.CcxId);

                    await this.InvokeAsync(() =>
                        _crewService.CancelCompanionCardRequest(request, GetCurrentCancellationToken()),
                        (res) =>
                        {
                            response = res;
                        });

                    // The response stays null if InvokeAsync never called the callback, and that
                    // case is treated as a failure.
                    if (response != null && response.Success)
                    {
                        StatusVisibility = true;
                        SuccessVisibility = true;
                        UpdateFailed = false;

                        StatusText = "Request Cancel Successfull";
                    }
                    else
                    {
                        StatusVisibility = true;
                        SuccessVisibility = false;
                        UpdateFailed = true;
                        StatusText = "Error Try Again";
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies the card into a CompanionRequest, mapping the two print lines to forename and
        /// surname. It opens the same page that NavigateToAddCompanionCard uses, and the
        /// "CardUpdateRequest" parameter is what distinguishes an edit from an add.
        /// </summary>
        private async Task UpdateCompanionCard(CampanionCard campanionCard)
        {
            NavigationParameters parameters = new NavigationParameters();

            var companionCardUpdateRequest = new CompanionRequest();

            companionCardUpdateRequest.CompanionCustomerId = campanionCard.CompanionCustomerId;
            companionCardUpdateRequest.CcxId = campanionCard.CcxId;
            companionCardUpdateRequest.Forename = campanionCard.PrintLine1Forename;
            companionCardUpdateRequest.Surname = campanionCard.PrintLine2Surname;
            companionCardUpdateRequest.Email = campanionCard.Email;
            companionCardUpdateRequest.MobilePhone = campanionCard.MobilePhone;
            companionCardUpdateRequest.MobilePhoneCountry = campanionCard.MobilePhoneCountry;

            parameters.Add("CardUpdateRequest", companionCardUpdateRequest);


            await Navigation.NavigateAsync("AddEditCompanionPage", parameters);

        }

        /// <summary>
        /// Opens the store link from the global settings that matches the runtime platform. On any
        /// platform other than Android or iOS, or when the setting or its link is missing or blank,
        /// nothing happens.
        /// </summary>
        private async Task NavigateToStore()
        {
            GlobalSetting globalSetting = await GetGlobalSetting(false);

            if (Device.RuntimePlatform == "Android")
            {
                if (globalSetting != null && !string.IsNullOrWhiteSpace(globalSetting.SeafarerMobileShipmoneyPlayStore))
                {
                    await Launcher.OpenAsync(new Uri(globalSetting.SeafarerMobileShipmoneyPlayStore));
                }
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                if (globalSetting != null && !string.IsNullOrWhiteSpace(globalSetting.SeafarerMobileShipmoneyAppStore))
                {
                    await Launcher.OpenAsync(new Uri(globalSetting.SeafarerMobileShipmoneyAppStore));
                }
            }

        }

        /// <summary>
        /// Contains no await, so it completes synchronously. It replaces the application-wide title
        /// resource, which Back and CloseStatusCommandAction later restore from SeafarerResources.
        /// </summary>
        private async Task ShowCampanionCards(PrepaidCardDetail prepaidCards)
        {
            HideList = false;
            Application.Current.Resources["MyPrepaidCardTitle"] = "Companion Card(s)";
            ShowCampanionCardList = true;
        }

        /// <summary>
        /// Uses the earliest-registered active card, which can differ from the card GetCards used
        /// to set IsShipMoneyCard when several cards are active. Does nothing when no active card
        /// exists.
        /// </summary>
        private async Task SetCompanionCard()
        {
            var campanionCards = new List<CampanionCard>();

            var prepaidCard = prepaidCardDetails?.Where((x) => "true".Equals(x.IsActive.ToLower()))?.OrderBy((x) => x.RegistrationDate)?.FirstOrDefault();

            if (prepaidCard != null)
            {

                // The card's CrewId and Id are sent together with the status text "Active". The
                // result is still split locally into active and requested cards below.
                await this.InvokeAsync(() =>
                  _crewService.GetCampanionCards(prepaidCard.CrewId, prepaidCard.Id, "Active", GetCurrentCancellationToken()),
                   (result) =>
                   {
                       campanionCards = result;
                   });

                // maxCount stays 0 if the callback is not called, which keeps ShowAddCompanionCard
                // false.
                int maxCount = 0;
                await this.InvokeAsync(() =>
                   _crewService.GetMaxCompanionCardAllowed(GetCurrentCancellationToken()),
                    (result) =>
                    {
                        maxCount = result;
                    });

                int count = 0;
                if (campanionCards != null)
                {
                    // Both active and requested cards count toward the limit. For example, with a
                    // maximum of 3, two active cards and one requested card give a count of 3 and
                    // hide the add option, while one active and one requested card give 2 and show
                    // it.
                    count = campanionCards.Where((x) => "active".Equals(x.StatusName.ToLower()) || "requested".Equals(x.StatusName.ToLower())).Count();

                    // Each companion card inherits its parent card's image and bank name, and gets
                    // a display name made of forename, a space and surname.
                    foreach(var card in campanionCards)
                    {
                        card.CardImage = prepaidCard.CardImage;
                        card.DisplayName = card.PrintLine1Forename + " " + card.PrintLine2Surname;
                        card.BankName = prepaidCard.BankName;
                    }

                    CampanionCards = campanionCards.Where((x) => "active".Equals(x.StatusName.ToLower())).ToList();
                    RequestedCampanionCards = campanionCards.Where((x) => "requested".Equals(x.StatusName.ToLower())).ToList();

                    ActiveTitleLabel = "Active (" + CampanionCards.Count.ToString() + ")";
                    RequestedTitleLabel = "Requested (" + RequestedCampanionCards.Count.ToString() + ")";

                    // Opens the active tab when any active cards exist and the requested tab when
                    // only requested cards exist. With neither, it falls back to the active tab.
                    if (CampanionCards?.Count>0)
                    {
                        ShowActiveCompanionCard = true;
                    }
                    else if (RequestedCampanionCards?.Count > 0)
                    {
                        ShowActiveCompanionCard = false;
                    }
                    else
                    {
                        ShowActiveCompanionCard = true;
                    }

                }
                // When the companion list is null, count stays 0, so the add option depends only
                // on maxCount being positive.
                if (maxCount > count)
                {
                    // Callers run this method only when IsShipMoneyCard is true, so this normally
                    // resolves to true.
                    ShowAddCompanionCard = IsShipMoneyCard;
                }
                else
                {
                    ShowAddCompanionCard = false;
                }
            }
        }

        /// <summary>
        /// Restores the title and reloads the card list but does not call SetCompanionCard, so the
        /// companion lists and counts keep their previous values.
        /// </summary>
        protected override async Task Back()
        {
            try
            {
                Application.Current.Resources["MyPrepaidCardTitle"] = SeafarerResources.ResourceManager.GetString("MyPrepaidCardTitle");

                await GetCards();
                ShowCampanionCardList = false;
            }
            catch (Exception x)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, x);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// Hides the status panel, restores the title, and reloads the cards. Companion cards are
        /// reloaded only when the fresh load still finds a ship-money card, so a cancelled request
        /// shows up in the counts.
        /// </summary>
        private async Task CloseStatusCommandAction()
        {
            try
            {
                StatusVisibility = false;
                Application.Current.Resources["MyPrepaidCardTitle"] = SeafarerResources.ResourceManager.GetString("MyPrepaidCardTitle");
                await GetCards();
                ShowCampanionCardList = false;
                if (IsShipMoneyCard)
                {
                    await SetCompanionCard();
                }
            }
            catch (Exception x)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, x);
                IsPopUpDisplayed = false;
            }
        }
    }
}
