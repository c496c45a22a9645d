namespace LORBEREL.Core.Visuals.TaskSlots.PositioningController
{
    /// <summary>
    /// The position below the bar. Like the centre it also takes the percent complete, whose text
    /// lines up with the percent shape here too (TaskVisual.PerformPostArrange).
    /// </summary>
    public class BelowTaskElementPositionRule : CenterTaskElementPositionRule
    {
    }
}
