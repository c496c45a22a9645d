namespace LORBEREL.Common
{
    public enum VisualSwimlaneAttachedMilestoneElementPart
    {
        Marker,
        Title,
        Date,
        Connector
    }
}
