/*
 * Tells a plain milestone apart from a milestone on a swimlane task.
 */
namespace LORBEREL.Core.Visuals
{
    public enum ConnectedTimelineElement
    {
        Milestone,
        SwimlaneMilestoneOnTask
    }
}
