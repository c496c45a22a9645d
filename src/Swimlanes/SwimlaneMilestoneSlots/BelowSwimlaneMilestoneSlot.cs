/*
 * Stacks text items top to bottom and centres each one horizontally within the widest item's
 * width. The panel reports the widest width and the total height as its size.
 */
using System.Linq;
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals.Swimlanes.SwimlaneMilestoneSlots
{
    public class BelowSwimlaneMilestoneSlot : VerticalStackPanel
    {
        #region Public Externals

        public BelowSwimlaneMilestoneSlot()
        {
           
        }

        #endregion

        #region Protected Externals

        /// <summary>
        /// An empty panel reports 0 by 0. Each item must be a TextVisual, since the loop casts
        /// every item to that type.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (Items.Count == 0)
            {
                return new Size(0, 0);
            }
            double top = 0;
            double max = Items.Max(item => item.DesiredSize.Width);
            foreach (TextVisual text in Items)
            {
                text.Arrange(text.DesiredSize);
                double centerX = max/2;
                // For example, widths 100 and 60 give lefts of 0 and 20.
                double left = centerX - text.DesiredSize.Width/2;
                text.Position = new Point(left, top);
                // The stacked height accumulates the desired heights and becomes the reported
                // height.
                top += text.DesiredHeight;
            }
            return new Size(max, top);
        }

        #endregion
    }
}
