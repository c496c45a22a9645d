/*
 * Geometry helpers for cutting connector segments against rectangles and for splitting a segment
 * around covered parts. Clipping intersects the segment's infinite line with each rectangle edge's
 * infinite line and keeps hits that fall within that edge. It needs exactly two distinct hits,
 * which it then clamps into the segment's own coordinate range. Splitting orders points left to
 * right, and top to bottom when X values are within 0.001, then walks sorted covers to emit the
 * uncovered gaps. A connector's single full segment is also built here from its position and size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom;

namespace LORBEREL.Core.Visuals
{
    public static class ElementsIntersection
    {
        public static bool IsSegmentInsideRectangle(Rectangle rectangle, Segment segment)
        {
            // The comparisons are strict, so an end lying on an edge counts as outside. Both ends
            // being inside is enough, because a rectangle is convex.
            return rectangle.Position.X < segment.Point1.X && rectangle.Position.X < segment.Point2.X &&
                   rectangle.Position.X + rectangle.Size.Width > segment.Point1.X &&
                   rectangle.Position.X + rectangle.Size.Width > segment.Point2.X &&
                   rectangle.Position.Y < segment.Point1.Y && rectangle.Position.Y < segment.Point2.Y &&
                   rectangle.Position.Y + rectangle.Size.Height > segment.Point1.Y &&
                   rectangle.Position.Y + rectangle.Size.Height > segment.Point2.Y;
        }

        public static Segment CalculateIntersectionSegment(Rectangle rectangle, Segment segment)
        {
            var intersectionPoints = new List<Point?>();
            // Edges are tried top, bottom, left, right, and this order decides which hit becomes
            // Point1 of the result.
            intersectionPoints.AddIfNotNull(GetIntersectionPointWithTop(rectangle, segment));
            intersectionPoints.AddIfNotNull(GetIntersectionPointWithBottom(rectangle, segment));
            intersectionPoints.AddIfNotNull(GetIntersectionPointWithLeft(rectangle, segment));
            intersectionPoints.AddIfNotNull(GetIntersectionPointWithRight(rectangle, segment));

            // A line through a corner is reported by two edges, so duplicates are dropped before
            // counting. Fewer than two distinct hits, as for a line missing the rectangle, gives
            // null. Example: rectangle at (0,0) sized 10 by 10 and segment (5,5)-(20,5): top and
            // bottom are parallel, left gives (0,5), right gives (10,5), and clamping yields
            // (5,5)-(10,5).
            return intersectionPoints.Distinct().Count() != 2
                ? null
                : GetIntersectionSegment(intersectionPoints.Distinct().ToList(), segment);
        }

        static Segment GetIntersectionSegment(List<Point?> intersectionPoints, Segment originalSegment)
        {
            // Point? requires Point to be a value type, so the edits below change local copies,
            // not the list.
            var point1 = intersectionPoints.First().Value;
            var point2 = intersectionPoints.Last().Value;

            // Each hit is clamped into the segment's X range and then its Y range, whatever the
            // segment's direction. Because the hits lie on the segment's line, this trims them to
            // the segment's ends.
            if (originalSegment.Point1.X < originalSegment.Point2.X)
            {
                point1.X = Math.Max(originalSegment.Point1.X, point1.X);
                point1.X = Math.Min(originalSegment.Point2.X, point1.X);
                point2.X = Math.Max(originalSegment.Point1.X, point2.X);
                point2.X = Math.Min(originalSegment.Point2.X, point2.X);
            }
            else
            {
                point1.X = Math.Max(originalSegment.Point2.X, point1.X);
                point1.X = Math.Min(originalSegment.Point1.X, point1.X);
                point2.X = Math.Max(originalSegment.Point2.X, point2.X);
                point2.X = Math.Min(originalSegment.Point1.X, point2.X);
            }

            if (originalSegment.Point1.Y < originalSegment.Point2.Y)
            {
                point1.Y = Math.Max(originalSegment.Point1.Y, point1.Y);
                point1.Y = Math.Min(originalSegment.Point2.Y, point1.Y);
                point2.Y = Math.Max(originalSegment.Point1.Y, point2.Y);
                point2.Y = Math.Min(originalSegment.Point2.Y, point2.Y);
            }
            else
            {
                point1.Y = Math.Max(originalSegment.Point2.Y, point1.Y);
                point1.Y = Math.Min(originalSegment.Point1.Y, point1.Y);
                point2.Y = Math.Max(originalSegment.Point2.Y, point2.Y);
                point2.Y = Math.Min(originalSegment.Point1.Y, point2.Y);
            }

            // If both hits clamp to the same end, the segment lies outside the rectangle. For
            // (15,5)-(20,5) against the 10 by 10 rectangle, both hits become (15,5), so the result
            // is null.
            if (point1.Equals(point2))
            {
                return null;
            }

            // Name and Background are copied, but LineType is set to Normal instead of taken from
            // the original.
            var segment = new Segment()
            {
                Point1 = point1,
                Point2 = point2,
                Name = originalSegment.Name,
                LineType = LineType.Normal,
                Background = originalSegment.Background
            };
            return segment;
        }

        static Point? GetIntersectionPointWithTop(Rectangle rectangle, Segment segment)
        {
            // The edge is used as an infinite line, so a hit is accepted only when its X lies
            // within the edge, ends included. Parallel lines give null.
            var intersectionPoint = LinesIntersection(segment.Point1, segment.Point2, new Point(rectangle.Position.X, rectangle.Position.Y),
                                     new Point(rectangle.Position.X + rectangle.Size.Width, rectangle.Position.Y));

            if (intersectionPoint == null)
            {
                return null;
            }

            if (intersectionPoint.Value.X >= rectangle.Position.X && intersectionPoint.Value.X <= rectangle.Position.X + rectangle.Size.Width)
            {
                return intersectionPoint;
            }

            return null;
        }

        static Point? GetIntersectionPointWithBottom(Rectangle rectangle, Segment segment)
        {
            // Works like the top edge, on the line at the bottom Y.
            var intersectionPoint = LinesIntersection(segment.Point1, segment.Point2, new Point(rectangle.Position.X, rectangle.Position.Y + rectangle.Size.Height),
                                     new Point(rectangle.Position.X + rectangle.Size.Width, rectangle.Position.Y + rectangle.Size.Height));

            if (intersectionPoint == null)
            {
                return null;
            }

            if (intersectionPoint.Value.X >= rectangle.Position.X && intersectionPoint.Value.X <= rectangle.Position.X + rectangle.Size.Width)
            {
                return intersectionPoint;
            }

            return null;
        }

        static Point? GetIntersectionPointWithLeft(Rectangle rectangle, Segment segment)
        {
            // For vertical edges the range check is on Y, so a corner hit passes both here and on
            // the top or bottom edge.
            var intersectionPoint = LinesIntersection(segment.Point1, segment.Point2, new Point(rectangle.Position.X, rectangle.Position.Y),
                                     new Point(rectangle.Position.X, rectangle.Position.Y + rectangle.Size.Height));

            if (intersectionPoint == null)
            {
                return null;
            }

            if (intersectionPoint.Value.Y >= rectangle.Position.Y && intersectionPoint.Value.Y <= rectangle.Position.Y + rectangle.Size.Height)
            {
                return intersectionPoint;
            }
            return null;
        }

        static Point? GetIntersectionPointWithRight(Rectangle rectangle, Segment segment)
        {
            // Mirror of the left edge at the right X.
            var intersectionPoint = LinesIntersection(segment.Point1, segment.Point2, new Point(rectangle.Position.X + rectangle.Size.Width, rectangle.Position.Y),
                                     new Point(rectangle.Position.X + rectangle.Size.Width, rectangle.Position.Y + rectangle.Size.Height));

            if (intersectionPoint == null)
            {
                return null;
            }

            if (intersectionPoint.Value.Y >= rectangle.Position.Y && intersectionPoint.Value.Y <= rectangle.Position.Y + rectangle.Size.Height)
            {
                return intersectionPoint;
            }
            return null;
        }


        internal static void FillConnectorVisualFullSegmentsIfNeeded(ConnectorVisual connectorVisual)
        {
            // FullSegments is replaced in every branch, and a zero size gives an empty dictionary.
            if ((connectorVisual.Size.Height == connectorVisual.Size.Width) && (connectorVisual.Size.Width == 0))
            {
                connectorVisual.FullSegments = new Dictionary<Segment, List<Segment>>();
                return;
            }
            // Taller than wide gives a vertical segment running down from Position by Height:
            // position (40,10) with size 2 by 100 gives (40,10)-(40,110). A square of nonzero size
            // falls through to the horizontal branch.
            if (connectorVisual.Size.Height > connectorVisual.Size.Width)
            {
                var fullSegment = new Segment()
                               {
                                   Point1 = connectorVisual.Position,
                                   Point2 = new Point(connectorVisual.Position.X, connectorVisual.Position.Y + connectorVisual.Size.Height),
                                   LineType = connectorVisual.LineType,
                                   Background = connectorVisual.Background
                               };
                connectorVisual.FullSegments = new Dictionary<Segment, List<Segment>>();
                // The new segment's Name is not set, and it maps to an empty list.
                connectorVisual.FullSegments.Add(fullSegment, new List<Segment>());
                return;
            }
            {
                var fullSegment = new Segment()
                               {
                                   Point1 = connectorVisual.Position,
                                   Point2 = new Point(connectorVisual.Position.X + connectorVisual.Size.Width, connectorVisual.Position.Y),
                                   LineType = connectorVisual.LineType,
                                   Background = connectorVisual.Background
                               };
                connectorVisual.FullSegments = new Dictionary<Segment, List<Segment>>();
                connectorVisual.FullSegments.Add(fullSegment, new List<Segment>());
            }
        }

        internal static List<Segment> CreateSegmentsBySplittingSegment(Segment segment, List<Segment> coveredSegments)
        {
            // With no covers, the input segment itself is returned as the only piece.
            if (coveredSegments == null || coveredSegments.Count == 0)
            {
                return new List<Segment>() { segment };
            }

            var result = new List<Segment>();
            var startPoint = GetLeftTopPoint(segment);
            // Covers are ordered by Point1.X, Point2.X, Point1.Y, then Point2.Y into a new list,
            // so the caller's list keeps its order.
            coveredSegments = coveredSegments
                .OrderBy(s => s.Point1.X)
                .ThenBy(s => s.Point2.X)
                .ThenBy(s => s.Point1.Y)
                .ThenBy(s => s.Point2.Y).ToList();
            foreach (var itemSegment in coveredSegments)
            {
                // Each gap runs from the current start to this cover's left-top end and is kept
                // only when the start is strictly before it, so a cover beginning at or before the
                // start adds nothing. Example: segment (0,0)-(100,0) with covers (20,0)-(30,0) and
                // (50,0)-(60,0) gives (0,0)-(20,0), then (30,0)-(50,0), then (60,0)-(100,0) after
                // the loop.
                Point endPoint = GetLeftTopPoint(itemSegment.Point1, itemSegment.Point2);
                if (IsLess(startPoint, endPoint))
                {
                    result.Add(new Segment()
                              {
                                  Point1 = startPoint,
                                  Point2 = endPoint,
                                  Name = segment.Name,
                                  LineType = segment.LineType,
                                  Background = segment.Background
                              });
                }
                // The next gap starts after this cover, even when the cover reaches past the
                // segment's end; a cover inside an earlier one leaves the start where it is.
                var coverEnd = GetRightBottomPoint(itemSegment.Point1, itemSegment.Point2);
                if (IsLess(startPoint, coverEnd))
                {
                    startPoint = coverEnd;
                }
            }
            var endSegmentPoint = GetRightBottomPoint(segment);
            // When a cover reaches the segment's end or beyond, the start is no longer before the
            // end and no last piece is added.
            if (IsLess(startPoint, endSegmentPoint))
            {
                result.Add(new Segment()
                {
                    Point1 = startPoint,
                    Point2 = endSegmentPoint,
                    Name = segment.Name,
                    LineType = segment.LineType,
                    Background = segment.Background
                });
            }
            return result;
        }

        private static bool IsLess(Point point1, Point point2)
        {
            // Points order by X first. Y decides only when point1.X is not smaller and the X
            // values differ by less than 0.001, as on a vertical segment: (5,10) is less than
            // (5,20).
            return point1.X < point2.X || (Math.Abs(point1.X - point2.X) < 0.001 && point1.Y < point2.Y);
        }

        private static Point GetLeftTopPoint(Point point1, Point point2)
        {
            // Uses the same ordering as IsLess and returns the earlier point, or point2 when
            // neither is less.
            if (point1.X < point2.X || (Math.Abs(point1.X - point2.X) < 0.001 && point1.Y < point2.Y))
            {
                return point1;
            }
            return point2;
        }

        private static Point GetRightBottomPoint(Point point1, Point point2)
        {
            // Uses the same ordering and returns the later point, or point1 when neither is less.
            if (point1.X < point2.X || (Math.Abs(point1.X - point2.X) < 0.001 && point1.Y < point2.Y))
            {
                return point2;
            }
            return point1;
        }

        private static Point GetRightBottomPoint(Segment segment)
        {
            // Returns Point2 unless Point1 is strictly later, so equal points give Point2.
            if (!(segment.Point1.X > segment.Point2.X || (Math.Abs(segment.Point1.X - segment.Point2.X) < 0.001 && segment.Point1.Y > segment.Point2.Y)))
            {
                return segment.Point2;
            }
            return segment.Point1;
        }

        private static Point GetLeftTopPoint(Segment segment)
        {
            // Returns Point1 when it is strictly earlier, otherwise Point2.
            if (!(segment.Point1.X < segment.Point2.X || (Math.Abs(segment.Point1.X - segment.Point2.X) < 0.001 && segment.Point1.Y < segment.Point2.Y)))
            {
                return segment.Point2;
            }
            return segment.Point1;
        }

        /// <summary>
        /// Calculates an intersection of two lines
        /// 
        /// Based on an answer:
        /// http://stackoverflow.com/a/24469207 
        /// to a question:
        /// http://stackoverflow.com/q/24467971
        /// </summary>
        /// <param name="point1FirstLine"></param>
        /// <param name="point2FirstLine"></param>
        /// <param name="point1SecondLine"></param>
        /// <param name="point2SecondLine"></param>
        /// <returns></returns>
        public static Point? LinesIntersection(Point point1FirstLine, Point point2FirstLine, Point point1SecondLine, Point point2SecondLine)
        {
            // Each line is written as a*x + b*y = c, with a the Y change and b the negated X
            // change, and the pair is solved by Cramer's rule.
            double a1 = point2FirstLine.Y - point1FirstLine.Y;
            double b1 = point1FirstLine.X - point2FirstLine.X;
            double c1 = a1 * point1FirstLine.X + b1 * point1FirstLine.Y;

            double a2 = point2SecondLine.Y - point1SecondLine.Y;
            double b2 = point1SecondLine.X - point2SecondLine.X;
            double c2 = a2 * point1SecondLine.X + b2 * point1SecondLine.Y;

            // Delta is also zero for coincident lines, such as a segment lying along a rectangle
            // edge.
            double delta = a1 * b2 - a2 * b1;

            //If lines are parallel, intersection point will contain infinite values
            if (delta == 0)
            {
                return null;
            }

            // Example: (0,0)-(10,10) and (0,10)-(10,0) give a1=10, b1=-10, c1=0, a2=-10, b2=-10,
            // c2=-100 and delta=-200, so x = -1000/-200 = 5 and y = -1000/-200 = 5.
            return new Point((b2 * c1 - b1 * c2) / delta, (a1 * c2 - a2 * c1) / delta);

        }
    }
}
