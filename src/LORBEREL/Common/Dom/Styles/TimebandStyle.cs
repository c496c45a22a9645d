/*
 * The look of the time band: scale labels, the band shape (20 high by default), end caps, the
 * today text, the elapsed-time fill, and whether the today marker sits above the band.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public class TimebandStyle
    {
        public TextStyle ScaleStyle { get; set; } = new TextStyle();

        public ShapeStyle ShapeStyle { get; set; } = new ShapeStyle { Height = 20 };

        public TextStyle EndCapsStyle { get; set; } = new TextStyle();

        public TextStyle TodayTextStyle { get; set; } = new TextStyle();

        public ShapeStyle ElapsedTimeStyle { get; set; } = new ShapeStyle { Background = new Color(237, 125, 49) };

        public bool TodayMarkerAboveTimeband { get; set; }
    }
}
