using LORBEREL.Core.Visuals;
using LORBEREL.Example;

namespace LORBEREL.Core.Tests
{
    internal static class TextMeasure
    {
        /// <summary>
        /// Gives every text under a panel that has no measure function the example's plain one:
        /// the example reaches the texts of a whole timeline only.
        /// </summary>
        public static void ApplyTo(Visual root)
        {
            if (root is TextVisual text && text.ExternalMeasureFunction == null)
            {
                text.ExternalMeasureFunction = CallerParts.MeasureText;
            }

            foreach (var child in root.VisualChildren)
            {
                ApplyTo(child);
            }
        }
    }
}
