/*
 * Black is a new brush on every read, so changing one caller's brush touches no other caller's.
 */
namespace LORBEREL.Common.Dom
{
    public static class Brushes
    {
        public static SolidColorBrush Black => new SolidColorBrush(new Color(0, 0, 0));
    }
}
