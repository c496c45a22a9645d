using System;
using System.Globalization;

namespace LORBEREL.Common.Formatters.TaskDuration
{
    /// <summary>
    /// Writes the time between a task's start and end as a number of units.
    /// </summary>
    public abstract class BaseDurationFormatter
    {
        /// <summary>
        /// The duration in the formatter's unit, e.g. 1.5 for 1.5 weeks.
        /// </summary>
        protected abstract double GetDuration(DateTime start, DateTime end);

        protected abstract string SingularUnit { get; }

        protected abstract string PluralUnit { get; }

        /// <summary>
        /// Rounded to one decimal; exactly 1 takes the singular unit, e.g. "1 week", "2.5 weeks".
        /// </summary>
        public virtual string GetFormattedString(DateTime start, DateTime end)
        {
            double duration = Math.Round(GetDuration(start, end), 1);
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}", duration, duration == 1 ? SingularUnit : PluralUnit);
        }
    }
}
