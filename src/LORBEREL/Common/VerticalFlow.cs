namespace LORBEREL.Common
{
    public enum VerticalFlow
    {
        TopToBottom,
        BottomToTop
    }
}
