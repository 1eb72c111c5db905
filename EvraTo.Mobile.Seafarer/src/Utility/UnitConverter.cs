using System.Collections.Generic;


namespace EvraTo.Mobile.Seafarer.Utility
{
    public static class UnitConverter
    {
        /// <summary>
        /// this will concert the number of days to time summary which
        /// dictionary key will indicate the unit of time (month, day) and value will indicate the quantity of that time
        /// </summary>
        public static Dictionary<Unit, int> DaysToTimeSummary(int? numberOfDays)
        {
            // if number for day is null or 0
            // do not do any process
            if ((numberOfDays ?? 0) <= 0)
                return null;

            // get div for days 
            var month = (numberOfDays.Value / 30);
            // Months are counted as a fixed 30 days, so 65 becomes 2 months and 5 days.
            var day = numberOfDays.Value % 30;

            Dictionary<Unit, int> summary = new Dictionary<Unit, int>();

            // Zero units are left out, so 30 gives only a Month entry and 7 only a Day entry.
            if (month > 0)
                summary.Add(Unit.Month, month);

            if (day > 0)
                summary.Add(Unit.Day, day);

            return summary.Count > 0 ? summary : null;
        }

        public static string GetSuffixInDate(this string day)
        {
            var suffix = "th";
            // Days 11 to 20 always get "th", which covers 11th, 12th and 13th. int.Parse throws on
            // text that is not a number.
            if (int.Parse(day) < 11 || int.Parse(day) > 20)
            {
                // Only the last digit decides, so "21" gives "st" and "22" gives "nd".
                day = day.ToCharArray()[day.ToCharArray().Length - 1].ToString();
                switch (day)
                {
                    case "1":
                        suffix = "st";
                        break;
                    case "2":
                        suffix = "nd";
                        break;
                    case "3":
                        suffix = "rd";
                        break;
                }
            }
            return suffix;
        }
    }
}
