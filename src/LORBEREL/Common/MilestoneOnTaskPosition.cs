namespace LORBEREL.Common
{
    /// <summary>
    /// Where a milestone sits on its task. The second set names the same places as the first:
    /// the top ones sit on the bar's top edge, Below sits on the bar like Bottom.
    /// </summary>
    public enum MilestoneOnTaskPosition
    {
        Top,
        Center,
        Bottom,
        TopCenter = Top,
        TopCorner = Top,
        Below = Bottom,
        BottomAndTopMilestoneIsGoingtThere = Top
    }
}
