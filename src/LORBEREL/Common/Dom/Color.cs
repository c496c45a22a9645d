/*
 * An RGBA colour with one byte per channel; alpha defaults to 255, which is fully opaque.
 */
namespace LORBEREL.Common.Dom
{
    public class Color
    {
        public Color(byte r, byte g, byte b, byte a = byte.MaxValue)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        /// <summary>
        /// Copies all four channels into a new object, so later changes to the source do not reach
        /// the copy.
        /// </summary>
        public Color(Color source) : this(source.R, source.G, source.B, source.A)
        {
        }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public byte A { get; set; }

        /// <summary>
        /// A new all-zero colour on every read.
        /// </summary>
        public static Color Transparent => new Color(0, 0, 0, 0);

        /// <summary>
        /// Sets the alpha from an opacity in percent; a value outside 0..100 changes nothing.
        /// </summary>
        public bool SetOpacity(int opacityPercent)
        {
            if (opacityPercent < 0 || opacityPercent > 100)
            {
                return false;
            }

            // The division is integer division, so 50 gives 255*50/100 = 127, 100 gives 255 and 0
            // gives 0.
            A = (byte)(byte.MaxValue * opacityPercent / 100);
            return true;
        }
    }
}
