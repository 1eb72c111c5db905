// Stand-in for Telerik's RadCalendar (Telerik.XamarinForms.Input): lists the appointments that fall in the day,
// week or month of the selected date (all of them in agenda mode); tapping one raises AppointmentTapped.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    /// <summary>
    /// Unlike Telerik's calendar, this stub draws no month grid or day timeline. Its whole content
    /// is one list of appointments, so each view mode only changes which appointments are listed.
    /// </summary>
    public class RadCalendar : ContentView
    {
        public static readonly BindableProperty AppointmentsSourceProperty = BindableProperty.Create(nameof(AppointmentsSource), typeof(IEnumerable), typeof(RadCalendar),
            propertyChanged: (bindable, oldValue, newValue) => ((RadCalendar)bindable).ShowAppointments());

        private readonly ListView _appointments = new ListView { SelectionMode = ListViewSelectionMode.None };
        private CalendarViewMode _viewMode;
        private DateTime? _selectedDate;

        public RadCalendar()
        {
            _appointments.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, nameof(IAppointment.Title));
                cell.SetBinding(TextCell.DetailProperty, nameof(IAppointment.StartDate));
                return cell;
            });
            _appointments.ItemTapped += (sender, e) => AppointmentTapped?.Invoke(this, new AppointmentTappedEventArgs((IAppointment)e.Item));
            Content = _appointments;
        }

        public event EventHandler<AppointmentTappedEventArgs> AppointmentTapped;

        /// <summary>
        /// Never raised in this stub, which has no cells to tap, whereas Telerik's calendar raises
        /// it when a cell is tapped.
        /// </summary>
        public event EventHandler<CalendarCell> CellTapped;

        public IEnumerable AppointmentsSource
        {
            get => (IEnumerable)GetValue(AppointmentsSourceProperty);
            set => SetValue(AppointmentsSourceProperty, value);
        }

        public CalendarViewMode ViewMode
        {
            get => _viewMode;
            set
            {
                _viewMode = value;
                ShowAppointments();
            }
        }

        public DateTime? SelectedDate
        {
            get => _selectedDate;
            set
            {
                _selectedDate = value;
                ShowAppointments();
            }
        }

        /// <summary>
        /// This, DayViewStyle and AgendaViewSettings are only stored and change nothing that is
        /// shown, whereas Telerik's calendar uses them to lay out and style its day and agenda
        /// views.
        /// </summary>
        public DayViewSettings DayViewSettings { get; set; }

        public DayViewStyle DayViewStyle { get; set; }

        public AgendaViewSettings AgendaViewSettings { get; set; }

        /// <summary>Scrolls to the first listed appointment that starts at or after the given time of day.</summary>
        public void ScrollTimeIntoView(TimeSpan time)
        {
            var appointment = _appointments.ItemsSource?.Cast<IAppointment>().FirstOrDefault(a => a.StartDate.TimeOfDay >= time);
            if (appointment != null)
                _appointments.ScrollTo(appointment, ScrollToPosition.Start, false);
        }

        private void ShowAppointments()
        {
            var day = (SelectedDate ?? DateTime.Today).Date;
            var from = DateTime.MinValue;
            var to = DateTime.MaxValue;
            switch (ViewMode)
            {
                case CalendarViewMode.Day:
                    from = day;
                    to = day.AddDays(1);
                    break;
                case CalendarViewMode.Week:
                    from = day.AddDays(-(int)day.DayOfWeek);
                    to = from.AddDays(7);
                    break;
                case CalendarViewMode.Month:
                    from = new DateTime(day.Year, day.Month, 1);
                    to = from.AddMonths(1);
                    break;
            }
            _appointments.ItemsSource = AppointmentsSource?.Cast<IAppointment>()
                .Where(a => a.StartDate < to && a.EndDate >= from)
                .OrderBy(a => a.StartDate)
                .ToList();
        }
    }

    public enum CalendarViewMode
    {
        Month,
        Week,
        Day,
        Agenda
    }

    public interface IAppointment
    {
        DateTime StartDate { get; }

        DateTime EndDate { get; }

        string Title { get; }

        string Detail { get; }

        Color Color { get; }

        bool IsAllDay { get; }
    }

    public class AppointmentTappedEventArgs : EventArgs
    {
        public AppointmentTappedEventArgs(IAppointment appointment)
        {
            Appointment = appointment;
        }

        public IAppointment Appointment { get; }
    }

    public class CalendarCell
    {
    }

    public class CalendarDateCell : CalendarCell
    {
        public DateTime Date { get; set; }
    }

    public class DayViewSettings
    {
        public TimeSpan TimelineInterval { get; set; }
    }

    public class DayViewStyle
    {
        public Color AllDayAppointmentBackgroundColor { get; set; }

        public double AllDayAppointmentFontSize { get; set; }

        public Color AllDayAppointmentTextColor { get; set; }

        public double AppointmentDetailsFontSize { get; set; }

        public Color AppointmentDetailsTextColor { get; set; }

        public double AppointmentFontSize { get; set; }

        public Color AppointmentTextColor { get; set; }

        public double TimelineLabelsFontSize { get; set; }

        public Color TimelineLabelsTextColor { get; set; }
    }

    public class AgendaViewSettings
    {
        public AgendaItemStyleSelector AgendaItemStyleSelector { get; set; }

        public string AppointmentItemEndDateFormat { get; set; }

        public string AppointmentItemStartDateFormat { get; set; }

        public string AppointmentItemTimeFormat { get; set; }

        public string DayItemFormat { get; set; }

        public bool IsHeaderSticky { get; set; }

        public string MonthItemFormat { get; set; }

        public string StickyHeaderFormat { get; set; }

        public AgendaStickyHeaderStyle StickyHeaderStyle { get; set; }

        public string WeekItemEndDateFormat { get; set; }

        public string WeekItemStartDateFormat { get; set; }
    }

    /// <summary>Base of the app's agenda item style selectors, which carry the styles of the agenda's items.</summary>
    public abstract class AgendaItemStyleSelector
    {
    }

    public class AgendaTextItemStyle
    {
        public FontAttributes FontAttributes { get; set; }

        public double FontSize { get; set; }

        public TextAlignment HorizontalTextAlignment { get; set; }

        public Color TextColor { get; set; }
    }

    public class AgendaAppointmentItemStyle
    {
        public double DaysDurationFontSize { get; set; }

        public double TimeDurationFontSize { get; set; }

        public double TitleFontSize { get; set; }
    }

    public class AgendaStickyHeaderStyle
    {
        public Color DecorationColor { get; set; }

        public double DecorationHeight { get; set; }

        public FontAttributes FontAttributes { get; set; }

        public double FontSize { get; set; }

        public TextAlignment HorizontalTextAlignment { get; set; }

        public Color TextColor { get; set; }
    }
}
