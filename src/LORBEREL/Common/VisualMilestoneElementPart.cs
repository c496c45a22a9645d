namespace LORBEREL.Common
{
    public enum VisualMilestoneElementPart
    {
        Details,
        Date,
        Shape,
        Connector
    }
}
