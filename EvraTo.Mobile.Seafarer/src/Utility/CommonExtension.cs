/*
 * Static, stateless extension helpers for null and whitespace checks, substring search with a
 * chosen comparison, number formatting with a currency code, name validation, stream encoding,
 * week and date handling, and dictionary lookup. No member keeps state, so they can be called in
 * any order. The expense item view model uses ToCurrencyString for its amount text and
 * IsNotNullOrWhiteSpace in its validation, and the biometric configuration uses
 * IsNotNullOrWhiteSpace to pick its title.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Enums;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Utility
{
    public static class CommonExtension
    {
        public static bool IsNotNull(this object @object)
        {
            return @object != null;
        }

        public static bool IsNull(this object @object) 
        {
            return @object == null;
        }

        public static bool IsNotNullOrWhiteSpace(this string text)
        {
            return !string.IsNullOrWhiteSpace(text);
        }

        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            // A null source makes the comparison against null false, so the result is false rather
            // than an exception, but a null toCheck makes IndexOf throw.
            return source?.IndexOf(toCheck, comp) >= 0;
        }

        public static string ToCurrencyString(this double value,string CurrencyCode)
        {
            // Cloning is needed because the shared invariant culture is read-only, and the clone
            // gives a copy whose number format can be changed.
            CultureInfo currency = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            currency.NumberFormat.CurrencySymbol = CurrencyCode;
            currency.NumberFormat.CurrencyPositivePattern = (CurrencyCode.IsNotNullOrWhiteSpace()) ?3 : 0;
            currency.NumberFormat.CurrencyNegativePattern = (CurrencyCode.IsNotNullOrWhiteSpace()) ? 8 : 5;
           // The value is formatted as a plain number, N0 for whole values and N2 otherwise, and
           // then the code is appended after a space. For example, 1234.5 with "USD" gives
           // "1,234.50 USD", and 1234 gives "1,234 USD".
           return string.Format("{0} {1}", value.ToString(value % 1 == 0 ? "N0" : "N2",currency), currency.NumberFormat.CurrencySymbol);
        }

        public static bool IsValidName(this string text) 
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                // A valid name starts with an ASCII letter and continues with letters, digits,
                // spaces, periods, commas, apostrophes or hyphens. Surrounding spaces are trimmed
                // before matching, and null or whitespace input is always false.
                var regex = "^[a-zA-Z][0-9a-zA-Z .,'-]*$";
                Match match = System.Text.RegularExpressions.Regex.Match(text.ToString().Trim(),
                    regex);
                return match.Success;
            }
            return false;
            
        }

        public static string ToBase64String(this Stream stream)
        {
            // The stream is copied as raw bytes, so any content keeps its bytes.
            byte[] binary;
            using (var memory = new MemoryStream())
            {
                // The copy runs from the stream's current position to its end, so a stream that
                // has already been read to the end gives an empty string.
                stream.CopyTo(memory);
                binary = memory.ToArray();
            }
            string base64EncodedData = Convert.ToBase64String(binary);
            return base64EncodedData;
        }

        public static DateTime GetStartOftheWeek(this DateTime time)
        {
            // This counts the days back to Sunday. A Wednesday is 3, so diff is 3 and the result
            // is the preceding Sunday at midnight, while a Sunday gives 0 and returns its own
            // date.
            var diff = (7 + (time.DayOfWeek - DayOfWeek.Sunday)) % 7;
            var result = time.AddDays(-1 * diff).Date;
            return result;
        }

        public static DateTime ToDateTime(this string time)
        {
            // Dates are parsed day first, with one- or two-digit day and month and a two- or
            // four-digit year. The invariant culture keeps the slash as the separator.
            string[] formats ={"dd/MM/yyyy", "dd/M/yyyy", "d/M/yyyy", "d/MM/yyyy", "dd/MM/yy", "dd/M/yy", "d/M/yy", "d/MM/yy"};
            if (DateTime.TryParseExact(time, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime timeResult))
                return timeResult;

            // A null or unparseable string gives DateTime.MaxValue instead of throwing, so callers
            // have to test for that value.
            return DateTime.MaxValue;
        }

        /// <summary>
        /// The value stored under the key, or null when the key is absent.
        /// </summary>
        public static TValue GetValueOrNull<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) where TValue : class
        {
            // A stored null looks the same as a missing key, since both return null.
            return dictionary.TryGetValue(key, out var value) ? value : null;
        }
    }
}
