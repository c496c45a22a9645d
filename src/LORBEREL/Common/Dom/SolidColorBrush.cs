/*
 * A brush of one colour that converts both ways to and from Color, with null converting to null.
 * The brush keeps the very Color object it is given, so changing that colour changes the brush.
 */
namespace LORBEREL.Common.Dom
{
    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; }

        public static implicit operator SolidColorBrush(Color color) => color == null ? null : new SolidColorBrush(color);

        public static implicit operator Color(SolidColorBrush brush) => brush?.Color;
    }
}
