using LORBEREL.Common;
using LORBEREL.Common.Dom.Styles;

namespace LORBEREL.Core
{
    public class MilestoneLayoutParameters
    {
        private const double SmallShapeScale = 0.75;
        private const double LargeShapeScale = 1.5;

        /// <summary>
        /// Marker size: the style's size scaled by the shape size (small 0.75, medium 1, large
        /// 1.5). A vertical line keeps its stroke width and scales only its length.
        /// </summary>
        public Size GetShapeSize(MilestoneShapeSize shapeSize, MilestoneShapes shape, Size styleSize)
        {
            double scale;
            switch (shapeSize)
            {
                case MilestoneShapeSize.Small:
                    scale = SmallShapeScale;
                    break;
                case MilestoneShapeSize.Large:
                    scale = LargeShapeScale;
                    break;
                default:
                    scale = 1;
                    break;
            }

            var width = shape == MilestoneShapes.LineVertical ? styleSize.Width : styleSize.Width * scale;
            return new Size(width, styleSize.Height * scale);
        }
    }
}
