namespace LORBEREL.Common
{
    public enum VisualOrigin
    {
        None,
        Stack
    }
}
