/*
 * Adds top and bottom related-milestone panels to the task layout. Arrange repeats the base slot
 * scan, then widens the vertical bounds with whichever panels are visible before shifting. The
 * panels move only vertically. Both panel properties are read on every Arrange, so both must be
 * set.
 */
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals
{
	public class TaskLayoutExtended : TaskLayout
	{
		public TaskLayoutExtended() { }

		public Visual TopRelatedMilestonePanel { get; set; }

		public Visual BottomRelatedMilestonePanel { get; set; }

		public override Size Arrange(double markerLeft, Size availableSize)
		{
			EnsureInitialized();

			var topOffset = 0d;
			var bottomOffset = Marker.DesiredSize.Height;

			TaskElementPositions? highestPositionedVisual = null;
			TaskElementPositions? lowestPositionedVisual = null;

			foreach (var visualEntry in Visuals)
			{
				var visual = visualEntry.Value;

				if (visual != null)
				{
					if (topOffset > visual.Position.Y)
					{
						topOffset = visual.Position.Y;
						highestPositionedVisual = visualEntry.Key;
					}

					var visualPositionBottom = visual.Position.Y + visual.DesiredSize.Height;

					if (bottomOffset < visualPositionBottom)
					{
						bottomOffset = visualPositionBottom;
						lowestPositionedVisual = visualEntry.Key;
					}
				}
			}

			// The panels widen the offsets but do not change the highest or lowest slot, so the
			// margins still come from slot visuals or the marker.
			topOffset = ExtendOffsetsByMilestonePanels(topOffset, ref bottomOffset);

			var verticalSpaceNeeded = topOffset * -1 + bottomOffset;

			var topMargin = highestPositionedVisual != null ? Visuals[highestPositionedVisual.Value].Margin.Top : Marker.Margin.Top;
			var bottomMargin = lowestPositionedVisual != null ? Visuals[lowestPositionedVisual.Value].Margin.Bottom : Marker.Margin.Bottom;

			var layoutWidth = availableSize.Width;
			var layoutHeight = verticalSpaceNeeded + topMargin + bottomMargin;
			var topOffsetByMargins = topOffset * -1 + topMargin;
			MoveElementsByOffset(markerLeft, topOffsetByMargins);

			return new Size(layoutWidth, layoutHeight);
		}

		private double ExtendOffsetsByMilestonePanels(double topOffset, ref double bottomOffset)
		{
			if (TopRelatedMilestonePanel.Visibility == Visibility.Visible)
			{
				if (TopRelatedMilestonePanel.Position.Y < topOffset)
				{
					topOffset = TopRelatedMilestonePanel.Position.Y;
				}

				// Each milestone marker in the top panel can reach below the task; for example, a
				// marker at Y 10 and 30 tall pushes the bottom to 40 if that exceeds the current
				// bound.
				foreach (var milestoneVisual in ((MilestoneOnTaskPanel)TopRelatedMilestonePanel).Items)
				{
					var bottomEndOfMilestone = milestoneVisual.Marker.Position.Y + milestoneVisual.Marker.Size.Height;
					if (bottomOffset < bottomEndOfMilestone)
					{
						bottomOffset = bottomEndOfMilestone;
					}
				}
			}

			if (BottomRelatedMilestonePanel.Visibility == Visibility.Visible)
			{
				// The bottom panel's own bottom margin is counted here, while the slots' margins
				// are added later from the lowest slot.
				var bottomEndOfMilestone = BottomRelatedMilestonePanel.Position.Y + BottomRelatedMilestonePanel.Size.Height + BottomRelatedMilestonePanel.Margin.Bottom;
				if (bottomOffset < bottomEndOfMilestone)
				{
					bottomOffset = bottomEndOfMilestone;
				}
			}

			return topOffset;
		}

		protected override void MoveElementsByOffset(double offsetLeft, double offsetTop)
		{
			base.MoveElementsByOffset(offsetLeft, offsetTop);

			// The panels keep their horizontal placement and take only the vertical shift.
			MoveVisual(TopRelatedMilestonePanel, 0, offsetTop);
			MoveVisual(BottomRelatedMilestonePanel, 0, offsetTop);
		}
	}
}
