/*
 * Maps dates to x positions by the share of working time that has passed since the range start.
 * DateToSegmentPosition divides the working time from the range start to the date by the working
 * time of the whole range, then scales that by the width. A width is the difference of two
 * positions. GetWorkingTime walks the span day by day, skips non-working days and clips each day's
 * working hours to the span.
 */
using System;
using LORBEREL.Common;

namespace LORBEREL.Core.Impa.ScaleTransformation.Implementation.General
{
    /// <summary>
    /// Only the working hours of working days take width; nights and non-working days take none.
    /// </summary>
    public class WorkingHourScaleTransformation : IScaleTransformation
    {
        public WorkingHourScaleTransformation(DateTimeRange range, TimeConfiguration workingHours, WorkingDays workingDays)
        {
            DateRange = range;
            WorkingHours = workingHours;
            WorkingDays = workingDays;
        }

        public DateTimeRange DateRange { get; }

        public TimeConfiguration WorkingHours { get; }

        public WorkingDays WorkingDays { get; }

        public double DateToSegmentPosition(DateTime date, double width)
        {
            // A date before the range start gives a negative position, because GetWorkingTime
            // returns negative time when end comes first.
            return GetWorkingTime(DateRange.Start, date).Ticks / (double)GetWorkingTime(DateRange.Start, DateRange.End).Ticks * width;
        }

        public double DateRangeToSegmentWidth(DateTimeRange range, double width)
        {
            return DateToSegmentPosition(range.End, width) - DateToSegmentPosition(range.Start, width);
        }

        /// <summary>
        /// Working time from start to end, negative when end comes first. Example: 9 to 17 on
        /// working days, Friday 12:00 to Monday 10:00 gives 5 + 1 = 6 hours.
        /// </summary>
        private TimeSpan GetWorkingTime(DateTime start, DateTime end)
        {
            if (end < start)
            {
                return -GetWorkingTime(end, start);
            }

            var total = TimeSpan.Zero;
            // The walk starts at midnight of the start day so that the first day counts. It goes
            // on while that midnight is not after end, so the end's own day is included.
            for (var day = start.Date; day <= end; day = day.AddDays(1))
            {
                if (!WorkingDaysManager.DayIsWorkingDay((int)WorkingDays, day.DayOfWeek.ToString()))
                {
                    continue;
                }

                var hours = DateTimeRangeHelper.GetWorkingHoursForSpecificDate(day, WorkingHours);
                // Clipping each day's hours to the span keeps partial first and last days, and to
                // > from drops days the span misses. Example: with hours 9 to 17, a start at 12:00
                // gives 12:00 to 17:00, which is 5 hours.
                var from = hours.Start > start ? hours.Start : start;
                var to = hours.End < end ? hours.End : end;
                if (to > from)
                {
                    total += to - from;
                }
            }

            return total;
        }
    }
}
