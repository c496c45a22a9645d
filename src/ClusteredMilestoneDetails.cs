/*
 * Stacks a list of milestone detail visuals into one column, each below the one before. The
 * constructor adds every visual as a child and keeps the caller's list, so both layout passes walk
 * that same list. Measuring sizes every child first and then reports the widest width and the
 * summed height. Arranging then places the children top-down from the cluster's own position.
 */
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom;

namespace LORBEREL.Core.Visuals
{
	public class ClusteredMilestoneDetails : DataBoundVisual<IList<Milestone>>
	{
		readonly List<MilestoneDetailsVisual> _milestonesList;

		public ClusteredMilestoneDetails(List<MilestoneDetailsVisual> milestoneList)
		{
			_milestonesList = milestoneList;

			foreach (var milestoneDetailsVisual in milestoneList)
			{
				AddVisualChild(milestoneDetailsVisual);
			}
		}

		public List<MilestoneDetailsVisual> MilestonesList
		{
			get { return _milestonesList; }
		}

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (var milestoneDetailsVisual in MilestonesList)
			{
                milestoneDetailsVisual.Measure(availableSize);
			}
            
            // Max throws on an empty sequence, so measuring needs at least one child; e.g.
            // children of 40x12 and 60x15 give 60 wide and 27 high.
            double max = MilestonesList.Max(m => m.DesiredSize.Width);

            double desiredHeight = MilestonesList.Sum(x => x.DesiredSize.Height);

            return base.MeasureOverride(new Size(max, desiredHeight));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            //ClusteredMilestones start here
            double horizontalPosition = Position.X;
            double verticalPosition   = Position.Y;

            foreach (var details in MilestonesList)
            {
                // Each child is arranged at its own measured size, not at finalSize, and its
                // height then moves the next one down.
                details.Arrange(details.DesiredSize);

                details.Position = new Point(horizontalPosition, verticalPosition);
                verticalPosition += details.Size.Height; // the next caption starts below this one
            }

            return base.ArrangeOverride(finalSize);
        }
	}
}
