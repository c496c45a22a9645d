/*
 * A line style with a dash pattern, Solid unless set.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public class ConnectorStyle : LineStyle
    {
        public LineType LineType { get; set; } = LineType.Solid;
    }
}
