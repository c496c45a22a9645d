/*
 * Lays out one row of swimlane items, which are milestones and tasks. Measuring hands the row's
 * marker rectangle and scale transformation to each item, measures it, and then gives all task
 * markers the same minimum height. Arranging first sets each item's vertical position from
 * SwimlaneRowLayoutCalculator, so all items share a centre line, and then sets its horizontal
 * position from its date. The row's Index follows the smallest Index among its items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals
{
    public class SwimlaneRowVisual : PanelBase<SwimlaneItemVisual>
    {
        /// <summary>
        /// Creates the row once, with no arrange strategy; each CreateVisual call sets GroupId on
        /// that same instance and returns it.
        /// </summary>
        public class Builder
        {
            private readonly BuilderParameters _buildParameters;
            private readonly SwimlaneRowVisual _visual;

            public Builder(BuilderParameters builderParameters)
            {
                _buildParameters    = builderParameters;
                _visual             = new SwimlaneRowVisual( _buildParameters.ConnectorLayoutParameters,null);
            }

            public SwimlaneRowVisual CreateVisual(string groupId)
            {
                _visual.GroupId = groupId;

                return _visual;
            }
        }

        private const int MilestonePanelMargin = 70;
        public SwimlaneRowVisual(IConnectorLayoutParameters connectorLayoutParameters, IArrangeStrategy arrangeStrategy = null)
            : base(connectorLayoutParameters, arrangeStrategy)
        {
        }

        public string GroupId { get; private set; }
        public int Index { get; private set; }


        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (SwimlaneItemVisual swimlaneItemVisual in Items)
            {
                swimlaneItemVisual.MarkerRectangle      = this.MarkerRectangle;
                swimlaneItemVisual.ScaleTransformation  = this.ScaleTransformation;
                swimlaneItemVisual.Measure(availableSize);
            }

            MeasureTasks(availableSize);

            // The row is as tall as its tallest item; with no items, Max throws.
            double desiredHeight = Items.Max(x => x.DesiredHeight);
            return new Size(availableSize.Width, desiredHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (SwimlaneItemVisual swimlaneItemVisual in Items)
            {
                swimlaneItemVisual.Arrange(finalSize);
            }

            // Vertical placement must come first: it sets Position to (0, Top), and the date-based
            // pass then replaces only X, keeping that Y.
            CalcTaskAndMilestonesLayout();
            RearrangeMilestonesAndTasks();

            double aboveSlotHeight          = Items.Max(x => x.GetAboveSlotActualSize());
            double belowSlotHeight          = Items.Max(x => x.GetBelowSlotActualSize());
            double aboveMilestonePanel      = Items.Max(x => x.GetAboveMilestonePanelActualSize());
            double belowMilestonePanel      = Items.Max(x => x.GetBelowMilestonePanelActualSize());
            // Height is the deepest reach above the line plus the deepest below it, each taking
            // the larger of slot and milestone panel. Example: above slot 30, above panel 40,
            // below slot 20 and below panel 10 give 40 + 20 = 60.
            double itemsHeight              = Math.Max(aboveSlotHeight, aboveMilestonePanel) + Math.Max(belowSlotHeight, belowMilestonePanel);

            return new Size(finalSize.Width, itemsHeight);
        }

        private void RearrangeMilestonesAndTasks()
        {
            foreach (SwimlaneItemVisual item in Items)
            {
                ArrangeItem(item);
            }
        }

        private void ArrangeItem(SwimlaneItemVisual item)
        {
            switch (item.VisualType)
            {
                case SwimlaneItemType.Milestone:
                    ArrangeMilestone(item);
                    return;

                case SwimlaneItemType.Task:
                    ArrangeTask(item);
                    return;

                default:
                    throw new NotImplementedException();
            }
        }

        private void CalcTaskAndMilestonesLayout()
        {
            var layoutInputs = Items.Select(x => new SwimlaneRowLayoutCalculator.InputDto
            {
                ItemId = x.Id,
                LeftSlotHeight = x.LeftSlotHeight,
                AboveSlotHeight = x.AboveSlotHeight,
                RightSlotHeight = x.RightSlotHeight,
                ShapeHeight = x.ShapeHeight,
                ShapeWidth = x.ShapeWidth,
                AboveSlotWidth = x.AboveSlotWidth,
                MilestonePanelHeightAboveTask = x.MilestonePanelHeightAboveTask,


            });

            // Items must not be empty here, because the calculator constructor throws on an empty
            // list.
            var calculator = new SwimlaneRowLayoutCalculator(layoutInputs.ToList());
            var output = calculator.CalcLayout();

            // Results are matched back to items by Id, and only Y matters at this point; X stays
            // at 0 until ArrangeItem runs.
            Items.Join(output, x => x.Id , x=> x.ItemId, (item, dto) => new {OriginalItem = item, LayoutResultItem = dto })
                .ToList()
                .ForEach(x =>
                {
                    x.OriginalItem.Position = new Point(0, x.LayoutResultItem.Top);
                });
        }

        private void ArrangeTask(SwimlaneItemVisual item)
        {
            DateTime taskStartDate = item.Task.DataContext.TaskDefinition.StartDate;
            double left = ScaleTransformation.DateToSegmentPosition(taskStartDate, MarkerRectangle.Size.Width);
            // Shifts left by the left slot width, so the part of the item after its left slot
            // starts at the date. Example: a date at 200 with a 50-wide left slot puts the item at
            // 150.
            left = left - item.Task.LegacyTask.LeftSlot.Size.Width;

            item.Position = new Point(left, item.Position.Y);
        }

        private void ArrangeMilestone(SwimlaneItemVisual item)
        {
            DateTime milestoneDate = item.Milestone.DataContext.DateTime;
            double left = ScaleTransformation.DateToSegmentPosition(milestoneDate, MarkerRectangle.Size.Width);
            left = left - CalcMilestoneOffsetMarkerFromPosition(item.Milestone);
            // Subtracting the offset and then half the marker width centres the marker on the
            // date. Example: a date at 300, offset 34 and a marker 20 wide give 256.
            left = left - item.Milestone.Marker.Size.Width / 2;

            item.Position = new Point(left, item.Position.Y);
        }

        /// <summary>
        /// Takes the largest of three distances to the marker: a top or bottom slot centred over
        /// the marker, or the left slot plus the marker's left margin. Example: top 60, marker 20,
        /// left 30, margin 4 and bottom 40 give max(20, 34, 10) = 34.
        /// </summary>
        private double CalcMilestoneOffsetMarkerFromPosition(SwimlaneMilestoneVisual milestone)
        {
            var offsets = new List<double>();
            offsets.Add(milestone.TopDetailsSlot.DesiredSize.Width/2  - milestone.Marker.DesiredSize.Width/2);
            offsets.Add(milestone.LeftDetailsSlot.DesiredSize.Width   + milestone.Marker.Margin.Left);
            offsets.Add(milestone.BottomDetailsSlot.DesiredSize.Width / 2 - milestone.Marker.DesiredSize.Width/2);

            return offsets.Max();
        }

        private void MeasureTasks(Size availableSize)
        {
            var tasks = Items.Where(x => x.VisualType == SwimlaneItemType.Task);

            if (tasks.Any())
            {
                // The tallest MaxHeight among task markers becomes every task marker's MinHeight,
                // and each task is measured again so the new minimum applies; the tasks query runs
                // again on each enumeration.
                double tallest = tasks.Max(x => x.Task.LegacyTask.Marker.MaxHeight);
                foreach (SwimlaneItemVisual task in tasks)
                {
                    task.Task.LegacyTask.Marker.MinHeight = tallest;
                    task.Task.LegacyTask.Measure(availableSize);
                }
            }
        }

        public override void AddItem(SwimlaneItemVisual visual)
        {
            base.AddItem(visual);
            // After each addition, the row's Index becomes the smallest Index among its items.
            this.UpdateIndexBasedOnItems();
        }

        private void UpdateIndexBasedOnItems()
        {
            this.Index = Items.Min(x => x.Index);
        }
    }
}
