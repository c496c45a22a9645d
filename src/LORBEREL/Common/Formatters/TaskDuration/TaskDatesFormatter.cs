using System;
using LORBEREL.Common.Dom;
using LORBEREL.Core;

namespace LORBEREL.Common.Formatters.TaskDuration
{
    /// <summary>
    /// Date labels of a task, written with the given date formatter.
    /// </summary>
    public class TaskDatesFormatter
    {
        private const string JoinedDatesSeparator = " - ";

        /// <summary>
        /// Both dates in one label, e.g. "03/01/2024 - 03/15/2024".
        /// </summary>
        public string FormatTaskJoinedDates(DateTime start, DateTime end, BrabetroDateFormat format, DateFormatter dateFormatter)
        {
            return dateFormatter.FormatDate(start, format) + JoinedDatesSeparator + dateFormatter.FormatDate(end, format);
        }

        public string FormatTaskEndDate(DateTime start, DateTime end, BrabetroDateFormat format, DateFormatter dateFormatter)
        {
            return dateFormatter.FormatDate(end, format);
        }
    }
}
