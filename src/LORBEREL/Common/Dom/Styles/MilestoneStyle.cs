/*
 * The look of one milestone: marker shape, size and fill, connector line and margin, padding,
 * title and date texts, spacing, visibility, band side and position on a task. Every reference
 * member except DateFormat starts as its own new object. So changing one milestone's style never
 * changes another's, and DateFormat alone may be null.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public class MilestoneStyle
    {
        public MilestoneShapes Shape { get; set; } = MilestoneShapes.Diamond;

        public MilestoneShapeSize ShapeSize { get; set; } = MilestoneShapeSize.Medium;

        public ShapeStyle ShapeStyle { get; set; } = new ShapeStyle();

        public ConnectorStyle ConnectorStyle { get; set; } = new ConnectorStyle();

        public Thickness ConnectorMargin { get; set; } = new Thickness();

        public Thickness Padding { get; set; } = new Thickness();

        public TextStyle TitleStyle { get; set; } = new TextStyle();

        public TextStyle DateStyle { get; set; } = new TextStyle();

        /// <summary>
        /// Null uses the default milestone date format.
        /// </summary>
        public BrabetroDateFormat DateFormat { get; set; }

        public double Spacing { get; set; } = 2;

        public bool IsVisible { get; set; } = true;

        public bool IsBelowTimeband { get; set; }

        public MilestoneOnTaskPosition PositionOnTask { get; set; } = MilestoneOnTaskPosition.Top;
    }
}
