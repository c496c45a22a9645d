using System;
using System.Collections.Generic;
using System.Globalization;
using LORBEREL.Common.Dom;

namespace LORBEREL.Core
{
    /// <summary>
    /// Writes dates as a BrabetroDateFormat describes.
    /// </summary>
    public class DateFormatter
    {
        private const string InternationalDatePattern = "yyyy/MM/dd";
        private const string TimePattern = "HH:mm";

        /// <summary>
        /// The date part follows the format string, or year/month/day for the international
        /// format, with every '/' written as the separator; the time follows after a space. For
        /// example, 15 March 2024 with "MM/dd/yyyy" and '.' gives 03.15.2024.
        /// </summary>
        public string FormatDate(DateTime date, BrabetroDateFormat format)
        {
            var parts = new List<string>(2);
            if (format.DateIsVisible)
            {
                var pattern = format.UseInternationalDateFormat ? InternationalDatePattern : format.FormatString;
                parts.Add(date.ToString(pattern.Replace("/", "\\" + format.Separator), CultureInfo.InvariantCulture));
            }

            if (format.TimeIsVisible)
            {
                parts.Add(date.ToString(TimePattern, CultureInfo.InvariantCulture));
            }

            return string.Join(" ", parts);
        }
    }
}
