/*
 * Shifts the whole timeline vertically when its visible content overflows the canvas on one side
 * only. A collector driver walks the timeline's visuals, recording a box for each text and shape
 * visual while ignoring connectors and lines. The calculator keeps the visible boxes with positive
 * height and returns their lowest Top and highest Bottom. Apply compares these extents with 0 and
 * the canvas height, then moves the timeline position by the overflow.
 */
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Core.Visuals;
using System.Collections.Generic;
using System.Linq;

namespace LORBEREL.Core.AutomaticLayout
{
    /// <summary>
    /// Changes the timeband vertical position in the timeline area to fit the timeline size.
    /// </summary>
    public sealed class NegotiateTimebandVerticalPosition
    {
        private const int Padding = 10;

        private readonly TimelineDocument _document;

        private readonly TimelineVisual _timelineVisual;

        private readonly Size _canvasSize;

        public NegotiateTimebandVerticalPosition(TimelineDocument doc, TimelineVisual visual, Size canvasSize)
        {
            _document = doc;

            _timelineVisual = visual;

            _canvasSize = canvasSize;
        }

        /// <summary>
        /// If content overflows both edges, or neither edge, the position is left as it is.
        /// </summary>
        public void Apply()
        {
            var metric = CalculateElementsSizeMetric();

            double bottomOverflow = metric.Bottom - _canvasSize.Height;

            bool growToBottom = bottomOverflow > 0;

            double topOverflow = metric.Top;

            bool growToTop = topOverflow < 0;

            if (growToBottom && growToTop || !growToBottom && !growToTop)
            {
                return; //nothing to correct
            }

            // For example, a bottom extent of 620 on a 600 canvas with a top of 5 gives an offset
            // of 20. A top of -15 with a bottom of 500 gives an offset of -15.
            double offset = (growToBottom) ? bottomOverflow : topOverflow;

            ProcessGrowth(offset);
        }

        private void ProcessGrowth(double offset)
        {
            // Subtracting the offset moves content up for bottom overflow (Y 50 becomes 30 for
            // offset 20) and down for top overflow (a negative offset).
            _timelineVisual.Position = new Point(_timelineVisual.Position.X, _timelineVisual.Position.Y - offset);
        }

        private (double Top, double Bottom) CalculateElementsSizeMetric()
        {
            // A fresh calculator and metric list are built on every call, so earlier results are
            // never reused.
            return new ElementsSizeMetricCalculator().Calculate(_timelineVisual);
        }
    }
}

namespace LORBEREL.Core.AutomaticLayout
{
    internal class ElementsSizeMetricCalculator
    {
        public ElementsSizeMetricCalculator()
        {
        }

        public (double Top, double Bottom) Calculate(TimelineVisual timelineVisual)
        {
            var metrics = new List<BoxMetric>();
            // Render walks the timeline and calls the overrides below, which append to this same
            // list.
            new BoxMetricCollectorDriver(timelineVisual, metrics).Render();
            // Zero-height or non-visible boxes would distort the extents. If none remain, the
            // extents are 0 and 0, so the position is left unchanged.
            metrics =
                metrics.Where(metric => metric.IsVisible && metric.Height > 0).
                ToList();
            if (metrics.Count == 0)
            {
                return (0, 0);
            }
            // The extents are taken over the filtered boxes only, so hidden or flat elements never
            // trigger a shift.
            double min = metrics.Min(metric => metric.Top);

            double max = metrics.Max(metric => metric.Bottom);

            return (min, max);
        }
    }

    /// <summary>
    /// Turns the base driver's rendering pass into measurement: each text or shape visual becomes a
    /// BoxMetric in the shared list.
    /// </summary>
    internal class BoxMetricCollectorDriver : LORBEREL.Drivers.DriverBase
    {
        private readonly List<BoxMetric> _metrics;

        public BoxMetricCollectorDriver(TimelineVisual timelineVisual, List<BoxMetric> metrics)
            : base(timelineVisual)
        {
            _metrics = metrics;
        }

        protected internal override void RenderTextVisual(TextVisual visual)
        {
            _metrics.Add(new BoxMetric
            {
                Left = visual.Position.X,
                Top = visual.Position.Y,
                Width = visual.Size.Width,
                Height = visual.Size.Height,
                IsVisible = visual.Visibility == Visibility.Visible
            });
        }

        protected internal override void RenderShapeVisual(ShapeVisual visual)
        {
            var metric = new BoxMetric { Left = visual.Position.X };
            metric.Top = visual.Position.Y;
            metric.Width = visual.Size.Width;
            metric.Height = visual.Size.Height;
            metric.IsVisible = visual.Visibility == Visibility.Visible;

            _metrics.Add(metric);
        }

        /// <summary>
        /// Connectors are left out, so connector lines never count towards the extents.
        /// </summary>
        protected internal override void RenderConnectorVisual(ConnectorVisual visual)
        {

        }

        /// <summary>
        /// Lines are likewise excluded from the extents.
        /// </summary>
        protected internal override void RenderLineVisual(LineVisual visual)
        {

        }
    }
}
