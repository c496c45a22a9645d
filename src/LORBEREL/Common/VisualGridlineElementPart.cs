namespace LORBEREL.Common
{
    public enum VisualGridlineElementPart
    {
        Gridline
    }
}
