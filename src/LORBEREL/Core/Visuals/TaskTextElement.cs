using LORBEREL.Common;
using LORBEREL.Common.Dom.Styles;

namespace LORBEREL.Core.Visuals
{
    /// <summary>
    /// One text of a task slot: the box of its TextVisual, the text's margins included.
    /// </summary>
    public class TaskTextElement : Visual
    {
        private TextVisual _visual;

        public TaskElementType Type { get; set; }

        public TextVisual Visual
        {
            get { return _visual; }
            set { SetVisualChild(ref _visual, value); }
        }

        /// <summary>
        /// A collapsed text takes no space, its margins neither.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Thickness margin = Visual.Margin;
            Visual.Measure(new Size(availableSize.Width - margin.Left - margin.Right, availableSize.Height - margin.Top - margin.Bottom));
            if (Visual.Visibility == Visibility.Collapsed)
            {
                return new Size(0, 0);
            }

            return new Size(Visual.DesiredWidth + margin.Left + margin.Right, Visual.DesiredHeight + margin.Top + margin.Bottom);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Visual.Arrange(Visual.DesiredSize);
            Visual.Position = new Point(Position.X + Visual.Margin.Left, Position.Y + Visual.Margin.Top);
            return base.ArrangeOverride(finalSize);
        }
    }
}
