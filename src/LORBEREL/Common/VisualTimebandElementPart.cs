namespace LORBEREL.Common
{
    public enum VisualTimebandElementPart
    {
        SegmentText,
        TickMarkAbove,
        TickMarkBelow,
        ScaleContainer,
        LeftEndCaps,
        RightEndCaps,
        TodayMarker,
        TodayText,
        ElapsedTime
    }
}
