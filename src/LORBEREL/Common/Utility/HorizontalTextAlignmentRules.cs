namespace LORBEREL.Common.Utility
{
    /// <summary>
    /// Text alignment that goes with a task element position: text left of the bar (and at the
    /// far right edge) is right-aligned, text on the bar is centred, any other text left-aligned.
    /// </summary>
    public static class HorizontalTextAlignmentRules
    {
        public static HorizontalAlignment GetHorizontalAlignment(TaskElementPositions position)
        {
            switch (position)
            {
                case TaskElementPositions.Left:
                case TaskElementPositions.LeftTop:
                case TaskElementPositions.LeftBottom:
                case TaskElementPositions.FarRight:
                    return HorizontalAlignment.Right;
                case TaskElementPositions.Center:
                case TaskElementPositions.CenterTop:
                case TaskElementPositions.CenterBottom:
                    return HorizontalAlignment.Center;
                default:
                    return HorizontalAlignment.Left;
            }
        }
    }
}
