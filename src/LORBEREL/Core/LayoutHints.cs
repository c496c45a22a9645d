using System;
using LORBEREL.Common;
using LORBEREL.Core.Impa.ScaleTransformation;
using LORBEREL.Core.Visuals;

namespace LORBEREL.Core
{
    /// <summary>
    /// Layout inputs of the time band builders: the scale's transformations and the caller's text
    /// measure function.
    /// </summary>
    public class LayoutHints
    {
        public IScaleTransformationFactory ScaleTransformationFactory { get; set; }

        public Func<TextVisual, Size, Size> ExternalMeasureFunction { get; set; }
    }
}
