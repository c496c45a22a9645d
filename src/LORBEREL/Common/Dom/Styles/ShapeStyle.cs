/*
 * Fill, size, margin and border of a shape; a new style is 12 by 12 with a weight-1 black border.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public class ShapeStyle
    {
        public SolidColorBrush Background { get; set; } = new Color(68, 114, 196);

        public double Width { get; set; } = 12;

        public double Height { get; set; } = 12;

        public Thickness Margin { get; set; } = new Thickness();

        public LineStyle BorderStyle { get; set; } = new LineStyle();
    }
}
