/*
 * Lays out vertical gridlines. Each gridline is placed at the horizontal position its date maps to
 * within the final width, and it runs from the top edge to the full final height.
 */
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals
{
	public class GridlinesPanel : PanelBase<GridlineVisual>
	{
		public GridlinesPanel(IConnectorLayoutParameters connectorLayoutParameters, IArrangeStrategy arrangeStrategy = null)
			: base(connectorLayoutParameters, arrangeStrategy)
		{
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			foreach (var item in Items)
			{
				item.Measure(availableSize);
			}

			// The desired size comes from MarkerRectangle rather than from the measured gridlines.
			return MarkerRectangle.Size;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			foreach (var gridline in Items)
			{
				var position = ScaleTransformation.DateToSegmentPosition(gridline.DateAsHorizontalPosition, finalSize.Width);
				int top = 0;

				gridline.StartPoint = new Point(position, top);
				gridline.EndPoint = new Point(position, finalSize.Height);

				gridline.Arrange(finalSize);
			}

			return finalSize;
		}
	}
}
