using System;

namespace LORBEREL.Common
{
    /// <summary>
    /// Working hours of a day, as times of day.
    /// </summary>
    public class TimeConfiguration
    {
        public TimeSpan Start { get; set; }

        public TimeSpan End { get; set; }
    }
}
