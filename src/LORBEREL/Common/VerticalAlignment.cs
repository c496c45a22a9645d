namespace LORBEREL.Common
{
    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
