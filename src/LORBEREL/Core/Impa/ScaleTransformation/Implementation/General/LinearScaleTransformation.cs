using System;
using LORBEREL.Common;

namespace LORBEREL.Core.Impa.ScaleTransformation.Implementation.General
{
    /// <summary>
    /// Maps the dates of its range proportionally onto the width: the start at 0, the end at the
    /// width.
    /// </summary>
    public class LinearScaleTransformation : IScaleTransformation
    {
        public LinearScaleTransformation(DateTimeRange range)
        {
            DateRange = range;
        }

        public DateTimeRange DateRange { get; }

        public double DateToSegmentPosition(DateTime date, double width)
        {
            return (double)(date - DateRange.Start).Ticks / (DateRange.End - DateRange.Start).Ticks * width;
        }

        public double DateRangeToSegmentWidth(DateTimeRange range, double width)
        {
            return DateToSegmentPosition(range.End, width) - DateToSegmentPosition(range.Start, width);
        }
    }
}
