namespace LORBEREL.Common
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }
}
