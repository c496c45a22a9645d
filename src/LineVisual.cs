/*
 * Models a straight line whose start point is the visual's position and whose end point is stored
 * separately. When the position changes, the end point moves by the same amount, so the line keeps
 * its length and direction. Explicit casts turn it into a solid segment that has both points, or
 * into a solid connector that takes only the thickness.
 */
using LORBEREL.Common;
using LORBEREL.Common.Dom;

namespace LORBEREL.Core.Visuals
{
    public class LineVisual : Visual
    {
        private Point _endPoint;

        private double _thickness;

        public Point StartPoint
        {
            get { return Position; }
            set { Position = value; }
        }

        public Point EndPoint
        {
            get { return _endPoint; }
            set { _endPoint = value; }
        }

        public double Thickness
        {
            get { return _thickness; }
            set { _thickness = value; }
        }

        protected override void HandlePositionChanged(Point oldPosition)
        {
            double deltaX = Position.X - oldPosition.X;
            double deltaY = Position.Y - oldPosition.Y;

            // E.g. moving the start from (0,0) to (5,2) shifts an end point at (10,10) to (15,12).
            EndPoint = new Point(EndPoint.X + deltaX, EndPoint.Y + deltaY);
        }

        public static explicit operator Segment(LineVisual visual)
        {
            var segment = new Segment();

            segment.Point1 = visual.StartPoint;
            segment.Point2 = visual.EndPoint;
            segment.LineType = LineType.Solid;
            return segment;
        }

        public static explicit operator ConnectorVisual(LineVisual visual)
        {
            // Only thickness and line type carry over here; the start and end points are not
            // copied into the connector.
            var connector = new ConnectorVisual()
            {
                LineWeight = (float)visual.Thickness,
                LineType = LineType.Solid
            };

            return connector;
        }
    }
}
