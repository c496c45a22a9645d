namespace LORBEREL.Common.Dom
{
    public class MilestonePosition
    {
        public bool IsCustom { get; set; }

        /// <summary>
        /// Offset as a share of the canvas height, used when IsCustom is set.
        /// </summary>
        public double RelativeOffset { get; set; }

        public double GetAbsoluteOffset(double canvasHeight) => RelativeOffset * canvasHeight;
    }
}
