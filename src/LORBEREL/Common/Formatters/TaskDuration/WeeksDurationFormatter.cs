using System;

namespace LORBEREL.Common.Formatters.TaskDuration
{
    public class WeeksDurationFormatter : BaseDurationFormatter
    {
        protected override string SingularUnit => "week";

        protected override string PluralUnit => "weeks";

        protected override double GetDuration(DateTime start, DateTime end)
        {
            return (end - start).TotalDays / 7;
        }
    }
}
