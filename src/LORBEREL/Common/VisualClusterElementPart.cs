namespace LORBEREL.Common
{
    public enum VisualClusterElementPart
    {
        Connector
    }
}
