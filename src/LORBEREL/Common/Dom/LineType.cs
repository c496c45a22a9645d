/*
 * Dash patterns for a line; ConnectorStyle defaults to Solid.
 */
namespace LORBEREL.Common.Dom
{
    public enum LineType
    {
        Solid,
        Dashed,
        Normal
    }
}
