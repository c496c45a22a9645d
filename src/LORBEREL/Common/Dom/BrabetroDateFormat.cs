/*
 * Settings for how a date and its time are written: a format string, a separator, and flags for
 * which parts are visible.
 */
namespace LORBEREL.Common.Dom
{
    public class BrabetroDateFormat
    {
        public string FormatString { get; set; }

        public bool UseInternationalDateFormat { get; set; }

        public char Separator { get; set; }

        public bool DateIsVisible { get; set; }

        public bool TimeIsVisible { get; set; }
    }
}
