/*
 * Lays out one segment of a time scale. Measuring sizes the segment from its text, capped at the
 * segment's MaxHeight. Arranging computes every child's coordinates from the segment's own
 * Position plus offsets within finalSize, so Position must be set before Arrange. The text goes
 * where its alignments put it, the separator runs down the right edge, and two tick marks sit at
 * the horizontal center over the top and bottom eighths of the height.
 */
using System;
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals
{
    /// <summary>
    ///     One segment of a time band scale: its text, a separator line and minor tick marks
    ///     above and below.
    /// </summary>
    public class TimebandScaleSegmentVisual : Visual
    {
        private TextVisual _text;
        private LineVisual _separator;
        private LineVisual _minorTickMarkAbove;
        private LineVisual _minorTickMarkBelow;
        private DateTimeRange _range;
        private ScaleSegmentType _segmentType;
        private bool _isActive;

        public TimebandScaleSegmentVisual()
        {
        }

        public TextVisual Text
        {
            get => _text;
            set => SetVisualChild(ref _text, value);
        }

        public DateTimeRange Range
        {
            get => _range;
            set => _range = value;
        }

        public ScaleSegmentType SegmentType
        {
            get => _segmentType;
            set => _segmentType = value;
        }


        public LineVisual Separator
        {
            get => _separator;
            set => SetVisualChild(ref _separator, value);
        }

        public LineVisual MinorTickMarkAbove
        {
            get => _minorTickMarkAbove;
            set => SetVisualChild(ref _minorTickMarkAbove, value);
        }

        public LineVisual MinorTickMarkBelow
        {
            get => _minorTickMarkBelow;
            set => SetVisualChild(ref _minorTickMarkBelow, value);
        }

        public bool IsActive
        {
            get => _isActive;
            set => _isActive = value;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Copying MaxHeight onto the text keeps its measured height within the segment's
            // limit; the text's desired size is then passed to the base measure.
            Text.MaxHeight = MaxHeight;
            Text.Measure(availableSize);

            return base.MeasureOverride(Text.DesiredSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var x = CalculateTextX(finalSize);
            var y = CalculateTextY(finalSize);

            Text.Position = new Point(x, y);
            Text.MaxWidth = finalSize.Width;
            Text.MaxHeight = finalSize.Height;
            // The text is arranged at its own desired size, after MaxWidth and MaxHeight have been
            // set to the segment's final size.
            Text.Arrange(Text.DesiredSize);

            // Separator
            Separator.StartPoint = new Point(Position.X + finalSize.Width, Position.Y);
            // Example: Position (0,0) and a final size of 80 by 40 give a separator from (80,0) to
            // (80,40), an upper tick from (40,0) to (40,5) and a lower tick from (40,35) to
            // (40,40).
            Separator.EndPoint = new Point(Position.X + finalSize.Width, Position.Y + finalSize.Height);

            // Above
            MinorTickMarkAbove.StartPoint = new Point(Position.X + finalSize.Width / 2, Position.Y);
            MinorTickMarkAbove.EndPoint =
                new Point(Position.X + finalSize.Width / 2, Position.Y + finalSize.Height / 8);

            // Below
            MinorTickMarkBelow.StartPoint = new Point(Position.X + finalSize.Width / 2,
                Position.Y + finalSize.Height * 7 / 8);

            MinorTickMarkBelow.EndPoint =
                new Point(Position.X + finalSize.Width / 2, Position.Y + finalSize.Height);

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Left and Right keep the text's margin from the matching edge, while Center ignores
        /// margins and splits the spare width evenly; any other alignment throws
        /// ArgumentOutOfRangeException. Example: Position.X 10, width 80 and a centered text 30
        /// wide give x = 10 + 25 = 35.
        /// </summary>
        private double CalculateTextX(Size finalSize)
        {
            double result;
            switch (Text.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    result = Position.X + Text.Margin.Left;
                    break;
                case HorizontalAlignment.Center:
                    result = Position.X + (finalSize.Width - Text.DesiredSize.Width) / 2;
                    break;
                case HorizontalAlignment.Right:
                    result = Position.X + finalSize.Width - Text.DesiredSize.Width - Text.Margin.Right;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        /// <summary>
        /// The vertical rule mirrors the horizontal one: Top and Bottom keep their margin, Center
        /// splits the spare height evenly, and any other value throws.
        /// </summary>
        private double CalculateTextY(Size finalSize)
        {
            double result;
            switch (Text.VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    result = Position.Y + Text.Margin.Top;
                    break;
                case VerticalAlignment.Center:
                    result = Position.Y + (finalSize.Height - Text.DesiredSize.Height) / 2;
                    break;
                case VerticalAlignment.Bottom:
                    result = Position.Y + finalSize.Height - Text.DesiredSize.Height - Text.Margin.Bottom;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }
    }
}
