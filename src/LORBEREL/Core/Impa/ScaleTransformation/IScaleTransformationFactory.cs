/*
 * Interface that supplies the transformation for one scale segment and the full date range the
 * scale covers.
 */
using LORBEREL.Common;

namespace LORBEREL.Core.Impa.ScaleTransformation
{
    public interface IScaleTransformationFactory
    {
        DateTimeRange FullScaleDateTimeRange { get; }

        IScaleTransformation GetSegmentScaleTransformation(bool isActive, int activeCount, int inactiveCount);
    }
}
