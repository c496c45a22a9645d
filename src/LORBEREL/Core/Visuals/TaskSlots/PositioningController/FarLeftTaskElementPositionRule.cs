namespace LORBEREL.Core.Visuals.TaskSlots.PositioningController
{
    using LORBEREL.Common;

    /// <summary>
    /// The far left edge of the row holds one title and nothing else.
    /// </summary>
    public class FarLeftTaskElementPositionRule : TaskElementPositionRule
    {
        public override bool IsElementAllowed(TaskElementType type)
        {
            return type == TaskElementType.Title;
        }
    }
}
