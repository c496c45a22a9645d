using System;

namespace LORBEREL.Common
{
    public static class WorkingDaysManager
    {
        /// <summary>
        /// True when the weekday named as DayOfWeek names it is set in the WorkingDays flags.
        /// </summary>
        public static bool DayIsWorkingDay(int workingDays, string dayOfWeekName)
        {
            var day = (WorkingDays)Enum.Parse(typeof(WorkingDays), dayOfWeekName);
            return (workingDays & (int)day) != 0;
        }
    }
}
