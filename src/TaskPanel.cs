/*
 * Places task bars on a date scale inside MarkerRectangle and stacks them into rows. Measure maps
 * each task's start date and date range to a marker x and a fixed width, with a minimum of 4
 * pixels, then gives every member of a named group the group's largest marker MinHeight and
 * measures it again. Arrange works top to bottom: each ungrouped task gets its own row, and the
 * first member of a group triggers placement of the whole group in one shared row, with markers
 * aligned to the lowest marker in that row. Arrange relies on the DesiredSize values produced by
 * measure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals
{
    public class TaskPanel : PanelBase<TaskVisual>
    {
        /// <summary>
        /// A range that maps to less than 4 pixels still gets a 4-pixel marker.
        /// </summary>
        private const double _minTaskVisualWidth = 4;

        public TaskPanel(IConnectorLayoutParameters connectorLayoutParameters,
            IArrangeStrategy arrangeStrategy = null) : base(connectorLayoutParameters, arrangeStrategy)
        {
        }

        public List<TaskVisual> Items => _items;

        /// <summary>
        /// First task whose data Id matches; null when none matches.
        /// </summary>
        public TaskVisual this[Guid id]
        {
            get { return Items.FirstOrDefault((item) => item.DataContext.Id == id); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (var task in _items)
            {
                var dateRange = new DateTimeRange()
                {
                    Start = task.DataContext.StartDate,
                    End = task.DataContext.EndDate
                };

                var width = ScaleTransformation.DateRangeToSegmentWidth(dateRange, MarkerRectangle.Size.Width);
                if (width < _minTaskVisualWidth)
                {
                    width = _minTaskVisualWidth;
                }

                // Scale positions are relative to MarkerRectangle, so its X is added to get the
                // marker's left edge.
                var x = MarkerRectangle.Position.X +
                        ScaleTransformation.DateToSegmentPosition(task.DataContext.StartDate,
                            MarkerRectangle.Size.Width);

                task.Marker.Left = x;
                // Equal MinWidth and MaxWidth pin the marker width to the date-derived value.
                task.Marker.MinWidth = width;
                task.Marker.MaxWidth = width;
                task.PercentageCompleteShapeElement.MaxWidth = width;

                // Extended visuals receive the rectangle before Measure so they can use it during
                // measure.
                var extendedTaskVisual = task as TaskVisualExtended;
                if (extendedTaskVisual != null)
                {
                    extendedTaskVisual.MarkerRectangle = MarkerRectangle;
                }

                task.Measure(availableSize);
            }

            // adjust markers of grouped visuals
            var visualsGroups = from visual in Items where visual.DataContext.GroupName != null select visual.DataContext.GroupName;
            foreach (var groupName in visualsGroups.Distinct())
            {
                var groupEntries = Items.Where(item => item.DataContext.GroupName == groupName).ToList();
                // Every group member gets the tallest MinHeight in the group and is measured
                // again, so the markers in a shared row have equal height.
                var maxMinHeight = groupEntries.Max(item => item.Marker.MinHeight);
                groupEntries.ForEach(item => item.Marker.MinHeight = maxMinHeight);
                groupEntries.ForEach(item => { var ext = item as TaskVisualExtended; if (ext != null) ext.MarkerRectangle = MarkerRectangle; });
                groupEntries.ForEach(item => item.Measure(availableSize));
            }

            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var groupRows = new List<string>();

            var currentY = Position.Y;
            var posX = Position.X;
            for (var i = 0; i < _items.Count; ++i)
            {
                var task = _items[i];
                var taskGroupName = task.DataContext.GroupName;

                // The groupRows list ensures that only the first member of a group places the
                // group; later members are skipped because they were placed with it.
                if (string.IsNullOrWhiteSpace(taskGroupName) == false)
                {
                    if (groupRows.Contains(taskGroupName) == false)
                    {
                        var groupTasks = _items.Where(item => item.DataContext.GroupName == taskGroupName);
                        var groupRowHeight = CommonOffsetGroupTasks(groupTasks, finalSize, posX, currentY);
                        groupRows.Add(taskGroupName);
                        currentY += groupRowHeight;
                    }
                }
                else
                {
                    ArrangeSingle(finalSize, task);
                    task.Position = new Point(posX, currentY + task.Margin.Top);
                    // Advance by the full height including margins; Y 0 with height 20 and margins
                    // 2 and 3 gives 25 for the next row.
                    currentY = currentY + task.Size.Height + task.Margin.Top + task.Margin.Bottom;
                }
            }

            // The panel height is the final currentY, which starts from Position.Y.
            var taskPanelSize = new Size(finalSize.Width, currentY);
            return base.ArrangeOverride(taskPanelSize);
        }

        private void ArrangeSingle(Size finalSize, TaskVisual task)
        {
            // Recomputes the marker's left edge in the same way as measure, then arranges the task
            // at its desired size.
            var x = ScaleTransformation.DateToSegmentPosition(task.DataContext.StartDate,
                MarkerRectangle.Size.Width);
            task.Marker.Left = MarkerRectangle.Position.X + x;
            task.Arrange(task.DesiredSize);
        }

        private double CommonOffsetGroupTasks(IEnumerable<TaskVisual> groupTasks, Size finalSize, double leftOffset, double currentY)
        {
            double groupRowHeight = 0;
            // The deferred Where query is materialised once so that both passes walk the same
            // list.
            var groupTasksToList = groupTasks as IList<TaskVisual> ?? groupTasks.ToList();
            double maxY = Double.MinValue;
            // First pass puts every task at the row top and records the lowest marker Y.
            foreach (var task in groupTasksToList)
            {
                ArrangeSingle(finalSize, task);
                task.Position = new Point(leftOffset, currentY + task.Margin.Top);
                maxY = Math.Max(task.Marker.Position.Y, maxY);
            }

            foreach (var task in groupTasksToList)
            {
                var height = task.Size.Height + task.Margin.Top + task.Margin.Bottom;
                // The tolerance stops floating-point noise from causing a shift; a task whose
                // marker is higher is moved down, for example by 10-4 = 6.
                if (Math.Abs(task.Marker.Position.Y - maxY) > 0.000001)
                {
                    var deltaY = maxY - task.Marker.Position.Y;
                    task.Position = new Point(task.Position.X, task.Position.Y + deltaY);
                    // The shift is added to the task's height, so a task of height 20 shifted by 6
                    // needs 26, and the tallest result becomes the row height.
                    height += Math.Abs(deltaY);
                }
                if (groupRowHeight < height)
                {
                    groupRowHeight = height;
                }
            }
            return groupRowHeight;
        }
    }
}
