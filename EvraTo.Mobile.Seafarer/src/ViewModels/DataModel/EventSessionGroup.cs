/*
 * Labels a set of calendar event sessions with a display date, formatted once by the constructor,
 * and keeps the sessions in the Lists property.
 */
using EvraTo.Mobile.Seafarer.Models;
using System;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.ViewModels.DataModel
{
    public class EventSessionGroup : List<CalenderEventSession>
    {
        List<CalenderEventSession> lists;
        string date;
        public string Date
        {
            get => date;
            set => date = value;
        }

        public List<CalenderEventSession> Lists
        {
            get => lists;
            set => lists = value;
        }

        public EventSessionGroup(DateTime date, List<CalenderEventSession> lists)
        {
            // Gives weekday, two-digit day, full month and year, then GMT and the device's local
            // zone offset, such as +05:30.
            this.Date = string.Format("{0:ddd, dd MMMM yyyy} GMT {1:zzz}", date, date);
            this.Lists = lists;
        }
    }
}
