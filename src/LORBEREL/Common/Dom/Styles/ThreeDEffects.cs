/*
 * 3-D effect options; only None is defined.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public enum ThreeDEffects
    {
        None
    }
}
