namespace LORBEREL.Core
{
    public class TaskLayoutParameters
    {
        /// <summary>
        /// Height of a regular task bar; the least height of a swimlane items panel with items.
        /// </summary>
        public double RegularShapeThickness { get; set; } = 14;

        public double TaskMarkerMinWidth { get; set; } = 4;
    }
}
