namespace LORBEREL.Common
{
    public enum TextAutoSize
    {
        None,
        Grow,
        Shrink,
        LargeFont,
        Multiline
    }
}
