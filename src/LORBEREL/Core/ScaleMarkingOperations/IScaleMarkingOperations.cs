using System.Collections.Generic;
using LORBEREL.Common;

namespace LORBEREL.Core.ScaleMarkingOperations
{
    public interface IScaleMarkingOperations
    {
        /// <summary>
        /// Intervals of the scale markings that cover the range; the value tells if an interval is
        /// active (labelled).
        /// </summary>
        List<KeyValuePair<DateTimeRange, bool>> GetScaleMarkingIntervals(DateTimeRange range);
    }
}
