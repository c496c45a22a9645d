/*
 * The look and layout of one task bar: where each text element sits relative to the bar, the text
 * styles, date and duration formats, bar shape, connectors, visibility and band side. By default
 * the title sits in the bar's centre and both dates below it, while duration and percent complete
 * are hidden until a position is set.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public class TaskStyle
    {
        public TaskElementPositions TitlePosition { get; set; } = TaskElementPositions.Center;

        public TaskElementPositions StartDatePosition { get; set; } = TaskElementPositions.Below;

        public TaskElementPositions EndDatePosition { get; set; } = TaskElementPositions.Below;

        public TaskElementPositions DurationPosition { get; set; } = TaskElementPositions.Hidden;

        public TaskElementPositions PercentageCompletedPosition { get; set; } = TaskElementPositions.Hidden;

        public TextStyle TitleStyle { get; set; } = new TextStyle();

        public TextStyle DateStyle { get; set; } = new TextStyle();

        public TextStyle DurationStyle { get; set; } = new TextStyle();

        public TextStyle PercentageCompleteStyle { get; set; } = new TextStyle();

        public int Spacing { get; set; } = 4;

        public DurationFormat DurationFormat { get; set; } = DurationFormat.Days;

        /// <summary>
        /// Dates print as MM/dd/yyyy with a '/' separator. Each TaskStyle gets its own format
        /// object, whereas MilestoneStyle starts with no date format.
        /// </summary>
        public BrabetroDateFormat DateFormat { get; set; } = new BrabetroDateFormat
        {
            FormatString = "MM/dd/yyyy",
            Separator = '/',
            DateIsVisible = true
        };

        public TaskShapes Shape { get; set; } = TaskShapes.Rectangle;

        /// <summary>
        /// Task bars default to a height of 14 instead of the ShapeStyle default of 12; the width
        /// stays at 12.
        /// </summary>
        public ShapeStyle ShapeStyle { get; set; } = new ShapeStyle { Height = 14 };

        /// <summary>
        /// 0 to 100.
        /// </summary>
        public int PercentageCompleteShapeOpacity { get; set; } = 50;

        public ConnectorStyle HorizontalConnectorStyle { get; set; } = new ConnectorStyle();

        public ConnectorStyle VerticalConnectorStyle { get; set; } = new ConnectorStyle();

        public bool IsVisible { get; set; } = true;

        public bool IsBelowTimeband { get; set; }
    }
}
