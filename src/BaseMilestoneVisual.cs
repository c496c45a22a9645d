/*
 * Lays out a milestone as two child visuals, a shape marker and a details payload, beside or above
 * each other according to the milestone's shape. Measure first sizes both children freely, then
 * re-measures the details against the room left between the milestone's Left offset and the
 * available width, and derives the combined desired size. Arrange sizes both children to their
 * desired sizes and then positions them by the marker's ShapeType: flags and pyramids put details
 * right of the marker, ArrowLeft puts them left of it, and any other shape stacks the details over
 * a centred marker. The bounding box and title-position helpers reuse the same desired sizes, so
 * they give meaningful results only after a measure pass.
 */
using System;
using LORBEREL.Common;
using LORBEREL.Common.Dom;

namespace LORBEREL.Core.Visuals
{
    public class BaseMilestoneVisual<T, K> : DataBoundVisual<T> where K : Visual
    {
        /// <summary>
        /// Marker and details are assigned only through SetVisualChild in the property setters
        /// below, not directly.
        /// </summary>
        private ShapeVisual _marker;
        private K _details;
        /// <summary>
        /// Which side of its date the milestone's payload goes; the milestone panels read it.
        /// </summary>
        private HorizontalAlignment _markerHorizontalAlignment;

        public HorizontalAlignment MarkerHorizontalAlignment
        {
            get => _markerHorizontalAlignment;
            set => _markerHorizontalAlignment = value;
        }

        public K Details
        {
            get => _details;
            set => SetVisualChild(ref _details, value);
        }

        public ShapeVisual Marker
        {
            get => _marker;
            set => SetVisualChild(ref _marker, value);
        }
    }

    public class MilestoneVisual : BaseMilestoneVisual<Milestone, MilestoneDetailsVisual>
    {
        /// <summary>
        /// Fixed 5-pixel gap subtracted in every room calculation made during measure.
        /// </summary>
        private const int _flagUpperMarginSpacingValueMeasureInPixel = 5;

        protected override Size MeasureOverride(Size availableSize)
        {
            // Both children get an unconstrained first measure so their DesiredSize values exist
            // before the room calculation reads them.
            Details.Measure(availableSize);
            Marker.Measure(availableSize);

            // This may re-measure Details with a narrower width, so the Details.DesiredSize reads
            // below must come after it.
            CalculateExpandedDetailsWithLeftMarginForMeasure(availableSize);

            var desiredSize = new Size() { Height = Details.DesiredSize.Height };
            // Connector and the two arrow shapes place details beside the marker, so widths add
            // and the taller child sets the height; margins are not counted in this branch.
            if (DataContext.Style.Shape == MilestoneShapes.Connector ||
                DataContext.Style.Shape == MilestoneShapes.SolidArrow ||
                DataContext.Style.Shape == MilestoneShapes.OutlineArrow)
            {
                desiredSize.Width = Details.DesiredSize.Width + Marker.DesiredSize.Width;
                desiredSize.Height = Math.Max(Marker.DesiredSize.Height, desiredSize.Height);
            }
            else if (DataContext.Style.Shape == MilestoneShapes.ArrowLeft)
            {
                // ArrowLeft also sits side by side but counts both children's left and right
                // margins; for example details 80 with margins 2 and 2, plus marker 16 with
                // margins 1 and 1, gives 102.
                desiredSize.Width = Details.DesiredSize.Width + Details.Margin.Left + Details.Margin.Right +
                                    Marker.DesiredSize.Width + Marker.Margin.Left + Marker.Margin.Right;
                desiredSize.Height = Math.Max(Marker.DesiredSize.Height, desiredSize.Height);
            }
            else
            {
                // All other shapes stack details above the marker, so the wider child sets the
                // width and the heights add.
                desiredSize.Width = Math.Max(Details.DesiredSize.Width, Marker.DesiredSize.Width);
                desiredSize.Height += Marker.DesiredSize.Height;
            }

            return desiredSize;
        }

        /// <summary>
        /// Re-measures Details so it fits the horizontal room around the milestone's Left offset;
        /// when the computed room is unusable, it falls back to the width from the first measure.
        /// </summary>
        private void CalculateExpandedDetailsWithLeftMarginForMeasure(Size availableSize)
        {
            if (DataContext.Style.Shape == MilestoneShapes.Connector ||
                DataContext.Style.Shape == MilestoneShapes.SolidArrow ||
                DataContext.Style.Shape == MilestoneShapes.OutlineArrow)
            {
                // Room to the right of the marker; for example width 300, Left 100, marker 20 with
                // zero margins gives 300-100-20-5 = 175.
                var detailsWidth = availableSize.Width - Left - Marker.DesiredSize.Width - Marker.Margin.Left -
                            Marker.Margin.Right - Details.Margin.Left - Details.Margin.Right -
                            _flagUpperMarginSpacingValueMeasureInPixel;
                // If padding would leave no content width, for example 175 minus padding 100 and
                // 100, the first-measure width is kept instead.
                if (detailsWidth - Details.Padding.Left - Details.Padding.Right <= 0)
                    detailsWidth = Details.DesiredSize.Width;

                Details.Measure(new Size(detailsWidth, availableSize.Height));
            }
            else if (DataContext.Style.Shape == MilestoneShapes.ArrowLeft)
            {
                // Room to the left of the marker; for example Left 50, marker 16 with margins 2
                // and 2 gives 50-25 = 25.
                double detailsWidth =
                    Left - (Marker.DesiredSize.Width + Marker.Margin.Left + Marker.Margin.Right +
                            _flagUpperMarginSpacingValueMeasureInPixel);

                if (detailsWidth <= 0)
                    detailsWidth = Details.DesiredSize.Width;

                Details.Measure(new Size(detailsWidth, availableSize.Height));
            }
            else
            {
                // Details are centred on Left, so half their width plus the gap must fit left of
                // it; Left 30 with details 80 gives 30-45 = -15.
                double leftRoom = Left - (Details.DesiredSize.Width / 2 + _flagUpperMarginSpacingValueMeasureInPixel);

                if (leftRoom < 0)
                {
                    // Width is clamped to twice the room left of Left; in the example 30-5 = 25,
                    // so Details is re-measured at 50.
                    leftRoom = Left - _flagUpperMarginSpacingValueMeasureInPixel;
                    Details.Measure(new Size(leftRoom * 2, availableSize.Height));
                    return;
                }
                else
                {
                    // Right edge of the centred details; if neither edge overflows, no re-measure
                    // happens and the first measure stands.
                    double rightX = Left + Details.DesiredSize.Width / 2 + _flagUpperMarginSpacingValueMeasureInPixel;
                    if (rightX >= availableSize.Width)
                    {
                        // Clamp to twice the room right of Left; available 400, Left 380, details
                        // 60 gives rightX 415 and a re-measure at (400-380-5)*2 = 30.
                        rightX = availableSize.Width - Left - _flagUpperMarginSpacingValueMeasureInPixel;
                        Details.Measure(new Size(rightX * 2, availableSize.Height));
                        return;
                    }
                }
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Children are arranged at their desired sizes first so that their Size values, read
            // by the helpers below, are set.
            Details.Arrange(Details.DesiredSize);
            Marker.Arrange(Marker.DesiredSize);

            Size arrangedSize = new Size(0, 0);

            // Arrange dispatches on Marker.ShapeType, while measure chose its branch from
            // DataContext.Style.Shape.
            switch (Marker.ShapeType)
            {
                case ShapeTypes.SolidPyramid:
                case ShapeTypes.OutlinePyramid:
                case ShapeTypes.Flag:
                    arrangedSize = ArrangeOverrideFlagAboveTimeband(finalSize);
                    break;

                case ShapeTypes.ArrowLeft:
                    arrangedSize = ArrangeOverrideArrowLeftAboveTimeband(finalSize);
                    break;

                default:
                    arrangedSize = ArrangeOverrideNonFlagAboveTimeband(finalSize);
                    break;
            }

            // The helper's computed size, not finalSize, is what reaches the base arrange.
            return base.ArrangeOverride(arrangedSize);
        }

        /// <summary>
        /// Virtual so subclasses can replace the stacked layout; the marker is centred horizontally
        /// in finalSize and aligned to its bottom edge, and the details start at the top.
        /// </summary>
        protected virtual Size ArrangeOverrideNonFlagAboveTimeband(Size finalSize)
        {
            Details.Position = new Point(Details.DesiredSize.GetLeftOffset(DesiredSize.Width), Position.Y);
            Marker.Position =
                new Point((finalSize.Width - Marker.Size.Width) / 2, Position.Y + finalSize.Height - Marker.DesiredSize.Height);
            return DesiredSize;
        }

        /// <summary>
        /// Places details to the right of the marker and vertically centres whichever child is
        /// shorter against the taller one.
        /// </summary>
        private Size ArrangeOverrideFlagAboveTimeband(Size finalSize)
        {
            Details.Position =
                new Point(
                    Marker.DesiredSize.Width + Marker.Margin.Left + Marker.Margin.Right + Details.Padding.Left,
                    Position.Y);

            // Marker is inset by half the connector line weight, for example margin 2 and weight 4
            // gives x = 4.
            var markerLeft = Marker.Margin.Left + DataContext.Style.ConnectorStyle.LineWeight / 2;
            if ((Marker.Size.Height) > (Details.Size.Height))
            {
                // Marker taller, for example 30 against details 20: marker sits at its top margin
                // and details move down by (30-20)/2 = 5.
                Marker.Position = new Point(markerLeft, Marker.Margin.Top);
                Details.Position =
                    new Point(Details.Position.X, (Marker.Size.Height - Details.Size.Height) / 2);
            }
            else
            {
                // Details taller or equal: details keep the Y set above and the marker is centred,
                // for example (20-12)/2 = 4.
                Marker.Position = new Point(markerLeft, (Details.Size.Height - Marker.Size.Height) / 2);
            }

            return new Size(DesiredSize.Width, Math.Max(Marker.Size.Height, Details.Size.Height));
        }

        /// <summary>
        /// Arrange and layout code, Details and Marker position Ahead/Behind Timeband and
        /// calculate appropriate final available size.
        /// </summary>
        /// <param name="finalSize">
        /// The final area within the parent that this object
        /// should use to arrange itself and its children.
        /// </param>
        private Size ArrangeOverrideArrowLeftAboveTimeband(Size finalSize)
        {
            // Mirrors the flag layout: details start at their left margin, and the marker starts
            // after the details width, both details margins and the marker's left padding.
            var detailsLeft = Details.Margin.Left;
            var markerLeft = Details.DesiredSize.Width + Details.Margin.Left + Details.Margin.Right +
                             Marker.Padding.Left;

            if (Marker.Size.Height > Details.Size.Height)
            {
                Marker.Position = new Point(markerLeft, Marker.Margin.Top);
                Details.Position = new Point(detailsLeft, (Marker.Size.Height - Details.Size.Height) / 2);
            }
            else
            {
                Marker.Position = new Point(markerLeft, (Details.Size.Height - Marker.Size.Height) / 2);
                Details.Position = new Point(detailsLeft, Position.Y);
            }

            return new Size(DesiredSize.Width, Math.Max(Marker.Size.Height, Details.Size.Height));
        }

        /// <summary>
        /// Width and height taken up by details plus marker, used to place flag titles. Flags,
        /// pyramids and ArrowLeft sit side by side; other shapes only take the wider width, and height stays
        /// at the details height.
        /// </summary>
        public virtual Size GetPayloadBoundingBox()
        {
            var width = Details.DesiredSize.Width;
            var height = Details.DesiredSize.Height;

            if (Marker.ShapeType == ShapeTypes.OutlinePyramid ||
                Marker.ShapeType == ShapeTypes.SolidPyramid || Marker.ShapeType == ShapeTypes.Flag)
            {
                width += Marker.DesiredSize.Width;
                height = Math.Max(height, Marker.DesiredSize.Height);
            }
            else if (Marker.ShapeType == ShapeTypes.ArrowLeft)
            {
                // ArrowLeft width adds the marker margins and half the connector line weight; for
                // example 80 + (16+2+2+4/2) = 102.
                width += (Marker.DesiredSize.Width + Marker.Margin.Left + Marker.Margin.Right +
                          DataContext.Style.ConnectorStyle.LineWeight / 2);
                height = Math.Max(height, Marker.DesiredSize.Height);
            }
            else
            {
                // Only the width changes here; the height stays at the details height.
                width = Math.Max(Details.DesiredSize.Width, Marker.DesiredSize.Width);
            }

            return new Size(width, height);
        }

        /// <summary>
        /// This function calculates the value of the title Position for Flagup and Flagdown Milestone when Payload
        /// Title Outside the Allocated Space. 
        /// </summary>
        public double CalcFlagMilestoneTitleTopPositionFromMarkerPosition(double flagMarkerTop)
        {
            // The payload box is measured around the marker's vertical centre, so both branches
            // below offset from that centre.
            var payloadSize = GetPayloadBoundingBox();

            if (DataContext.Style.IsBelowTimeband)
            {
                //Flag Below the Timeband
                return flagMarkerTop + (Marker.Size.Height / 2) + (payloadSize.Height / 2) -
                       Details.TitleTextElement.Size.Height;
            }
            else
            {
                //Flag Above the Timeband
                var overhang = payloadSize.Height - Marker.Size.Height;

                overhang = overhang / 2;
                return flagMarkerTop - overhang;
            }
        }
    }
}
