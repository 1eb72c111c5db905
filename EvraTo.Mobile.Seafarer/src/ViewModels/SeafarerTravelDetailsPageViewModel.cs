/*
 * Shows one travel booking and lets the seafarer accept or reject it. OnNavigatingTo sets the
 * title and takes a booking passed as TravelTask. It then fetches either a Fly2C record or a
 * regular booking by Id, and both paths end in FirstOrDefaultTravelResponse, the booking every
 * later step reads. A booking with crew and travel ids but no read date gets a read date posted,
 * and the notification flags are cleared and saved last. Accepting saves the response and reloads
 * the booking; rejecting goes through a popup bound to this view model, whose reason text is sent
 * with the save.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Enums;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class SeafarerTravelDetailsPageViewModel : SeafarerBaseViewModel
    {
        /// <summary>
        /// This is the booking on screen. It is replaced by SetTravelReponse or
        /// SetTravelReponseForFly2C, and its crew and travel ids are read when saving a response or
        /// a read date.
        /// </summary>
        private TravelResponse _firstOrDefaultTravelResponse;
        private readonly ISettingService _settingService;
        private IAppSettings _appSettings;
        private string _rejectingTravelBookingReason;
        private DelegateCommand<string> _openCloseRejectTravelBookingPopupCommand;
        private DelegateCommand<string> _acceptRejectTravelBookingCommand;
        private readonly ITravelService _travelService;
        private List<TravelResponse> _travelDetails;
        private readonly IPageDialogService _dialogService;
        private int _rejectingTravelBookingReasonCharCount;
        private List<TravelResponse> _travelResponsesFromDb;
        /// <summary>
        /// Created once with the view model; OnNavigatingTo sets IsRead on this same instance and
        /// saves it.
        /// </summary>
        private IsNotificationReadTable _isNotificationRead = new IsNotificationReadTable();

        public SeafarerTravelDetailsPageViewModel(IExceptionService exService, ISecurityService securityService, ISettingService setting, INavigationService navigationService, IEventAggregator eventAggregator, IAppSettings appSettings, ITravelService travelService, IPageDialogService pageDialogService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _settingService = setting;
            _appSettings = appSettings;
            _travelService = travelService;
            _dialogService = pageDialogService;
        }

        public TravelResponse FirstOrDefaultTravelResponse
        {
            get { return _firstOrDefaultTravelResponse; }
            set { SetProperty(ref _firstOrDefaultTravelResponse, value); }
        }

        public IsNotificationReadTable IsNotificationRead
        {
            get { return _isNotificationRead; }
            set { SetProperty(ref _isNotificationRead, value); }
        }

        public string RejectingTravelBookingReason
        {
            get { return _rejectingTravelBookingReason; }
            set
            {
                SetProperty(ref _rejectingTravelBookingReason, value);
                // Keeps the count in step with the text: for example, "Late" gives 4, and null or
                // empty gives 0.
                RejectingTravelBookingReasonCharCount = string.IsNullOrEmpty(value) ? 0 : value.Length;
            }
        }

        public List<TravelResponse> TravelDetails
        {
            get { return _travelDetails; }
            set { SetProperty(ref _travelDetails, value); }
        }

        public int RejectingTravelBookingReasonCharCount
        {
            get { return _rejectingTravelBookingReasonCharCount; }
            set { SetProperty(ref _rejectingTravelBookingReasonCharCount, value); }
        }

        public List<TravelResponse> TravelResponsesFromDb
        {
            get { return _travelResponsesFromDb; }
            set { SetProperty(ref _travelResponsesFromDb, value); }
        }

        /// <summary>
        /// Both commands are built on first access and then reused. The popup command takes "Open"
        /// or "Close" and the booking command takes "Accepted" or "Rejected"; any other string
        /// matches no branch and does nothing.
        /// </summary>
        public DelegateCommand<string> OpenCloseRejectTravelBookingPopupCommand => _openCloseRejectTravelBookingPopupCommand ?? (_openCloseRejectTravelBookingPopupCommand = new DelegateCommand<string>(OpenCloseTravelBookingRejectPopup));
        public DelegateCommand<string> AcceptRejectTravelBookingCommand => _acceptRejectTravelBookingCommand ?? (_acceptRejectTravelBookingCommand = new DelegateCommand<string>(AcceptRejectTravelBooking));

        /// <summary>
        /// Runs from AcceptRejectTravelBookingCommand. Being async void, it hands control back to
        /// the command at its first await.
        /// </summary>
        private async void AcceptRejectTravelBooking(string parameter)
        {
            if (parameter == "Accepted")
            {
                // The booking is reloaded even when the save fails, because the bool from the save
                // is ignored.
                await SaveAcceptRejectTravelBooking(TravelResponseStatus.Accepted);
                await GetTravel(FirstOrDefaultTravelResponse?.TravelId);
            }
            else if (parameter == "Rejected")
            {
                // The save runs before the reason is cleared, so the typed reason is the one sent.
                // The popup is then closed and the booking reloaded to show its new state.
                await SaveAcceptRejectTravelBooking(TravelResponseStatus.Rejected);
                CloseTravelBookingRejectPopup();
                RejectingTravelBookingReason = string.Empty;
                await GetTravel(FirstOrDefaultTravelResponse?.TravelId);
            }
        }

        private async Task<bool> SaveAcceptRejectTravelBooking(TravelResponseStatus travelResponseStatus)
        {
            // Stays false when there is no current booking or it lacks a crew or travel id, and in
            // that case no request is made. Otherwise it holds whatever InvokeAsync hands to the
            // callback.
            bool IsAcceptRejectTravelBookingSaveSuccess = false;
            if (FirstOrDefaultTravelResponse != null && !string.IsNullOrEmpty(FirstOrDefaultTravelResponse.CrewId) && !string.IsNullOrEmpty(FirstOrDefaultTravelResponse.TravelId))
            {
                AcceptRejectTravelBooking acceptRejectTravelBooking = new AcceptRejectTravelBooking()
                {
                    CrewId = FirstOrDefaultTravelResponse.CrewId,
                    RejectReason = RejectingTravelBookingReason,
                    TravelId = FirstOrDefaultTravelResponse.TravelId,
                    ResponseStatus = travelResponseStatus
                };

                await InvokeAsync(() => _travelService.AcceptRejectTravelBooking(acceptRejectTravelBooking, GetCurrentCancellationToken()), result =>
                {
                    IsAcceptRejectTravelBookingSaveSuccess = result;
                });
            }

            return IsAcceptRejectTravelBookingSaveSuccess;
        }

        private void OpenCloseTravelBookingRejectPopup(string parameter)
        {
            if (parameter == "Open")
            {
                // The reason is cleared before the popup opens, so each rejection starts with
                // empty text and a count of 0.
                RejectingTravelBookingReason = string.Empty;
                // The popup gets this view model as its BindingContext, so bindings inside it
                // resolve against the properties and commands here. The push is not awaited.
                PopupNavigation.Instance.PushAsync(new RejectTravelBookingPopUp
                {
                    BindingContext = this
                }, true);
            }
            else if (parameter == "Close")
            {
                RejectingTravelBookingReason = string.Empty;
                CloseTravelBookingRejectPopup();
            }
        }

        public void CloseTravelBookingRejectPopup()
        {
            // Pops the most recent popup on the Rg.Plugins popup stack, with animation, without
            // awaiting it.
            PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Fetches a single booking by Id as the current one. Local storage holds one booking: it
        /// is saved when nothing is stored and replaced only when the TravelId differs. If nothing
        /// comes back, the booking already shown is the one stored.
        /// </summary>
        private async Task<bool> GetTravel(string Id)
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }

                // Stored bookings are read before the fetch, so the comparison below uses what an
                // earlier visit saved.
                TravelResponsesFromDb = await _settingService.GetTravelResponse();

                TravelResponse travelResponse = null;
                // The Id can be null here when AcceptRejectTravelBooking runs with no current
                // booking, since it passes TravelId through ?. to this method.
                await InvokeAsync(() => _travelService.GetTravelDetailsById(Id, GetCurrentCancellationToken()), result =>
                {
                    travelResponse = result;
                });
                // A null result leaves the current booking untouched; that booking may be the one
                // passed in as TravelTask.
                if (travelResponse != null)
                {
                    SetTravelReponse(travelResponse);
                }

                if (FirstOrDefaultTravelResponse != null)
                {
                    // Only a null read counts as nothing stored, and an empty list matches neither
                    // branch. Example: with stored TravelId "A" and current "B", "A" is deleted
                    // and "B" saved; with stored "A" and current "A", nothing is written.
                    if (TravelResponsesFromDb == null)
                    {
                        await _settingService.SaveTravelResponse(FirstOrDefaultTravelResponse);
                    }
                    else if (TravelResponsesFromDb.Any() && TravelResponsesFromDb.FirstOrDefault().TravelId != FirstOrDefaultTravelResponse.TravelId)
                    {
                        await _settingService.DeleteTravelResponse();
                        await _settingService.SaveTravelResponse(FirstOrDefaultTravelResponse);
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                // The error is reported through Exception.Error with IsPopUpDisplayed raised
                // around the call, and returning false tells the caller the load failed.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// Fetches a Fly2C booking by wrapping the Id in a one-element array and shows the first
        /// record returned. Unlike GetTravel, it neither reads nor writes local storage.
        /// </summary>
        private async Task<bool> GetFly2CTravel(string Id)
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }

                List<Fly2cTravelResponse> travelResponse = null;
                string[] parameter = new[] { Id };
                await InvokeAsync(() => _travelService.GetFly2CTravelDetails(parameter, GetCurrentCancellationToken()), result =>
                {
                    travelResponse = result;
                });
                // A null list keeps the current booking; otherwise the first record is converted
                // into a TravelResponse.
                if (travelResponse != null)
                {
                    SetTravelReponseForFly2C(travelResponse.FirstOrDefault());
                }

                return true;
            }
            catch (System.Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// Posts the current UTC time as the read date for FirstOrDefaultTravelResponse, which must
        /// be non-null; OnNavigatingTo checks this and both ids first. Returns the service result,
        /// or false when there is no connection or an exception is thrown.
        /// </summary>
        private async Task<bool> UpdateTravelReadDate()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }

                // UTC time is formatted with a literal "Z" suffix. Example: 14:05 UTC becomes
                // "…T14:05:00.000Z".
                string formattedTravelReadDate = System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                TravelReadDate travelReadDate = new TravelReadDate()
                {
                    CrewId = FirstOrDefaultTravelResponse.CrewId,
                    ReadDate = formattedTravelReadDate,
                    TravelId = FirstOrDefaultTravelResponse.TravelId
                };

                bool isUpdateTravelReadDateSuccess = false;
                await InvokeAsync(() => _travelService.UpdateTravelReadDate(travelReadDate, GetCurrentCancellationToken()),
                        result =>
                        {
                            isUpdateTravelReadDateSuccess = result;
                        });

                return isUpdateTravelReadDateSuccess;
            }
            catch (System.Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            try
            {
                base.OnNavigatingTo(parameters);
                List<string> keys = new List<string>() { "TravelPriorityDesp", "Departure", "Arrival", "FlightDetails", "BookingRefPNR", "TravelProviderScheduled", "HotelInstructions", "Transfers" };
                SetSelectedLanguageByKey(keys);
                if (parameters.ContainsKey(NavigationParams.PageTitle))
                {
                    PageTitle = parameters.GetValue<string>(NavigationParams.PageTitle);
                }
                else
                {
                    PageTitle = SeafarerResources.travelDetails;
                }
                TravelResponse travelResponse = null;
                if (parameters.ContainsKey("TravelTask"))
                    travelResponse = parameters.GetValue<TravelResponse>("TravelTask");
                if (travelResponse != null)
                {
                    // A passed booking is shown only when both Status and TravelProvider are
                    // nonzero, and SetTravelReponse turns both into display names.
                    if (travelResponse.Status != 0 && travelResponse.TravelProvider != 0)
                    {
                        SetTravelReponse(travelResponse);
                    }
                }
                // A Fly2C key picks the Fly2C fetch; otherwise a TravelTaskId picks the regular
                // one. Both read the id from TravelTaskId, and a fetched booking replaces the one
                // set from TravelTask.
                if (parameters.ContainsKey("Fly2C"))
                {
                    string id = parameters.GetValue<string>(NavigationParams.TravelTaskId);
                    await GetFly2CTravel(id);
                }
                else if (parameters.ContainsKey(NavigationParams.TravelTaskId))
                {
                    string id = parameters.GetValue<string>(NavigationParams.TravelTaskId);
                    await GetTravel(id);
                }

                // The read date is posted only for a booking with both ids and an empty ReadDate,
                // so a booking that already has a ReadDate is not posted again.
                if (FirstOrDefaultTravelResponse != null)
                {
                    if (!string.IsNullOrEmpty(FirstOrDefaultTravelResponse.CrewId) && !string.IsNullOrEmpty(FirstOrDefaultTravelResponse.TravelId))
                    {
                        if (string.IsNullOrEmpty(FirstOrDefaultTravelResponse.ReadDate))
                        {
                            await UpdateTravelReadDate();
                        }
                    }
                }

                // This runs whether or not the fetches succeeded, because GetTravel,
                // GetFly2CTravel and UpdateTravelReadDate catch their own errors. An exception
                // thrown directly in this method skips it.
                IsCalenderNotifiationVisible = false;
                _appSettings.IsCalendarNotificationVisible = IsCalenderNotifiationVisible;
                IsNotificationRead.IsRead = true;
                await _settingService.SaveReadNotificationFlag(IsNotificationRead);
            }
            catch (System.Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        private void SetTravelReponse(TravelResponse travelResponse)
        {
            // Status and TravelProvider are cast to enums and shown by the Name of their
            // attribute. For TravelProvider.Other, the name sent with the booking is kept instead.
            // The object passed in is changed in place before it becomes the current booking.
            TravelBookingStatus travelBookingStatus = (TravelBookingStatus)travelResponse.Status;
            travelResponse.BookingStatusDescription = travelBookingStatus.GetEnumAttribute().Name;
            TravelProvider travelProvider = (TravelProvider)travelResponse.TravelProvider;
            travelResponse.TravelProviderName = travelProvider == TravelProvider.Other ? travelResponse.TravelProviderName : travelProvider.GetEnumAttribute().Name;

            FirstOrDefaultTravelResponse = travelResponse;
        }

        private void SetTravelReponseForFly2C(Fly2cTravelResponse travelResponseFly2C)
        {
            TravelBookingStatus travelBookingStatus = (TravelBookingStatus)travelResponseFly2C.BookingStatus;
            // Builds a new TravelResponse from the Fly2C record. The crew id comes from
            // GetSeafarereCrewID, PNR becomes BookingReference, TriId becomes TravelId, and From,
            // To and both dates are copied. The numeric Status and TravelProvider fields are not
            // set.
            TravelResponse travelResponse = new TravelResponse()
            {
                CrewId = GetSeafarereCrewID(),
                BookingStatusDescription = travelBookingStatus.GetEnumAttribute().Name,
            };
            TravelProvider travelProvider = TravelProvider.Fly2C;
            travelResponse.TravelProviderName = travelProvider == TravelProvider.Other ? travelResponse.TravelProviderName : travelProvider.GetEnumAttribute().Name;
            travelResponse.BookingReference = travelResponseFly2C.PNR;
            travelResponse.From = travelResponseFly2C.From;
            travelResponse.To = travelResponseFly2C.To;
            travelResponse.TravelId = travelResponseFly2C.TriId;
            travelResponse.DepartureDate = travelResponseFly2C.DepartureDateTime;
            travelResponse.ArrivalDate = travelResponseFly2C.ArrivalDateTime;
            FirstOrDefaultTravelResponse = travelResponse;
        }
    }
}
