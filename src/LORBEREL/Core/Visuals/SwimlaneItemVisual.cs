/*
 * Wraps one swimlane row entry, a task or a milestone, as a single visual. It reports the heights
 * above and below the shape's centre that the row uses to line entries up. VisualType picks the
 * child in use, and the private shape and slot properties switch on it: a task reads its legacy
 * task's marker and slots, and a milestone reads its own marker and detail slots. Measuring first
 * passes the marker rectangle and scale transformation down to a task, then measures the content.
 * Arranging gives the content its desired size. The nested Builder creates either kind from
 * swimlane data.
 */
using System;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Core.BuildersV2;
using LORBEREL.Core.Impa.ScaleTransformation;
using LORBEREL.Core.Visuals.Swimlanes.SwimlaneMilestoneSlots;

namespace LORBEREL.Core.Visuals
{
    /// <summary>
    /// One item of a swimlane row, a task or a milestone; answers the slot sizes that
    /// SwimlaneRowLayoutCalculator lines up on the row's centre line.
    /// </summary>
    public class SwimlaneItemVisual : Visual
    {
        /// <summary>
        /// The builder sets only the child that matches VisualType, so the other one stays null.
        /// </summary>
        private SwimlaneTaskVisual _task;
        private SwimlaneMilestoneVisual _milestone;

        /// <summary>
        /// Holds the task definition's id or the milestone's id, as set by the builder.
        /// </summary>
        public Guid Id { get; private set; }

        public int Index { get; private set; }

        /// <summary>
        /// Every shape and slot property reads through this value, so it must match the child the
        /// builder set.
        /// </summary>
        public SwimlaneItemType VisualType { get; private set; }

        public SwimlaneTaskVisual Task
        {
            get => _task;
            // The setter is private so that only the builder sets the child, and SetVisualChild
            // attaches it as a visual child.
            private set => SetVisualChild(ref _task, value);
        }

        public SwimlaneMilestoneVisual Milestone
        {
            get => _milestone;
            private set => SetVisualChild(ref _milestone, value);
        }

        /// <summary>
        /// Copied to the task, and to its extended legacy task, during measure; milestone items
        /// don't use it here.
        /// </summary>
        public Rectangle MarkerRectangle { get; set; }

        /// <summary>
        /// Handed to the task during measure; milestone items don't use it here.
        /// </summary>
        public IScaleTransformation ScaleTransformation { get; set; }

        /// <summary>
        /// These sizes are desired sizes, so they hold only after Measure has run.
        /// </summary>
        public double LeftSlotHeight => LeftSlot.DesiredHeight;

        public double AboveSlotHeight => AboveSlot.DesiredHeight;

        public double RightSlotHeight => RightSlot.DesiredHeight;

        public double ShapeHeight => Shape.DesiredHeight;

        public double ShapeWidth => Shape.DesiredWidth;

        public double AboveSlotWidth => AboveSlot.DesiredWidth;

        /// <summary>
        /// The top milestone panel of a task ends at the bar's centre; this is the part of it
        /// above the bar.
        /// </summary>
        public double MilestonePanelHeightAboveTask =>
            ExtendedTask == null ? 0 : Math.Max(0, ExtendedTask.TopRelatedMilestonesPanel.Size.Height - ShapeHeight / 2);

        /// <summary>
        /// Measure and Arrange go only through this live child.
        /// </summary>
        private Visual Content => VisualType == SwimlaneItemType.Task ? Task : Milestone;

        /// <summary>
        /// Null for milestone items and for legacy tasks that are not TaskVisualExtended; the
        /// milestone panel sizes then fall back to the shape alone.
        /// </summary>
        private TaskVisualExtended ExtendedTask => Task?.LegacyTask as TaskVisualExtended;

        private ShapeVisual Shape => VisualType == SwimlaneItemType.Task ? Task.LegacyTask.Marker : Milestone.Marker;

        private Visual LeftSlot => VisualType == SwimlaneItemType.Task ? Task.LegacyTask.LeftSlot : Milestone.LeftDetailsSlot;

        private Visual RightSlot => VisualType == SwimlaneItemType.Task ? Task.LegacyTask.RightSlot : Milestone.RightDetailsSlot;

        private Visual AboveSlot => VisualType == SwimlaneItemType.Task ? Task.LegacyTask.AboveSlot : Milestone.TopDetailsSlot;

        private Visual BelowSlot => VisualType == SwimlaneItemType.Task ? Task.LegacyTask.BelowSlot : Milestone.BottomDetailsSlot;

        /// <summary>
        /// Height from the top of the labels above the shape down to the shape's centre.
        /// </summary>
        public double GetAboveSlotActualSize()
        {
            // Milestones compute their own height above centre with the same call and the same
            // inputs, so the row and the milestone agree on where the centre is.
            return VisualOperations.CalcItemAboveTop(AboveSlotWidth, AboveSlotHeight, ShapeHeight, ShapeWidth, RightSlotHeight, LeftSlotHeight);
        }

        /// <summary>
        /// Height from the shape's centre down to the bottom of the labels below it.
        /// </summary>
        public double GetBelowSlotActualSize()
        {
            // Matches SwimlaneMilestoneVisual's height below centre in the same way, keeping the
            // row's bottom and the milestone's in step.
            return VisualOperations.CalcItemHeightBelowTask(BelowSlot.DesiredWidth, BelowSlot.DesiredHeight, ShapeHeight, ShapeWidth, RightSlotHeight, LeftSlotHeight);
        }

        public double GetAboveMilestonePanelActualSize()
        {
            // Example: a panel 20 tall over a 14 tall shape gives max(0, 20 - 7) = 13 above the
            // bar, plus 7, for 20 in total. A panel 5 tall gives 0 + 7 = 7.
            return MilestonePanelHeightAboveTask + ShapeHeight / 2;
        }

        /// <summary>
        /// The bottom milestone panel of a task starts at the bar's centre.
        /// </summary>
        public double GetBelowMilestonePanelActualSize()
        {
            // This is never less than half the shape. Example: a shape 14 tall with a bottom panel
            // 4 tall gives max(7, 4) = 7.
            return Math.Max(ShapeHeight / 2, ExtendedTask == null ? 0 : ExtendedTask.BottomRelatedMilestonesPanel.Size.Height);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (VisualType == SwimlaneItemType.Task)
            {
                // These are set before Content.Measure so that the task already holds them when it
                // is measured.
                Task.MarkerRectangle = MarkerRectangle;
                Task.ScaleTransformation = ScaleTransformation;

                if (ExtendedTask != null)
                {
                    // The extended legacy task gets the same rectangle.
                    ExtendedTask.MarkerRectangle = MarkerRectangle;
                }
            }

            Content.Measure(availableSize);

            // The item takes exactly its content's desired size.
            return Content.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The content is arranged at its own desired size whatever finalSize is, and the item
            // reports the size the content was arranged to.
            Content.Arrange(Content.DesiredSize);

            return Content.Size;
        }

        /// <summary>
        /// Holds either a task or a milestone, depending on which constructor ran.
        /// </summary>
        public class Builder : TimelineElementVisualBuilder
        {
            private readonly SwimlaneTask _task;
            private readonly SwimlaneMilestone _milestone;
            private readonly BuilderParameters _builderParameters;

            public Builder(SwimlaneTask task, BuilderParameters builderParameters)
            {
                _task = task;
                _builderParameters = builderParameters;
            }

            public Builder(SwimlaneMilestone milestone, BuilderParameters builderParameters)
            {
                _milestone = milestone;
                _builderParameters = builderParameters;
            }

            public SwimlaneItemVisual CreateVisual()
            {
                // A builder whose task is null takes the milestone path.
                return _task != null ? CreateTaskItemVisual() : CreateMilestoneItemVisual();
            }

            /// <summary>
            /// The item takes the task's margin, whose bottom sets the gap under its row.
            /// </summary>
            private SwimlaneItemVisual CreateTaskItemVisual()
            {
                var taskVisual = new SwimlaneTaskVisual.Builder(_task, _builderParameters).CreateVisual();

                return new SwimlaneItemVisual
                {
                    Task = taskVisual,
                    VisualType = SwimlaneItemType.Task,
                    Id = _task.TaskDefinition.Id,
                    Index = _task.Index,
                    Margin = taskVisual.LegacyTask.Margin
                };
            }

            private SwimlaneItemVisual CreateMilestoneItemVisual()
            {
                var style = _milestone.Style;
                // The title is styled from the milestone's title style and shown only when that
                // style's IsVisible says so. Its name is a unique id built from the milestone id
                // and the details part.
                var title = new TextVisual
                {
                    Text = _milestone.Title,
                    ForegroundColor = style.TitleStyle.Foreground.Color,
                    MaxWidth = style.TitleStyle.MaxWidth,
                    Margin = style.TitleStyle.Margin,
                    HorizontalContentAlignment = style.TitleStyle.HorizontalAlignment,
                    Visibility = style.TitleStyle.IsVisible.AsVisibility(),
                    Name = VisualsIdGenerator.GenerateUniqueId(_milestone.Id, VisualTimelineElementType.Milestone, VisualMilestoneElementPart.Details)
                };
                // The shared builder helper fills in the remaining text style and the data
                // context.
                PopulateTextVisualStyleAndDataContext(_builderParameters, title, style.TitleStyle);

                // Example: a 10 by 10 style size with the Large shape size gives 15 by 15. A
                // vertical line with the same inputs stays 10 wide and becomes 15 tall.
                var shapeSize = _builderParameters.LayoutParameters.MilestoneLayoutParameters.GetShapeSize(style.ShapeSize, style.Shape,
                    new Size(style.ShapeStyle.Width, style.ShapeStyle.Height));
                // The marker's min and max sizes are both set to the shape size, which pins the
                // marker to exactly that size.
                var milestoneVisual = new SwimlaneMilestoneVisual
                {
                    DataContext = _milestone,
                    Title = title,
                    Marker = new ShapeVisual
                    {
                        ShapeType = style.Shape.AsMilestoneShapeType(),
                        Background = style.ShapeStyle.Background,
                        BorderStyle = style.ShapeStyle.BorderStyle,
                        Margin = style.ShapeStyle.Margin,
                        MinWidth = shapeSize.Width,
                        MinHeight = shapeSize.Height,
                        MaxWidth = shapeSize.Width,
                        MaxHeight = shapeSize.Height,
                        Name = VisualsIdGenerator.GenerateUniqueId(_milestone.Id, VisualTimelineElementType.Milestone, VisualMilestoneElementPart.Shape)
                    },
                    TopDetailsSlot = new AboveSwimlaneMilestoneSlot(),
                    LeftDetailsSlot = new LeftSwimlaneMilestoneSlot(),
                    RightDetailsSlot = new RightSwimlaneMilestoneSlot(),
                    BottomDetailsSlot = new BelowSwimlaneMilestoneSlot()
                };
                // The title goes into one slot chosen by the shape, and the other three slots stay
                // empty.
                GetTitleSlot(milestoneVisual).AddItem(title);

                // Unlike task items, milestone items take no margin.
                return new SwimlaneItemVisual
                {
                    Milestone = milestoneVisual,
                    VisualType = SwimlaneItemType.Milestone,
                    Id = _milestone.Id,
                    Index = _milestone.Index
                };
            }

            /// <summary>
            /// As on the band: flags carry the title on the side they point to, other shapes
            /// above the marker, or below it when the style says below.
            /// </summary>
            private VerticalStackPanel GetTitleSlot(SwimlaneMilestoneVisual visual)
            {
                switch (_milestone.Style.Shape)
                {
                    case MilestoneShapes.Connector:
                    case MilestoneShapes.SolidArrow:
                    case MilestoneShapes.OutlineArrow:
                        return visual.RightDetailsSlot;

                    case MilestoneShapes.ArrowLeft:
                        return visual.LeftDetailsSlot;

                    default:
                        // Every other shape places the title by the style's IsBelowTimeband flag.
                        return _milestone.Style.IsBelowTimeband ? visual.BottomDetailsSlot : visual.TopDetailsSlot;
                }
            }
        }
    }
}
