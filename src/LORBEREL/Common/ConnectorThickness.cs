/*
 * Connector thickness levels; ExtensionMethods turns Hidden into weight 0 and the others into line
 * weights.
 */
namespace LORBEREL.Common
{
    public enum ConnectorThickness
    {
        Hidden,
        Hairline,
        Milestone
    }
}
