namespace LORBEREL.Common
{
    public interface IConnectorLayoutParameters
    {
        double MaxDistanceToCompressTwoConnectors { get; }

        double MinConnectorSegmentLength { get; }

        double MinHorizontalConnectorLength { get; }

        double MiniTaskWidthToShowSeparateVerticalConnectors { get; }
    }
}
