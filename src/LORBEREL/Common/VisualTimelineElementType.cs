namespace LORBEREL.Common
{
    public enum VisualTimelineElementType
    {
        Task,
        Milestone,
        Connector,
        SwimlaneTask,
        SwimlaneAttachedMilestone,
        SwimlaneMilestoneLine,
        GridlinesPanel,
        Timeband
    }
}
