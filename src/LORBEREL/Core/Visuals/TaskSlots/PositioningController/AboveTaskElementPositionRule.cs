namespace LORBEREL.Core.Visuals.TaskSlots.PositioningController
{
    /// <summary>
    /// The position above the bar. Like the centre it also takes the percent complete, whose text
    /// lines up with the percent shape here too (TaskVisual.PerformPostArrange).
    /// </summary>
    public class AboveTaskElementPositionRule : CenterTaskElementPositionRule
    {
    }
}
