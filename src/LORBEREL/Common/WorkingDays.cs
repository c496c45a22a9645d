using System;

namespace LORBEREL.Common
{
    /// <summary>
    /// Weekdays that count as working days; the names match DayOfWeek.
    /// </summary>
    [Flags]
    public enum WorkingDays
    {
        None = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64
    }
}
