/*
 * Conversions between the document's style values and layout values. They turn connector thickness
 * into line weight and back, a brush into its colour and a flag into a visibility. They also map
 * task and milestone shapes to shape types, along with their text padding and flip. Null-skipping
 * additions to collections round them out.
 */
using System.Collections.Generic;
using LORBEREL.Common.Dom;
using LORBEREL.Common.Dom.Styles;

namespace LORBEREL.Common
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// The weights that ConnectorThicknessToValue returns are also the limits
        /// LineWeightToThickness tests, so Hairline → 0.5 → Hairline and Milestone → 2 → Milestone
        /// come back unchanged.
        /// </summary>
        private const float HairlineWeight = 0.5f;
        private const float MilestoneWeight = 2f;

        public static float ConnectorThicknessToValue(this ConnectorThickness thickness)
        {
            switch (thickness)
            {
                case ConnectorThickness.Hairline:
                    return HairlineWeight;
                case ConnectorThickness.Milestone:
                    return MilestoneWeight;
                default:
                    // Hidden, and any value not listed, gives weight 0.
                    return 0f;
            }
        }

        public static ConnectorThickness LineWeightToThickness(this float lineWeight)
        {
            // Zero and negative weights both count as hidden.
            if (lineWeight <= 0f)
            {
                return ConnectorThickness.Hidden;
            }

            // For example, 0.5 gives Hairline, 0.6 gives Milestone, and the LineStyle default of 1
            // gives Milestone.
            return lineWeight <= HairlineWeight ? ConnectorThickness.Hairline : ConnectorThickness.Milestone;
        }

        /// <summary>
        /// The brush's own colour object, so a change to it reaches the brush.
        /// </summary>
        public static Color AsLocalColor(this Brush brush) => (brush as SolidColorBrush)?.Color;

        public static Visibility AsVisibility(this bool isVisible) => isVisible ? Visibility.Visible : Visibility.Collapsed;

        public static ShapeTypes AsTaskShapeType(this TaskShapes taskShape)
        {
            switch (taskShape)
            {
                case TaskShapes.Chevron:
                    return ShapeTypes.Chevron;
                case TaskShapes.ArrowRight:
                    return ShapeTypes.ArrowRight;
                default:
                    // Rectangle, and any value not listed, falls back to a rectangle.
                    return ShapeTypes.Rectangle;
            }
        }

        /// <summary>
        /// The flag and pyramid shapes that MilestoneVisual measures side by side by their
        /// MilestoneShapes value are arranged side by side by these shape types.
        /// </summary>
        public static ShapeTypes AsMilestoneShapeType(this MilestoneShapes milestoneShape)
        {
            switch (milestoneShape)
            {
                case MilestoneShapes.Connector:
                    return ShapeTypes.Flag;
                case MilestoneShapes.SolidArrow:
                    return ShapeTypes.SolidPyramid;
                case MilestoneShapes.OutlineArrow:
                    return ShapeTypes.OutlinePyramid;
                case MilestoneShapes.ArrowLeft:
                    return ShapeTypes.ArrowLeft;
                // Both left callout variants share LeftCallout, and only the half-rounded right
                // callout maps to RightCallout. Every shape not listed, Diamond included, becomes
                // a diamond.
                case MilestoneShapes.ClosedLeftHalfRoundedRecCallout:
                case MilestoneShapes.ClosedLeftRoundedRecCallout:
                    return ShapeTypes.LeftCallout;
                case MilestoneShapes.ClosedRightHalfRoundedRecCallout:
                    return ShapeTypes.RightCallout;
                case MilestoneShapes.LineVertical:
                    return ShapeTypes.LineVertical;
                default:
                    return ShapeTypes.Diamond;
            }
        }

        /// <summary>
        /// Pointed task shapes keep their text clear of the points.
        /// </summary>
        public static Thickness GetShapePadding(this ShapeTypes shapeType)
        {
            switch (shapeType)
            {
                case ShapeTypes.Chevron:
                case ShapeTypes.ArrowRight:
                    // Pointed shapes get 6 units on the left and right; every other shape gets 2.
                    // Each call returns a new Thickness.
                    return new Thickness(6, 0, 6, 0);
                default:
                    return new Thickness(2, 0, 2, 0);
            }
        }

        public static List<TaskElementType> GetElementList(this TaskElementType elementType)
        {
            // Dates expands into StartDate and EndDate so callers can loop over single element
            // types; any other value gives a one-item list.
            return elementType == TaskElementType.Dates
                ? new List<TaskElementType> { TaskElementType.StartDate, TaskElementType.EndDate }
                : new List<TaskElementType> { elementType };
        }

        /// <summary>
        /// A marker below the band is flipped, except the shapes that look the same upside down.
        /// </summary>
        public static LayoutTransformTypes ToLayoutTransformType(this bool isBelow, ShapeTypes shapeType)
        {
            // For example, a Flag below the band gives FLIPVERTICAL, while a Diamond below the
            // band gives NONE; anything above the band always gives NONE.
            return isBelow && shapeType != ShapeTypes.Diamond && shapeType != ShapeTypes.LineVertical
                ? LayoutTransformTypes.FLIPVERTICAL
                : LayoutTransformTypes.NONE;
        }

        public static void AddIfNotNull<T>(this ICollection<T> list, T item)
        {
            // For a value type T this test is always true, so every value is added.
            if (item != null)
            {
                list.Add(item);
            }
        }

        public static void AddRangeIfNotNull<T>(this List<T> list, IEnumerable<T> items)
        {
            // Only a null sequence is skipped; null elements inside a non-null sequence are still
            // added.
            if (items != null)
            {
                list.AddRange(items);
            }
        }
    }
}
