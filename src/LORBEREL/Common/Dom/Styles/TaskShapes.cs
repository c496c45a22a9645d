/*
 * Outline of a task bar; AsTaskShapeType maps each value to the matching ShapeTypes value.
 */
namespace LORBEREL.Common.Dom.Styles
{
    public enum TaskShapes
    {
        Rectangle,
        Chevron,
        ArrowRight
    }
}
