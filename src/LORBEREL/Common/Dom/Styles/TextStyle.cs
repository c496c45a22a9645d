/*
 * Font, alignment, spacing, colours and width limits of one text element. Unless set, the text is
 * Arial at size 10, black, centred and unbounded in width.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public class TextStyle
    {
        public string FontFamily { get; set; } = "Arial";

        public int FontSize { get; set; } = 10;

        public bool IsBold { get; set; }

        public bool IsItalic { get; set; }

        public bool IsUnderlined { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Center;

        public Thickness Margin { get; set; } = new Thickness();

        public Thickness Padding { get; set; } = new Thickness();

        /// <summary>
        /// Background starts as null, unlike Foreground, so text has no fill of its own unless one
        /// is set.
        /// </summary>
        public SolidColorBrush Background { get; set; }

        public SolidColorBrush Foreground { get; set; } = new Color(0, 0, 0);

        public double MaxWidth { get; set; } = double.PositiveInfinity;

        /// <summary>
        /// A fixed width for the text; null lets the text take its measured width.
        /// </summary>
        public double? CustomWidth { get; set; }

        public bool IsVisible { get; set; } = true;

        public bool SmartForegroundIsActive { get; set; }

        public SolidColorBrush SmartForeground { get; set; }
    }
}
