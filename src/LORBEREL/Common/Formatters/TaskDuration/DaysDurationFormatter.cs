using System;

namespace LORBEREL.Common.Formatters.TaskDuration
{
    public class DaysDurationFormatter : BaseDurationFormatter
    {
        protected override string SingularUnit => "day";

        protected override string PluralUnit => "days";

        protected override double GetDuration(DateTime start, DateTime end)
        {
            return (end - start).TotalDays;
        }
    }
}
