/*
 * Document-wide style; it holds the time band's style.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public class TimelineStyle
    {
        public TimebandStyle TimebandStyle { get; set; } = new TimebandStyle();
    }
}
