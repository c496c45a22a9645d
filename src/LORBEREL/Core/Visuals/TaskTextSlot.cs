/*
 * Holds the texts placed in one position around a task marker and keeps its position rule in step
 * with them: adding or removing a text also records or clears its element type in the rule, which
 * the slot manager asks when looking for a free position. Measuring gives the widest text and the
 * sum of the heights; arranging stacks the texts downward from the slot's own position, in child
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Core.Visuals.TaskSlots.PositioningController;

namespace LORBEREL.Core.Visuals
{
    /// <summary>
    /// One position around a task marker: stacks its texts top to bottom, each aligned in the
    /// slot's width as its text content is aligned.
    /// </summary>
    public class TaskTextSlot : Visual
    {
        public TaskTextSlot(TaskElementPositionRule positionRule)
        {
            PositionRule = positionRule;
        }

        /// <summary>
        /// The element types the slot allows and holds.
        /// </summary>
        public TaskElementPositionRule PositionRule { get; }

        /// <summary>
        /// The cast expects every visual child to have come in through AddTaskElement; the list
        /// returned is a new copy each call.
        /// </summary>
        public List<TaskTextElement> GetTaskElements()
        {
            return VisualChildren.Cast<TaskTextElement>().ToList();
        }

        internal void AddTaskElement(TaskTextElement element)
        {
            AddVisualChild(element);
            PositionRule.SetElementType(element.Type);
        }

        internal void RemoveTaskElement(TaskTextElement element)
        {
            RemoveVisualChild(element);
            PositionRule.UnsetElementType(element.Type);
        }

        /// <summary>
        /// An empty slot measures 0 by 0: DefaultIfEmpty keeps Max from throwing and the empty sum
        /// is 0.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            List<TaskTextElement> elements = GetTaskElements();
            elements.ForEach(element => element.Measure(availableSize));
            return new Size(elements.Select(element => element.DesiredWidth).DefaultIfEmpty(0).Max(), elements.Sum(element => element.DesiredHeight));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double top = Position.Y;
            foreach (TaskTextElement element in GetTaskElements())
            {
                element.Arrange(element.DesiredSize);
                // Each text keeps its own desired size, so the slot width only sets its left
                // offset; top advances by each height so stacked texts never overlap.
                element.Position = new Point(Position.X + GetElementLeft(element, finalSize.Width), top);
                top += element.DesiredHeight;
            }

            return base.ArrangeOverride(finalSize);
        }

        private static double GetElementLeft(TaskTextElement element, double width)
        {
            switch (element.Visual.HorizontalContentAlignment)
            {
                // With right alignment, in a slot 100 wide a text 40 wide starts at 60; alignments
                // not listed, such as Left, start at 0.
                case HorizontalAlignment.Right:
                    return width - element.DesiredWidth;
                case HorizontalAlignment.Center:
                    return element.DesiredSize.GetLeftOffset(width);
                default:
                    return 0;
            }
        }
    }
}
