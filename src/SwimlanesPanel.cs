/*
 * Stacks swimlanes vertically at the left edge, passing down the panel's marker rectangle and
 * scale transformation before measuring and arranging them.
 */
using System.Linq;
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals
{
    public class SwimlanesPanel : PanelBase<SwimlaneVisual>
    {
        public SwimlanesPanel(IConnectorLayoutParameters connectorLayoutParameters, IArrangeStrategy arrangeStrategy = null)
            : base(connectorLayoutParameters, arrangeStrategy)
        {
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            _items.ForEach((swimlaneVisual) =>
            {
                swimlaneVisual.MarkerRectangle      = MarkerRectangle;
                swimlaneVisual.ItemsPanel.ScaleTransformation  = ScaleTransformation;
                swimlaneVisual.Measure(availableSize);
            });

            double width    = availableSize.Width;
            // Desired height is the sum of each swimlane's desired height plus its top and bottom
            // margins.
            double height   = _items.Sum(x => x.DesiredHeight + x.Margin.Top + x.Margin.Bottom);

            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double x = 0;
            double y = 0;

            foreach (SwimlaneVisual swimlane in _items)
            {
                y                           += swimlane.Margin.Top;
                swimlane.ItemsPanel.MarkerRectangle  = this.MarkerRectangle;

                // Each swimlane is arranged at its own desired size, and the y step then uses its
                // resulting Size.Height. Example: margins of 5 and 5 with heights 100 and 80 place
                // the second swimlane at y 115 and give a total height of 200.
                swimlane.Arrange(swimlane.DesiredSize);

                swimlane.Position           = new Point(x, y);

                y += swimlane.Size.Height;
                y += swimlane.Margin.Bottom;
            }

            double width                    = finalSize.Width;
            double height                   = y;

            return new Size(width, height);
        }
    }
}
