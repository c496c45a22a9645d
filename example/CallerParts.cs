using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Formatters.Scale;
using LORBEREL.Core;
using LORBEREL.Core.Impa.ScaleTransformation;
using LORBEREL.Core.ScaleMarkingOperations;
using LORBEREL.Core.Visuals;

namespace LORBEREL.Example
{
    /// <summary>
    /// The caller's connector thresholds.
    /// </summary>
    public class ConnectorLayoutParameters : IConnectorLayoutParameters
    {
        public double MaxDistanceToCompressTwoConnectors => 3;

        public double MinConnectorSegmentLength => 2;

        public double MinHorizontalConnectorLength => 5;

        public double MiniTaskWidthToShowSeparateVerticalConnectors => 10;
    }

    /// <summary>
    /// A scale of calendar months: one interval per month of the range, labelled with its month
    /// and active unless it is InactiveMonth.
    /// </summary>
    public class MonthScaleOperations : ITimescaleOperations, IScaleMarkingOperations, IScaleFormatter
    {
        /// <summary>
        /// A month (1 to 12) whose interval is inactive; 0 leaves every month active.
        /// </summary>
        public int InactiveMonth { get; set; }

        public List<KeyValuePair<DateTimeRange, bool>> GetIntervals(DateTimeRange range)
        {
            var intervals = new List<KeyValuePair<DateTimeRange, bool>>();
            var start = range.Start;
            while (start < range.End)
            {
                var end = new DateTime(start.Year, start.Month, 1).AddMonths(1);
                if (end > range.End)
                {
                    end = range.End;
                }

                intervals.Add(new KeyValuePair<DateTimeRange, bool>(new DateTimeRange { Start = start, End = end }, start.Month != InactiveMonth));
                start = end;
            }

            return intervals;
        }

        public List<KeyValuePair<DateTimeRange, bool>> GetScaleMarkingIntervals(DateTimeRange range) => GetIntervals(range);

        public string GetStringFormat(DateTimeRange interval) => interval.Start.ToString("MMM yyyy", CultureInfo.InvariantCulture);
    }

    public static class CallerParts
    {
        /// <summary>
        /// A plain text measure: each character is 0.55 of the font size wide and a line is 1.3
        /// font sizes high; wrapping text breaks into as many lines as the width needs.
        /// </summary>
        public static Size MeasureText(TextVisual visual, Size availableSize)
        {
            if (string.IsNullOrEmpty(visual.Text))
            {
                return new Size(0, 0);
            }

            double width = visual.Text.Length * visual.FontSize * 0.55;
            double lineHeight = visual.FontSize * 1.3;
            if (visual.WrapText && width > availableSize.Width && availableSize.Width > 0)
            {
                double lines = Math.Ceiling(width / availableSize.Width);
                return new Size(availableSize.Width, lines * lineHeight);
            }

            return new Size(width, lineHeight);
        }

        public static BuilderParameters CreateBuilderParameters(IScaleTransformation scale)
        {
            return new BuilderParameters
            {
                ConnectorLayoutParameters = new ConnectorLayoutParameters(),
                ScaleTransformation = scale
            };
        }

        /// <summary>
        /// Gives every text of the timeline that has no measure function the plain one.
        /// </summary>
        public static void ApplyMeasure(TimelineVisual timeline)
        {
            foreach (var text in new GeometryQuery(timeline).GetFlattenTimelineVisuals().OfType<TextVisual>().Where(t => t.ExternalMeasureFunction == null))
            {
                text.ExternalMeasureFunction = MeasureText;
            }
        }
    }
}
