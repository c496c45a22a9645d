using LORBEREL.Common;
using LORBEREL.Common.Dom.Styles;
using LORBEREL.Core.Impa;
using LORBEREL.Core.Impa.ScaleTransformation;

namespace LORBEREL.Core
{
    public class BuilderParameters
    {
        public IConnectorLayoutParameters ConnectorLayoutParameters { get; set; }

        public IScaleTransformation ScaleTransformation { get; set; }

        public LayoutParameters LayoutParameters { get; set; } = new LayoutParameters();

        public ImpaOptions ImpaOptions { get; set; } = new ImpaOptions();

        public DurationFormatterManager DurationFormatterManager { get; set; } = new DurationFormatterManager();

        public DateFormatter DateFormatter { get; set; } = new DateFormatter();

        public ThreeDEffects ThreeDEffect { get; set; } = ThreeDEffects.None;
    }
}
