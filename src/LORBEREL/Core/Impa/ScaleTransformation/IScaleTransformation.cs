/*
 * Interface for mapping the dates of a scale range onto x positions and widths inside a segment of
 * a given width.
 */
using System;
using LORBEREL.Common;

namespace LORBEREL.Core.Impa.ScaleTransformation
{
    public interface IScaleTransformation
    {
        DateTimeRange DateRange { get; }

        double DateToSegmentPosition(DateTime date, double width);

        double DateRangeToSegmentWidth(DateTimeRange range, double width);
    }
}
