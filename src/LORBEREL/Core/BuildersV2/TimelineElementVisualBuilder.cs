using LORBEREL.Common.Dom;
using LORBEREL.Common.Dom.Styles;
using LORBEREL.Core.Visuals;

namespace LORBEREL.Core.BuildersV2
{
	/// <summary>
	/// Base of the visual builders, with the text and colour helpers they share.
	/// </summary>
	public abstract class TimelineElementVisualBuilder
	{
		/// <summary>
		/// Copies the style's font onto the text visual and makes the style its data context.
		/// </summary>
		protected static void PopulateTextVisualStyleAndDataContext(BuilderParameters builderParameters, TextVisual textVisual, TextStyle style)
		{
			textVisual.FontFamily = style.FontFamily;
			textVisual.FontSize = style.FontSize;
			textVisual.IsBold = style.IsBold;
			textVisual.IsItalic = style.IsItalic;
			textVisual.IsUnderlined = style.IsUnderlined;
			textVisual.DataContext = style;
		}

		/// <summary>
		/// A custom width in the style fixes the text to exactly that width.
		/// </summary>
		protected static void SetCustomWidth(TextStyle style, TextVisual textVisual)
		{
			if (style.CustomWidth.HasValue)
			{
				textVisual.MinWidth = style.CustomWidth.Value;
				textVisual.MaxWidth = style.CustomWidth.Value;
			}
		}

		/// <summary>
		/// Separators and ticks take a copy of the scale text's colour.
		/// </summary>
		protected static Color GetSeparatorColor(TextStyle scaleStyle)
		{
			return new Color(scaleStyle.Foreground.Color);
		}
	}
}
