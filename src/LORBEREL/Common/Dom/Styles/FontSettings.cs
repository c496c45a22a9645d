/*
 * Font name and size, plus bold, italic and underline flags, for a piece of text.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public class FontSettings
    {
        public string FontName { get; set; }

        public int FontSize { get; set; }

        public bool IsBold { get; set; }

        public bool IsItalic { get; set; }

        public bool IsUnderlined { get; set; }
    }
}
