/*
 * Stacks text items top to bottom with every left edge at 0, reporting the widest desired width
 * and the total height.
 */
using System;
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals.Swimlanes.SwimlaneMilestoneSlots
{
    public class RightSwimlaneMilestoneSlot : VerticalStackPanel
    {
        #region Public Externals

        public RightSwimlaneMilestoneSlot()
        {

        }

        #endregion

        /// <summary>
        /// An empty panel falls through the loop and reports 0 by 0. Each item must be a
        /// TextVisual, since the loop casts every item to that type.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double left = 0;
            double top = 0;
            double width = 0;
            foreach (TextVisual text in Items)
            {
                // Layout the title text element
                text.Arrange(text.DesiredSize);

                // The width is tracked in the loop itself, so no empty-list check is needed here.
                width = Math.Max(width, text.DesiredWidth);

                // Set position + new top
                text.Position = new Point(left, top);

                top += text.DesiredHeight;
            }
            return new Size(width, top);
        }
    }
}
