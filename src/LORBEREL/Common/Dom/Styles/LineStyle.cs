/*
 * A line's weight and colour, by default weight 1 and black.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public class LineStyle
    {
        public float LineWeight { get; set; } = 1f;

        public SolidColorBrush LineColor { get; set; } = new Color(0, 0, 0);
    }
}
