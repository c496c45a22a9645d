/*
 * Size steps for a milestone marker; MilestoneStyle defaults to Medium.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public enum MilestoneShapeSize
    {
        Small,
        Medium,
        Large
    }
}
