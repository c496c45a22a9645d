/*
 * Groups the task, swimlane and milestone layout settings with top and bottom margins for
 * milestones on task panels. Each property starts with a new instance.
 */
using LORBEREL.Common.Dom.Styles;

namespace LORBEREL.Core
{
    public class LayoutParameters
    {
        public Thickness TopMilestoneOnTaskPanelMargin { get; set; } = new Thickness();

        public Thickness BottomMilestoneOnTaskPanelMargin { get; set; } = new Thickness();

        public TaskLayoutParameters TaskLayoutParameters { get; set; } = new TaskLayoutParameters();

        public SwimlanesLayoutParameters SwimlanesLayoutParameters { get; set; } = new SwimlanesLayoutParameters();

        public MilestoneLayoutParameters MilestoneLayoutParameters { get; set; } = new MilestoneLayoutParameters();
    }
}
