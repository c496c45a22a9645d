namespace LORBEREL.Common
{
    public enum ScaleSegmentType
    {
        Regular
    }
}
