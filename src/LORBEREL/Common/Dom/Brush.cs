/*
 * Abstract base for fills such as SolidColorBrush.
 */
namespace LORBEREL.Common.Dom
{
    public abstract class Brush
    {
    }
}
