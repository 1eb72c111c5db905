// Stand-in for Java.Text.SimpleDateFormat and Java.Util.Date of Mono.Android.
using System;
using System.Globalization;
using System.Text;

namespace Java.Util
{
    /// <summary>
    /// A moment in time, the current one when made with no argument.
    /// </summary>
    public class Date : Java.Lang.Object
    {
        public Date()
        {
            Value = DateTime.Now;
        }

        internal DateTime Value { get; }
    }
}

namespace Java.Text
{
    /// <summary>
    /// Formats dates with Java's pattern letters (y, Y, M, d, D, H, h, m, s, S, a, with Sunday-first weeks; text in single quotes is
    /// literal).
    /// </summary>
    public class SimpleDateFormat : Java.Lang.Object
    {
        private readonly string _pattern;

        public SimpleDateFormat(string pattern)
        {
            _pattern = pattern;
        }

        public string Format(Java.Util.Date date)
        {
            var value = date.Value;
            var result = new StringBuilder();
            for (int i = 0; i < _pattern.Length;)
            {
                char letter = _pattern[i];
                if (letter == '\'')
                {
                    int end = _pattern.IndexOf('\'', i + 1);
                    if (end < 0)
                        end = _pattern.Length;
                    result.Append(end == i + 1 ? "'" : _pattern.Substring(i + 1, end - i - 1));
                    i = end + 1;
                    continue;
                }
                int count = 1;
                while (i + count < _pattern.Length && _pattern[i + count] == letter)
                    count++;
                result.Append(Field(letter, count, value));
                i += count;
            }
            return result.ToString();
        }

        private static string Field(char letter, int count, DateTime value)
        {
            switch (letter)
            {
                case 'y':
                    return count == 2 ? (value.Year % 100).ToString("00") : Pad(value.Year, count);
                case 'Y':
                    // Weeks start on Sunday and week 1 is the one holding 1 January, so the last days of
                    // December can belong to the next week year.
                    int weekYear = value.AddDays(6 - (int)value.DayOfWeek).Year;
                    return count == 2 ? (weekYear % 100).ToString("00") : Pad(weekYear, count);
                case 'M':
                    if (count >= 4)
                        return CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(value.Month);
                    if (count == 3)
                        return CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(value.Month);
                    return Pad(value.Month, count);
                case 'd':
                    return Pad(value.Day, count);
                case 'D':
                    return Pad(value.DayOfYear, count);
                case 'H':
                    return Pad(value.Hour, count);
                case 'h':
                    return Pad(value.Hour % 12 == 0 ? 12 : value.Hour % 12, count);
                case 'm':
                    return Pad(value.Minute, count);
                case 's':
                    return Pad(value.Second, count);
                case 'S':
                    return Pad(value.Millisecond, count);
                case 'a':
                    return value.Hour < 12 ? "AM" : "PM";
                default:
                    if (char.IsLetter(letter))
                        throw new ArgumentException("Unknown pattern character '" + letter + "'");
                    return new string(letter, count);
            }
        }

        private static string Pad(int number, int count) => number.ToString(CultureInfo.InvariantCulture).PadLeft(count, '0');
    }
}
