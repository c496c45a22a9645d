namespace LORBEREL.Core.Visuals;

using System;

using Common;
using Common.Dom;
using Common.Dom.Styles;

#region Types

/// <summary>
/// Represents a text string to be drawn,
///  this visual type accepts an external measure function
/// </summary>
public class TextVisual : DataBoundVisual<TextStyle>
{

    #region Public Properties

    /// <summary>
    /// text string
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    /// Hyperlink Context
    /// </summary>
    public Hyperlink Hyperlink { get; set; } = new()
    {
        Address = string.Empty,
        SubAddress = string.Empty
    };

    public string FontFamily { get; set; }

    public int FontSize { get; set; }



    public bool IsBold { get; set; }



    public bool IsUnderlined { get; set; }



    public bool IsItalic { get; set; }

    public FontSettings Font => new FontSettings
    {
        FontName = FontFamily,
        FontSize = FontSize,
        IsBold = IsBold,
        IsItalic = IsItalic,
        IsUnderlined = IsUnderlined
    };

    public FillType BackgroundFill { get; set; }

    /// <summary>
    /// defines the line Height
    /// </summary>
    public double LineHeight { get; set; }

    /// <summary>
    /// indicates if the text must be wrapped
    /// </summary>
    public bool WrapText { get; set; }

    /// <summary>
    /// indicates the way the text visual tries to resize the text to fit within the minheight+maxheight or minwidth+maxwidth
    /// </summary>
    public TextAutoSize AutoSizeText { get; set; }

    /// <summary>
    /// provides an external measure function to override default one
    /// </summary>
    public Func<TextVisual, Size, Size> ExternalMeasureFunction { get; set; }

    #endregion

    #region Constructors

    public TextVisual()
    {
        AutoSizeText = TextAutoSize.None;
        WrapText = true;
    }

    /// <summary>
    /// defines if we wrap the text or not
    /// </summary>
    public TextVisual(bool wrapText)
    {
        AutoSizeText = TextAutoSize.None;
        WrapText = wrapText;
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// tries to concentrate the measureoverride formulas
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
    {
        // A hidden text takes no space, so the band's end caps and today label collapse to zero
        // width when hidden.
        if(this.Visibility == Visibility.Hidden) {
            return new Size(0, 0);
        }

        // Without an external measure function the base measuring applies and padding is not added
        // here.
        if(ExternalMeasureFunction == null) {
            return base.MeasureOverride(availableSize);
        }

        // Grow measures against the maximum size so the text can exceed the slot it was offered;
        // other modes measure within the offered size.
        var measureConstraint = this.AutoSizeText == TextAutoSize.Grow ? new Size(MaxWidth, this.MaxHeight) : availableSize;
        var measured = ExternalMeasureFunction(this, measureConstraint);
        // Height never exceeds MaxHeight, but only Shrink also clips it to the available height;
        // Grow and None may report more than offered.
        var height = Math.Min(MaxHeight, measured.Height);
        if(height > availableSize.Height) {
            if(this.AutoSizeText == TextAutoSize.Shrink) {
                height = availableSize.Height;
            }
        }

        var width = measured.Width;
        if(width > availableSize.Width && this.AutoSizeText == TextAutoSize.Shrink) {
            width = availableSize.Width;
        }

        // Padding is added after clipping, so a shrunk text still grows by its padding, e.g. 100
        // wide with 4+4 padding reports 108.
        var newW = width + Padding.Left + Padding.Right;
        var newH = height + Padding.Top + Padding.Bottom;

        return base.MeasureOverride(new Size(newW, newH));
    }

    public static implicit operator Rectangle(TextVisual x)
    {
        return new Rectangle(x.Position, x.Size);
    }

    /// <summary>
    /// Only size and position carry over; text, font and style stay at their defaults.
    /// </summary>
    public static implicit operator TextVisual(Rectangle x) => new TextVisual { Size = x.Size, Position = x.Position };

    #endregion

    #region Properties

    public HorizontalAlignment HorizontalAlignment { get; set; }

    public VerticalAlignment VerticalAlignment { get; set; }
    #endregion

}

#endregion
