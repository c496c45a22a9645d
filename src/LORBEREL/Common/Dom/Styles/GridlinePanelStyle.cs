/*
 * Line style and visibility of a panel's gridlines; they are visible by default.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public class GridlinePanelStyle
    {
        public LineStyle GridlineStyle { get; set; } = new LineStyle();

        public bool IsVisible { get; set; } = true;
    }
}
