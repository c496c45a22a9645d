namespace LORBEREL.Common
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed,
        ChildVisibility
    }
}
