using System.Collections.Generic;
using LORBEREL.Common.Dom.Styles;
using LORBEREL.Common.Formatters.TaskDuration;

namespace LORBEREL.Core
{
    /// <summary>
    /// Hands out the duration formatter of a task style's DurationFormat.
    /// </summary>
    public class DurationFormatterManager
    {
        private readonly Dictionary<DurationFormat, BaseDurationFormatter> _formatters = new Dictionary<DurationFormat, BaseDurationFormatter>
        {
            { DurationFormat.Days, new DaysDurationFormatter() },
            { DurationFormat.Weeks, new WeeksDurationFormatter() },
            { DurationFormat.Months, new MonthsDurationFormatter() }
        };

        public BaseDurationFormatter GetFormatter(DurationFormat durationFormat)
        {
            return _formatters[durationFormat];
        }
    }
}
