using System;

namespace LORBEREL.Common
{
    public static class DateTimeRangeHelper
    {
        /// <summary>
        /// The working hours of the day the date falls on.
        /// </summary>
        public static DateTimeRange GetWorkingHoursForSpecificDate(DateTime date, TimeConfiguration workingHours)
        {
            return new DateTimeRange
            {
                Start = date.Date + workingHours.Start,
                End = date.Date + workingHours.End
            };
        }
    }
}
