/*
 * Says whether a swimlane item holds a task or a milestone.
 */
namespace LORBEREL.Core.Visuals
{
    public enum SwimlaneItemType
    {
        Task,
        Milestone
    }
}
