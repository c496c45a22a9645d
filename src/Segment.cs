/*
 * Line segment visual between two points, where Point1 is the base Position. It keeps Point2 and
 * children moving with Point1, compares segments regardless of direction, and derives length,
 * bounds and vertical or horizontal tests from the endpoints.
 */
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using System;

namespace LORBEREL.Core.Visuals
{
    public class Segment : Visual
    {
        private Point _point2;

        private LineType _lineType;

        public Segment()
        {
        }

        public Point Point1
        {
            get { return Position; }
            set { Position = value; }
        }

        public Point Point2
        {
            get { return _point2; }
            set { _point2 = value; }
        }

        /// <summary>
        /// Given the previous position, shifts Point2 and every child by Point1's delta so the
        /// segment keeps its shape; e.g. Point1 moving from (0,0) to (5,2) moves Point2 from (10,0)
        /// to (15,2).
        /// </summary>
        protected override void HandlePositionChanged(Point oldPosition)
        {
            var difX = Point1.X - oldPosition.X;
            var difY = Point1.Y - oldPosition.Y;
            Point2 = new Point(Point2.X + difX, Point2.Y + difY);
            foreach (var child in VisualChildren)
            {
                var childPos = child.Position;
                child.Position = new Point(childPos.X + difX, childPos.Y + difY);
            }
        }

        public override string ToString()
        {
            return "{Point1.X = " + Point1.X + ", Point1.Y = " + Point1.Y + ", Point2.X = " + Point2.X + ", Point2.Y = " + Point2.Y + "}";
        }

        /// <summary>
        /// Equal when both endpoints match exactly in either order, so A to B equals B to A; no
        /// tolerance is applied.
        /// </summary>
        public override bool Equals(object obj)
        {
            var seg = obj as Segment;
            if (seg == null)
            {
                return false;
            }
            if ((Point1.Equals(seg.Point1) && Point2.Equals(seg.Point2)) ||
                (Point2.Equals(seg.Point1) && Point1.Equals(seg.Point2)))
            {
                return true;
            }
            return false;
        }

        public double Length
        {
            get { return Math.Sqrt(Math.Pow(Math.Abs(Point1.X - Point2.X), 2) + Math.Pow(Math.Abs(Point1.Y - Point2.Y), 2)); }
        }

        public bool IsVertical
        {
            // Ends within 0.001 in x count as vertical; IsHorizontal applies the same tolerance to
            // y.
            get { return Math.Abs(Point1.X - Point2.X) < 0.001 ? true : false; }
        }

        public bool IsHorizontal
        {
            get { return Math.Abs(Point1.Y - Point2.Y) < 0.001 ? true : false; }
        }

        /// <summary>
        /// Top and Left take the smaller coordinate and Height and Width the absolute difference,
        /// so they hold whichever way the points are ordered.
        /// </summary>
        public double Top
        {
            get { return Math.Min(Point1.Y, Point2.Y); }
        }

        public double Left
        {
            get { return Math.Min(Point1.X, Point2.X); }
        }

        public double Height
        {
            get { return Math.Abs(Point2.Y - Point1.Y); }
        }

        public double Width
        {
            get { return Math.Abs(Point2.X - Point1.X); }
        }

        public LineType LineType
        {
            get
            {
                return _lineType;
            }
            set
            {
                _lineType = value;
            }
        }
    }
}
