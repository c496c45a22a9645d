using System;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Core.Visuals.Swimlanes.SwimlaneMilestoneSlots;

namespace LORBEREL.Core.Visuals
{
    /// <summary>
    /// A milestone in a swimlane row: the marker sits between the four label slots, with its
    /// vertical centre where SwimlaneRowLayoutCalculator puts the row's centre line.
    /// </summary>
    public class SwimlaneMilestoneVisual : DataBoundVisual<SwimlaneMilestone>
    {
        private ShapeVisual _marker;
        private AboveSwimlaneMilestoneSlot _topDetailsSlot;
        private LeftSwimlaneMilestoneSlot _leftDetailsSlot;
        private RightSwimlaneMilestoneSlot _rightDetailsSlot;
        private BelowSwimlaneMilestoneSlot _bottomDetailsSlot;

        public ShapeVisual Marker
        {
            get => _marker;
            set => SetVisualChild(ref _marker, value);
        }

        /// <summary>
        /// Held by one of the slots.
        /// </summary>
        public TextVisual Title { get; set; }

        public AboveSwimlaneMilestoneSlot TopDetailsSlot
        {
            get => _topDetailsSlot;
            set => SetVisualChild(ref _topDetailsSlot, value);
        }

        public LeftSwimlaneMilestoneSlot LeftDetailsSlot
        {
            get => _leftDetailsSlot;
            set => SetVisualChild(ref _leftDetailsSlot, value);
        }

        public RightSwimlaneMilestoneSlot RightDetailsSlot
        {
            get => _rightDetailsSlot;
            set => SetVisualChild(ref _rightDetailsSlot, value);
        }

        public BelowSwimlaneMilestoneSlot BottomDetailsSlot
        {
            get => _bottomDetailsSlot;
            set => SetVisualChild(ref _bottomDetailsSlot, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Marker.Measure(availableSize);
            TopDetailsSlot.Measure(availableSize);
            LeftDetailsSlot.Measure(availableSize);
            RightDetailsSlot.Measure(availableSize);
            BottomDetailsSlot.Measure(availableSize);

            return GetContentSize();
        }

        /// <summary>
        /// Left and right slots are centred on the marker; the top and bottom slots are centred
        /// over it and clear the side slots when they are wider than the marker.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Marker.Arrange(Marker.DesiredSize);
            TopDetailsSlot.Arrange(TopDetailsSlot.DesiredSize);
            LeftDetailsSlot.Arrange(LeftDetailsSlot.DesiredSize);
            RightDetailsSlot.Arrange(RightDetailsSlot.DesiredSize);
            BottomDetailsSlot.Arrange(BottomDetailsSlot.DesiredSize);

            double markerLeft = GetMarkerLeft();
            double centerX = markerLeft + Marker.DesiredWidth / 2;
            double centerY = GetHeightAboveCenter();

            Marker.Position = new Point(markerLeft, centerY - Marker.DesiredHeight / 2);
            LeftDetailsSlot.Position = new Point(markerLeft - Marker.Margin.Left - LeftDetailsSlot.DesiredWidth, centerY - LeftDetailsSlot.DesiredHeight / 2);
            RightDetailsSlot.Position = new Point(markerLeft + Marker.DesiredWidth + Marker.Margin.Right, centerY - RightDetailsSlot.DesiredHeight / 2);
            TopDetailsSlot.Position = new Point(centerX - TopDetailsSlot.DesiredWidth / 2, centerY - GetHalfHeightBeside(TopDetailsSlot) - TopDetailsSlot.DesiredHeight);
            BottomDetailsSlot.Position = new Point(centerX - BottomDetailsSlot.DesiredWidth / 2, centerY + GetHalfHeightBeside(BottomDetailsSlot));

            return GetContentSize();
        }

        /// <summary>
        /// The same offset SwimlaneRowVisual takes off the date's x to centre the marker on it.
        /// </summary>
        private double GetMarkerLeft()
        {
            return new[]
            {
                TopDetailsSlot.DesiredWidth / 2 - Marker.DesiredWidth / 2,
                LeftDetailsSlot.DesiredWidth + Marker.Margin.Left,
                BottomDetailsSlot.DesiredWidth / 2 - Marker.DesiredWidth / 2
            }.Max();
        }

        private double GetHeightAboveCenter()
        {
            return VisualOperations.CalcItemAboveTop(TopDetailsSlot.DesiredWidth, TopDetailsSlot.DesiredHeight, Marker.DesiredHeight,
                Marker.DesiredWidth, RightDetailsSlot.DesiredHeight, LeftDetailsSlot.DesiredHeight);
        }

        private double GetHeightBelowCenter()
        {
            return VisualOperations.CalcItemHeightBelowTask(BottomDetailsSlot.DesiredWidth, BottomDetailsSlot.DesiredHeight, Marker.DesiredHeight,
                Marker.DesiredWidth, RightDetailsSlot.DesiredHeight, LeftDetailsSlot.DesiredHeight);
        }

        /// <summary>
        /// Half the height the top or bottom slot must clear: the marker's, or the tallest of
        /// marker and side slots when the slot is wider than the marker.
        /// </summary>
        private double GetHalfHeightBeside(Visual slot)
        {
            if (slot.DesiredWidth > Marker.DesiredWidth)
            {
                return Math.Max(Marker.DesiredHeight, Math.Max(LeftDetailsSlot.DesiredHeight, RightDetailsSlot.DesiredHeight)) / 2;
            }

            return Marker.DesiredHeight / 2;
        }

        private Size GetContentSize()
        {
            double centerX = GetMarkerLeft() + Marker.DesiredWidth / 2;
            double width = new[]
            {
                centerX + Marker.DesiredWidth / 2 + Marker.Margin.Right + RightDetailsSlot.DesiredWidth,
                centerX + TopDetailsSlot.DesiredWidth / 2,
                centerX + BottomDetailsSlot.DesiredWidth / 2
            }.Max();

            return new Size(width, GetHeightAboveCenter() + GetHeightBelowCenter());
        }
    }
}
