/*
 * Code-behind for a schedule screen that drives a Telerik calendar and a separate AgendaView, and
 * hands appointment taps to commands on the page's SchedulePageViewModel. Four handlers switch the
 * view mode and which control is visible. The toolbar action sheet reuses those same handlers.
 * Tapping a cell opens day view for that date.
 */
using System;
using System.Threading.Tasks;
using Telerik.XamarinForms.Input;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.ViewModels.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SchedulePage : BaseViewMasterDetail
{
    public SchedulePage()
    {
        InitializeComponent();
    }

    void TodayButton_Clicked(System.Object sender, System.EventArgs e)
    {
        // Scrolls the visible time of day to 00:01; the selected date is left unchanged.
        calendar.ScrollTimeIntoView(TimeSpan.FromMinutes(1.0));
    }

    private void calendar_CellTapped(object sender, CalendarCell e)
    {
        calendar.ViewMode = CalendarViewMode.Day;
        // Requires the tapped cell to be a date cell, otherwise the cast throws.
        calendar.SelectedDate = ((CalendarDateCell)e).Date;
    }

    private void calendar_AppointmentTapped(object sender, AppointmentTappedEventArgs e)
    {
        // A null appointment passes the cast and is caught by the check below; a
        // non-EventViewModel appointment makes the cast throw.
        var appointment = (EventViewModel)e.Appointment;
        var viewModel = (SchedulePageViewModel)BindingContext;

        if (appointment is not null && viewModel is not null)
        {
            // Any category not listed falls to default and does nothing, and a null command is
            // skipped.
            switch (appointment.Category)
            {
                case EventCategory.Service:
                    viewModel.ServiceTapped?.Execute(appointment);
                    break;
                case EventCategory.Flight:
                    viewModel.FlightTapped?.Execute(appointment);
                    break;
                case EventCategory.Task:
                case EventCategory.OnlineMeeting:
                case EventCategory.PhysicalMeeting:
                    viewModel.EventTapped?.Execute(appointment);
                    break;
                default:
                    break;
            }
        }
    }

    void CalendarMonth_Tapped(System.Object sender, System.EventArgs e)
    {
        calendar.ViewMode = CalendarViewMode.Month;
        // The calendar and AgendaView are shown one at a time; Day, Week, Month and Agenda each set both
        // flags.
        calendar.IsVisible = true;
        AgendaView.IsVisible = false;
    }

    void CalendarDay_Tapped(System.Object sender, System.EventArgs e)
    {
        calendar.ViewMode = CalendarViewMode.Day;
        calendar.IsVisible = true;
        AgendaView.IsVisible = false;
    }

    void CalendarWeek_Tapped(System.Object sender, System.EventArgs e)
    {
        calendar.ViewMode = CalendarViewMode.Week;
        calendar.IsVisible = true;
        AgendaView.IsVisible = false;
    }

    void CalendarAgenda_Tapped(System.Object sender, System.EventArgs e)
    {
        calendar.ViewMode = CalendarViewMode.Agenda;
        calendar.IsVisible = false;
        AgendaView.IsVisible = true;
    }

    async void ToolbarItem_Clicked(System.Object sender, System.EventArgs e)
    {
        // Pressing Cancel returns "Cancel", which matches no branch below, so the current mode
        // stays.
        string action = await DisplayActionSheet("Select View Mode", "Cancel", string.Empty, "Agenda", "Day", "Week", "Month");
        if (!string.IsNullOrWhiteSpace(action))
        {
            // The comparison ignores case, so "Week" becomes "week" and runs CalendarWeek_Tapped;
            // the handlers do not use the sender and event arguments passed through.
            if (action.ToLower() == "day")
                this.CalendarDay_Tapped(sender, e);
            else if (action.ToLower() == "week")
                this.CalendarWeek_Tapped(sender, e);
            else if (action.ToLower() == "month")
                this.CalendarMonth_Tapped(sender, e);
            else if (action.ToLower() == "agenda")
                this.CalendarAgenda_Tapped(sender, e);
        }
    }
}
