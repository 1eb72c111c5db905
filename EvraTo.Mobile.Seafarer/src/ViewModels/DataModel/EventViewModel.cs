/*
 * Turns a ScheduleEvent into a calendar item for display. GetEventViewModel is the entry point.
 * Its static helpers derive the category, status, start and end dates and locations from the
 * entity's fields. The Category and Status setters then fill in the icon and colours. Init builds
 * the duration, the accept/reject flag and the date and time labels from the finished values. Init
 * must run after every other property is set, because it reads Entity, SAS_ID, both dates and
 * Category together.
 */
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels.DataModel
{
    /// <summary>
    /// The numeric values matter: GetEventCategory casts a raw ScheduleType straight to this enum
    /// when no other rule matches.
    /// </summary>
    public enum EventCategory
    {
        Service = 0, Flight = 1, OnlineMeeting = 2, Task = 3, PhysicalMeeting = 4
    }
    /// <summary>
    /// Respond is the zero value, but an unset status is a null EventStatus?, not Respond.
    /// </summary>
    public enum EventStatus
    {
        Respond, Accepted, Rejected
    }

    /// <summary>
    /// Plain properties set their field without raising PropertyChanged, so later changes to them
    /// are not pushed to bindings. Only the members written through SetProperty notify.
    /// </summary>
    public class EventViewModel : BindableBase, IAppointment, IScrollItem, IConfigurableScrollItem, INotifyPropertyChanged
    {
        DateTime startDate;
        public DateTime StartDate
        {
            get => startDate;
            set => startDate = value;
        }
        DateTime endDate;
        public DateTime EndDate
        {
            get => endDate;
            set => endDate = value;
        }
        string title;
        public string Title
        {
            get => title;
            set => title = value;
        }

        Color categoryColor;
        public Color CategoryColor { get => categoryColor; set => categoryColor = value; }

        Color statusColor;
        public Color StatusColor { get => statusColor; set => statusColor = value; }

        Color color;
        public Color Color { get => color; set => color = value; }

        bool isAllDay;
        public bool IsAllDay
        {
            get => isAllDay;
            set => isAllDay = value;
        }

        string detail;
        public string Detail
        {
            get => detail;
            set => detail = value;
        }
        ScrollToConfiguration config;
        public ScrollToConfiguration Config
        {
            get => config;
            set => config = value;
        }

        string icon;
        public string Icon
        {
            get => icon;
            set => icon = value;
        }

        string locationIcon;
        public string LocationIcon
        {
            get => locationIcon;
            set => locationIcon = value;
        }

        EventCategory category;
        public EventCategory Category
        {
            get
            {
                return category;
            }
            set
            {
                category = value;
                // Keeps the icon and colours in step with the category; assigning the same value
                // again still recomputes them.
                SetCategory();
            }
        }
        EventStatus? status;
        public EventStatus? Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                // Recomputes StatusColor on every assignment, including null, which maps to white.
                SetStatus();
            }
        }
        string startLocation;
        public string StartLocation
        {
            get
            {
                return startLocation;
            }
            set
            {
                startLocation = value;
            }
        }
        string endLocation;
        public string EndLocation
        {
            get
            {
                return endLocation;
            }
            set
            {
                endLocation = value;
            }
        }
        /// <summary>
        /// A value of 1 switches the start date, start location and duration onto the entity's end
        /// fields; see GetStartDate, GetStartLocation and Init.
        /// </summary>
        public int? SAS_ID { get; set; }

        string duration;
        public string Duration { get => duration; set => SetProperty(ref duration, value); }

        string timeLabel;
        public string TimeLabel { get => timeLabel; set => SetProperty(ref timeLabel, value); }

        string timeSubLabel;
        public string TimeSubLabel { get => timeSubLabel; set => SetProperty(ref timeSubLabel, value); }

        bool showAcceptRejectButton = false;
        public bool ShowAcceptRejectButton { get => showAcceptRejectButton; set => SetProperty(ref showAcceptRejectButton, value); }
        bool isOneDayEvent;
        string dateLabel;
        public string DateLabel { get => dateLabel; set => SetProperty(ref dateLabel, value); }
        public string Rank { get; set; }
        public ScheduleEvent Entity { get; set; }
        public string Id { get; set; }

        string contactName;
        public string ContactName { get => contactName; set => SetProperty(ref contactName, value); }

        string contactJobTitle;
        public string ContactJobTitle { get => contactJobTitle; set => SetProperty(ref contactJobTitle, value); }

        string contactNumber;
        public string ContactNumber { get => contactNumber; set => SetProperty(ref contactNumber, value); }

        string alternateContactNumber;
        public string AlternateContactNumber { get => alternateContactNumber; set => SetProperty(ref alternateContactNumber, value); }

        string contactEmail;
        public string ContactEmail { get => contactEmail; set => SetProperty(ref contactEmail, value); }

        List<CalenderEventSession> session;
        public List<CalenderEventSession> Session { get => session; set => SetProperty(ref session, value); }

        public int ItemIndex { get; set; }// if this item belong to a group, then this is the index within the group

        public EventViewModel()
        {
            // Created up front so Config is non-null from construction.
            Config = new ScrollToConfiguration();
        }

        /// <summary>
        /// Derives Icon, CategoryColor and LocationIcon from Category, then copies the category
        /// colour into Color, the colour exposed through the appointment interface. Service and
        /// Flight leave LocationIcon untouched.
        /// </summary>
        public void SetCategory()
        {
            switch (Category)
            {
                case EventCategory.Service:
                    Icon = "resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.Vessel.svg";
                    CategoryColor = Color.FromHex("#f0bc0e");
                    break;
                case EventCategory.Flight:
                    Icon = "resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.Plane.svg";
                    // Looked up in the application's resources, so Application.Current must exist
                    // and hold this key or the lookup fails.
                    CategoryColor = (Color)Application.Current.Resources["rosyPink"];
                    break;
                case EventCategory.OnlineMeeting:
                    Icon = "resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.Online.svg";
                    CategoryColor = Color.FromHex("#3b9aeb");
                    LocationIcon = "\uf0ac";//fa-globe
                    break;
                // Task falls through and shares the physical-meeting icon, colour and location
                // glyph.
                case EventCategory.Task:
                case EventCategory.PhysicalMeeting:
                    Icon = "resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.Physical.svg";
                    CategoryColor = Color.FromHex("#6766cc");
                    LocationIcon = "\uf3c5";//fa-map-marker-alt
                    break;
                // Reached by ScheduleType values outside 0 to 4, for example 7, which
                // GetEventCategory casts through unchanged; only the colour is set, so any earlier
                // Icon stays.
                default:
                    CategoryColor = Color.White;
                    break;
            }
            Color = CategoryColor;
        }
        /// <summary>
        /// Maps Status to an application resource colour; null and any undefined value fall to
        /// white, and the three keys must exist in the resources.
        /// </summary>
        public void SetStatus()
        {
            switch (Status)
            {
                case EventStatus.Respond:
                    StatusColor = (Color)Application.Current.Resources["StatusAmber"];
                    break;
                case EventStatus.Accepted:
                    StatusColor = (Color)Application.Current.Resources["StatusGreen"];
                    break;
                case EventStatus.Rejected:
                    StatusColor = (Color)Application.Current.Resources["StatusRed"];
                    break;
                default:
                    StatusColor = Color.White;
                    break;
            }
        }
        public void Init()
        {
            // Reset first so that a repeated Init starts from hidden.
            ShowAcceptRejectButton = false;
            // && binds tighter than ||, so a Task needs ResponseId 60 while online and physical
            // meetings always get the buttons. Entity is only dereferenced for a Task.
            if (Category == EventCategory.Task && Entity.ResponseId == 60 || Category == EventCategory.OnlineMeeting
                || Category == EventCategory.PhysicalMeeting) ShowAcceptRejectButton = true;

            // Counts calendar days inclusively: a start on day 3 and an end on day 7 give 4 + 1 =
            // "5 days". For SAS_ID 1 the view model start was replaced by the end date, so the
            // entity's own dates are used. If either is null, TotalDays falls back to 0 and the
            // result is "1 days".
            Duration = SAS_ID != 1 ? $"{Math.Ceiling((EndDate.Date - StartDate.Date).TotalDays) + 1} days" : $"{Math.Ceiling((Entity.EndDate?.Date - Entity.StartDate?.Date)?.TotalDays ?? 0) + 1} days";

            // Locals shadow the fields of the same names; the properties are assigned once at the
            // end, so each raises a single change notification.
            string timeLabel = string.Empty, dateLabel = string.Empty, timeSublabel = string.Empty;
            // MinValue marks a missing start, which leaves all three labels empty.
            if (StartDate != DateTime.MinValue)
            {
                dateLabel = $"{StartDate:dddd, d MMMM yyyy}";
                // TimeSpan(0) formatted as hhmm is "0000", so a start at exactly midnight counts
                // as date-only: TimeLabel gets just the weekday and TimeSubLabel stays empty.
                if (StartDate.ToString("HHmm") != (new TimeSpan(0).ToString("hhmm")))
                {
                    // In an English culture, a Monday 9:00 AM start gives "Monday, 9:00 AM"; the
                    // sub-label format has a leading space, so it gives " 9:00 AM".
                    timeLabel = $"{StartDate:dddd}, {StartDate:h:mm tt}";
                    timeSublabel = $"{StartDate: h:mm tt}";
                }
                else timeLabel += $"{StartDate:dddd}";
                // Without an end date, the labels describe the start only.
                if (EndDate != DateTime.MinValue)
                {
                    // A multi-day event extends the date label into a range; an end at midnight is
                    // shown as a date without a time.
                    if (StartDate.Date != EndDate.Date)
                    {
                        dateLabel += $" - {EndDate:dddd, d MMMM yyyy}";
                        if (EndDate.ToString("HH:mm") != "00:00")
                        {
                            timeLabel += $" - {EndDate:dd MMM, h:mm tt}";
                            timeSublabel += $" - {EndDate:h:mm tt}";
                        }
                        else
                            timeLabel += $" - {EndDate:ddd, dd MMMM}";
                    }
                    else
                    {
                        // On the same day the date label stays single and only a non-midnight end
                        // adds a time: 9:00 AM to 5:30 PM gives "Monday, 9:00 AM - 5:30 PM".
                        if (EndDate.ToString("HH:mm") != "00:00")
                        {
                            timeLabel += $" - {EndDate:h:mm tt}";
                            timeSublabel += $" - {EndDate:h:mm tt}";
                        }
                    }
                }
            }
            TimeSubLabel = timeSublabel;
            TimeLabel = timeLabel;
            DateLabel = dateLabel;
        }
        /// <summary>
        /// Builds a fully initialised item from an entity. Initializer assignments run in the
        /// listed order, and Category comes last so its setter sees the finished object. Init
        /// follows because it needs every field. Rank and Detail both take the description.
        /// </summary>
        public static EventViewModel GetEventViewModel(ScheduleEvent entity)
        {
            // An empty or null end location is shown as "TBC".
            EventViewModel eventViewModel = new EventViewModel()
            {
                Entity = entity,
                Id = entity.Id,
                Title = entity.Title,
                Detail = entity.Description,
                StartDate = GetStartDate(entity),
                EndDate = GetEndDate(entity),
                StartLocation = GetStartLocation(entity),
                EndLocation = string.IsNullOrEmpty(entity.EndLocation) ? "TBC" : entity.EndLocation,
                Rank = entity.Description,
                Status = GetStatus(entity),
                SAS_ID = entity.SAS_ID,
                Category = GetEventCategory(entity)
            };
            eventViewModel.Init();
            return eventViewModel;
        }

        /// <summary>
        /// SAS_ID 1 uses the end location as the start and returns it as is, even when empty;
        /// otherwise an empty start location becomes "TBC".
        /// </summary>
        public static string GetStartLocation(ScheduleEvent entity)
        {
            if(entity.SAS_ID == 1)
            {
                return entity.EndLocation;
            }
            else if (!string.IsNullOrEmpty(entity.StartLocation))
            {
                return entity.StartLocation;
            }
            return "TBC";
        }
        /// <summary>
        /// Service and non-Task events take EndDate directly, or MinValue when it is null. A Task
        /// without EndDate falls back to the EndDateUTC field of the AdditionalData JSON.
        /// </summary>
        static DateTime GetEndDate(ScheduleEvent entity)
        {
            EventCategory eventCategory = GetEventCategory(entity);
            if (eventCategory == EventCategory.Service)
            {
                return entity?.EndDate ?? DateTime.MinValue;
            }
            else if (eventCategory == EventCategory.Task)
            {
                if (entity.EndDate == null)
                {
                    var jsonData = string.Empty;
                    try
                    {
                        // Blank AdditionalData skips straight to MinValue.
                        if (!string.IsNullOrWhiteSpace(entity.AdditionalData))
                        {
                            var json = JObject.Parse(entity.AdditionalData);
                            var token = json["EndDateUTC"];
                            // The token text is kept before conversion so that the catch can retry
                            // with DateTime.Parse.
                            jsonData = token.ToString();
                            return token.ToObject<DateTime>();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reached when parsing or conversion fails. A missing EndDateUTC key makes
                        // token null, so jsonData is still empty, this Parse throws too and the
                        // result is MinValue.
                        try
                        {
                            return DateTime.Parse(jsonData);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    return DateTime.MinValue;
                }
            }
            return entity.EndDate ?? DateTime.MinValue;
        }
        /// <summary>
        /// Mirrors GetEndDate. For a Service event with SAS_ID 1 the end date doubles as the start,
        /// matching GetStartLocation.
        /// </summary>
        static DateTime GetStartDate(ScheduleEvent entity)
        {
            EventCategory eventCategory = GetEventCategory(entity);
            if (eventCategory == EventCategory.Service)
            {
                return entity.SAS_ID == 1 ? (entity?.EndDate ?? DateTime.MinValue) : (entity.StartDate ?? DateTime.MinValue);
            }
            else if (eventCategory == EventCategory.Task)
            {
                if (entity.StartDate == null)
                {
                    string jsonData = string.Empty;
                    try
                    {
                        // AdditionalData takes priority; ResponseData is used only when
                        // AdditionalData is blank and ResponseId is 30.
                        if (!string.IsNullOrWhiteSpace(entity.AdditionalData))
                        {
                            var json = JObject.Parse(entity.AdditionalData);
                            var token = json["StartDateUTC"];
                            jsonData = token.ToString();
                            return token.ToObject<DateTime>();
                        }
                        else if (entity.ResponseId == 30 && !string.IsNullOrWhiteSpace(entity.ResponseData))
                        {
                            var json = JObject.Parse(entity.ResponseData);
                            var token = json["Text"];
                            jsonData = token.ToString();
                            // The Text value is a day-month-year string, so the serializer is
                            // given the dd-MM-yyyy pattern to read it.
                            return token.ToObject<DateTime>(new JsonSerializer()
                            {
                                DateFormatString = "dd-MM-yyyy"
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Falls back to culture-dependent DateTime.Parse of the captured token
                        // text; any remaining failure yields MinValue.
                        try
                        {
                            return DateTime.Parse(jsonData);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    return DateTime.MinValue;
                }
            }
            return entity.StartDate ?? DateTime.MinValue;
        }
        /// <summary>
        /// Matches the status text case-insensitively and accepts both the short and past-tense
        /// forms. Unrecognised text returns default, which for EventStatus? is null, not Respond.
        /// </summary>
        static EventStatus? GetStatus(ScheduleEvent entity)
        {
            if (entity.Status.IsNotNullOrWhiteSpace())
            {
                if (entity.Status.ToLowerInvariant() == "accept" || entity.Status.ToLowerInvariant() == "accepted")
                {
                    return EventStatus.Accepted;
                }
                else if (entity.Status.ToLowerInvariant() == "reject" || entity.Status.ToLowerInvariant() == "rejected")
                {
                    return EventStatus.Rejected;
                }
                else if (entity.Status.ToLowerInvariant() == "respond")
                {
                    return EventStatus.Respond;
                }

            }
            else
            {
                // A blank status on a Task (ScheduleType 3) with TaskStatus 0 and ResponseId 60
                // still awaits a reply; the same ResponseId gates the Task buttons in Init.
                if (entity.ScheduleType == 3 && entity.TaskStatus == 0 && entity.ResponseId == 60)
                {
                    return EventStatus.Respond;
                }
            }
            return default;
        }
        /// <summary>
        /// Rules apply in order. ScheduleType 3 wins over EventType, so a task with EventType 1
        /// stays Task. Otherwise EventType 1 or 2 picks a meeting type, and anything else casts
        /// ScheduleType, so 0 becomes Service and 1 becomes Flight.
        /// </summary>
        static EventCategory GetEventCategory(ScheduleEvent entity)
        {
            if (entity.ScheduleType == 3)
            {
                return EventCategory.Task;
            }
            else if (entity.EventType == 1)
            {
                return EventCategory.OnlineMeeting;
            }
            else if (entity.EventType == 2)
            {
                return EventCategory.PhysicalMeeting;
            }
            return (EventCategory)entity.ScheduleType;
        }
    }
}
