using LORBEREL.Core.Visuals;

namespace LORBEREL.Drivers
{
    /// <summary>
    /// Walks the visual tree of a timeline depth first and hands every connector, text, line and
    /// childless shape to its Render method; any other visual is a container whose children are
    /// walked.
    /// </summary>
    public abstract class DriverBase
    {
        private readonly TimelineVisual _timelineVisual;

        protected DriverBase(TimelineVisual timelineVisual)
        {
            _timelineVisual = timelineVisual;
        }

        public void Render()
        {
            RenderVisual(_timelineVisual);
        }

        private void RenderVisual(Visual visual)
        {
            switch (visual)
            {
                case ConnectorVisual connectorVisual:
                    RenderConnectorVisual(connectorVisual);
                    break;
                case TextVisual textVisual:
                    RenderTextVisual(textVisual);
                    break;
                case LineVisual lineVisual:
                    RenderLineVisual(lineVisual);
                    break;
                case ShapeVisual shapeVisual when shapeVisual.VisualChildren.Count == 0:
                    RenderShapeVisual(shapeVisual);
                    break;
                default:
                    foreach (var child in visual.VisualChildren)
                    {
                        RenderVisual(child);
                    }
                    break;
            }
        }

        protected internal abstract void RenderTextVisual(TextVisual visual);

        protected internal abstract void RenderShapeVisual(ShapeVisual visual);

        protected internal abstract void RenderConnectorVisual(ConnectorVisual visual);

        protected internal abstract void RenderLineVisual(LineVisual visual);
    }
}
