namespace LORBEREL.Core.Visuals.TaskSlots.PositioningController
{
    using LORBEREL.Common;

    /// <summary>
    /// Elements that are not shown: it takes any element, without limit.
    /// </summary>
    public class HiddenTaskElementPositionRule : TaskElementPositionRule
    {
        protected override int Capacity => int.MaxValue;

        public override bool IsElementAllowed(TaskElementType type)
        {
            return true;
        }
    }
}
