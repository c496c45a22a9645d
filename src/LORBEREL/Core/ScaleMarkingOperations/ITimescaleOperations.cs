using System.Collections.Generic;
using LORBEREL.Common;

namespace LORBEREL.Core.ScaleMarkingOperations
{
    public interface ITimescaleOperations
    {
        /// <summary>
        /// Timescale intervals of the range; the value tells if an interval is active.
        /// </summary>
        List<KeyValuePair<DateTimeRange, bool>> GetIntervals(DateTimeRange range);
    }
}
