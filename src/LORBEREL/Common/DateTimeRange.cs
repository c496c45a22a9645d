using System;

namespace LORBEREL.Common
{
    public class DateTimeRange
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        /// <summary>
        /// Both ends count as inside the range.
        /// </summary>
        public bool IsInRange(DateTime date) => date >= Start && date <= End;
    }
}
