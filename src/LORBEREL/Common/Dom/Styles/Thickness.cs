/*
 * Four integer edge widths that cannot change once built; the parameterless constructor gives zero
 * on every edge.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public class Thickness
    {
        public Thickness()
        {
        }

        public Thickness(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }

        public int Top { get; }

        public int Right { get; }

        public int Bottom { get; }
    }
}
