/*
 * A visual that carries a shape type and a layout transform type alongside its position and size,
 * and converts implicitly to and from Rectangle.
 */
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals
{
    /// <summary>
    ///     Rendering of background shapes in data rows
    /// </summary>
    public class ShapeVisual : Visual
    {
        private ShapeTypes _shapeType;
        private LayoutTransformTypes _transform;

        /// <summary>
        ///     Shape type to use
        /// </summary>
        public ShapeTypes ShapeType
        {
            get => _shapeType;
            set => _shapeType = value;
        }

        public LayoutTransformTypes Transform
        {
            get => _transform;
            set => _transform = value;
        }

        public static implicit operator Rectangle(ShapeVisual x) =>
            new Rectangle(x.Position, x.Size);

        /// <summary>
        /// Only Size and Position survive the conversion, so ShapeType and Transform take their
        /// defaults and a round trip through Rectangle drops them.
        /// </summary>
        public static implicit operator ShapeVisual(Rectangle x) =>
            new ShapeVisual {Size = x.Size, Position = x.Position};
    }
}
