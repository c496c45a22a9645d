/*
 * Unit for showing a task's duration; TaskStyle defaults to Days.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public enum DurationFormat
    {
        Days,
        Weeks,
        Months
    }
}
