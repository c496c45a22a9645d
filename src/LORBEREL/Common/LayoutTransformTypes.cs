namespace LORBEREL.Common
{
    public enum LayoutTransformTypes
    {
        NONE,
        RIGHT90,
        FLIPVERTICAL
    }
}
