/*
 * Stacks text items top to bottom and right-aligns each one against the widest item. The panel
 * reports the widest width and the total height as its size.
 */
using System;
using System.Linq;
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals.Swimlanes.SwimlaneMilestoneSlots
{
    public class LeftSwimlaneMilestoneSlot : VerticalStackPanel
    {
        #region Public Externals

        public LeftSwimlaneMilestoneSlot()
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
                // Since max is at least each width, this is the gap that pushes the item to the
                // right edge. For example, widths 100 and 60 give lefts of 0 and 40.
                double left = Math.Abs(max - text.DesiredSize.Width);
                text.Position = new Point(left, top);
                top += text.DesiredHeight;
            }
            return new Size(max, top);
        }
        #endregion
    }
}
