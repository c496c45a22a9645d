namespace LORBEREL.Core
{
    public class SwimlanesLayoutParameters
    {
        /// <summary>
        /// Height of a swimlane items panel without items.
        /// </summary>
        public double SwimlaneMinHeight { get; set; } = 30;

        public int SwimlaneItemsPanelMargin { get; set; } = 4;
    }
}
