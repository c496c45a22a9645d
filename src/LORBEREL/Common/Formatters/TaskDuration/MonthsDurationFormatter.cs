using System;

namespace LORBEREL.Common.Formatters.TaskDuration
{
    public class MonthsDurationFormatter : BaseDurationFormatter
    {
        protected override string SingularUnit => "month";

        protected override string PluralUnit => "months";

        /// <summary>
        /// Whole calendar months from the start, plus the rest as a share of the month after them:
        /// 15 Jan to 1 Mar 2023 gives 1 month and 14 of the 28 days up to 15 Mar, 1.5.
        /// </summary>
        protected override double GetDuration(DateTime start, DateTime end)
        {
            int months = (end.Year - start.Year) * 12 + end.Month - start.Month;
            if (start.AddMonths(months) > end)
            {
                months--;
            }

            DateTime monthStart = start.AddMonths(months);
            double monthDays = (monthStart.AddMonths(1) - monthStart).TotalDays;
            return months + (end - monthStart).TotalDays / monthDays;
        }
    }
}
