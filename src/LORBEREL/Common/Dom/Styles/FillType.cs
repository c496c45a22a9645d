/*
 * Fill kinds; only Solid is defined.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public enum FillType
    {
        Solid
    }
}
