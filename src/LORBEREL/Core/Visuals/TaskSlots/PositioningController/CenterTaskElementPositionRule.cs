namespace LORBEREL.Core.Visuals.TaskSlots.PositioningController
{
    using LORBEREL.Common;

    /// <summary>
    /// The position on the bar. It also takes the percent complete, whose text lines up with the
    /// percent shape here (TaskVisual.PerformPostArrange).
    /// </summary>
    public class CenterTaskElementPositionRule : TaskElementPositionRule
    {
        public override bool IsElementAllowed(TaskElementType type)
        {
            return type == TaskElementType.PercentageCompleted || base.IsElementAllowed(type);
        }
    }
}
