using LORBEREL.Common;
using LORBEREL.Core.Impa.ScaleTransformation.Implementation.General;

namespace LORBEREL.Core.Impa.ScaleTransformation
{
    /// <summary>
    /// Segment transformations over the full scale range: active and inactive segments both map
    /// through the same linear transformation, so together they tile the scale.
    /// </summary>
    public class ScaleTransformationFactory : IScaleTransformationFactory
    {
        private readonly IScaleTransformation scaleTransformation;

        public ScaleTransformationFactory(DateTimeRange fullRange)
        {
            FullScaleDateTimeRange = fullRange;
            scaleTransformation = new LinearScaleTransformation(fullRange);
        }

        public DateTimeRange FullScaleDateTimeRange { get; }

        public IScaleTransformation GetSegmentScaleTransformation(bool isActive, int activeCount, int inactiveCount)
        {
            return scaleTransformation;
        }
    }
}
