/*
 * Checks how a task becomes a bar on the 2024 scale. Build runs the task builder, which fills the
 * visual's text slots and related-milestone panels. Layout then places the visual in a TaskPanel
 * spanning x 100 to 832. All placement tests call Build before Layout and share the static Scale.
 * The controller tests skip visuals entirely: they move elements between positions and read the
 * resulting positions back from the TaskStyle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Common.Dom.Styles;
using LORBEREL.Core.Impa.ScaleTransformation.Implementation.General;
using LORBEREL.Core.Visuals;
using LORBEREL.Core.Visuals.TaskSlots.PositioningController;
using LORBEREL.Example;
using Xunit;
using Task = LORBEREL.Common.Dom.Task;

namespace LORBEREL.Core.Tests
{
    public class TaskTests
    {
        // 2024 has 366 days: two pixels a day.
        private const double Width = 732;
        /// <summary>
        /// The marker rectangle starts here, so every expected x adds ScaleLeft to the scale's
        /// offset within Width.
        /// </summary>
        private const double ScaleLeft = 100;
        /// <summary>
        /// Covers 1 January 2024 up to 1 January 2025, so 366 days over Width gives 2 px a day. For
        /// example, 1 March to 10 May is 70 days, which is a 140 px bar.
        /// </summary>
        private static readonly LinearScaleTransformation Scale = new LinearScaleTransformation(
            new DateTimeRange { Start = new DateTime(2024, 1, 1), End = new DateTime(2025, 1, 1) });

        /// <summary>
        /// A null group name leaves the task ungrouped; the grouping tests depend on that
        /// difference.
        /// </summary>
        private static Task CreateTask(string title, DateTime start, DateTime end, string groupName = null)
        {
            return new Task { Title = title, StartDate = start, EndDate = end, GroupName = groupName };
        }

        /// <summary>
        /// RelatedItems stays null unless milestones are passed, and every visual is built against
        /// the shared Scale.
        /// </summary>
        private static TaskVisual Build(Task task, List<Milestone> relatedItems = null)
        {
            return new TaskVisual.Builder { RelatedItems = relatedItems }.CreateVisual(task, CallerParts.CreateBuilderParameters(Scale));
        }

        private static void Layout(params TaskVisual[] visuals)
        {
            // The marker rectangle has zero height: only its left edge and width feed the
            // horizontal placement, while Measure and Arrange supply the 1000 by 1000 room.
            var panel = new TaskPanel(new ConnectorLayoutParameters())
            {
                ScaleTransformation = Scale,
                MarkerRectangle = new Rectangle(new Point(ScaleLeft, 0), new Size(Width, 0))
            };
            foreach (var visual in visuals)
            {
                panel.AddItem(visual);
            }

            // ApplyTo walks the panel's visual children, so it must run after every AddItem and
            // before Measure. Otherwise texts without a measure function are measured without the
            // example's function.
            TextMeasure.ApplyTo(panel);
            panel.Measure(new Size(1000, 1000));
            panel.Arrange(new Size(1000, 1000));
        }

        private static string Texts(TaskTextSlot slot)
        {
            // Gives "Type:Text" pairs joined by "|" in slot order. A slot with no elements yields
            // an empty string, which the date test filters out.
            return string.Join("|", slot.GetTaskElements().Select(element => element.Type + ":" + element.Visual.Text));
        }

        /// <summary>
        /// Takes the five positions in the same order as its parameters; every other style setting
        /// stays at its default.
        /// </summary>
        private static TaskStyle Style(TaskElementPositions title, TaskElementPositions start, TaskElementPositions end, TaskElementPositions duration, TaskElementPositions percent)
        {
            return new TaskStyle
            {
                TitlePosition = title,
                StartDatePosition = start,
                EndDatePosition = end,
                DurationPosition = duration,
                PercentageCompletedPosition = percent
            };
        }

        [Fact]
        public void BuilderFillsSlotsAndPanelPlacesBarByItsDates()
        {
            var task = CreateTask("Build", new DateTime(2024, 3, 1), new DateTime(2024, 5, 10));
            task.PercentageComplete = 25;
            task.Style = Style(TaskElementPositions.Above, TaskElementPositions.Left, TaskElementPositions.Right, TaskElementPositions.Below, TaskElementPositions.Center);
            task.Style.DurationFormat = DurationFormat.Weeks;
            var top = new Milestone { Title = "Top", Date = new DateTime(2024, 4, 1), RelatedTaskId = task.Id };
            top.Style.PositionOnTask = MilestoneOnTaskPosition.TopCenter;
            var bottom = new Milestone { Title = "Bottom", Date = new DateTime(2024, 4, 15), RelatedTaskId = task.Id };
            bottom.Style.PositionOnTask = MilestoneOnTaskPosition.Below;

            // The test expects a TaskVisualExtended here. Each milestone lands in the top or
            // bottom panel by its PositionOnTask: TopCenter goes to the top panel and Below to the
            // bottom one.
            var visual = Assert.IsType<TaskVisualExtended>(Build(task, new List<Milestone> { top, bottom }));
            Assert.Equal(new[] { "Top" }, visual.TopRelatedMilestonesPanel.Items.Select(m => m.DataContext.Title));
            Assert.Equal(new[] { "Bottom" }, visual.BottomRelatedMilestonesPanel.Items.Select(m => m.DataContext.Title));

            Layout(visual);

            Assert.Equal("Title:Build", Texts(visual.AboveSlot));
            Assert.Equal("StartDate:03/01/2024", Texts(visual.LeftSlot));
            Assert.Equal("EndDate:05/10/2024", Texts(visual.RightSlot));
            Assert.Equal("Duration:10 weeks", Texts(visual.BelowSlot));
            Assert.Equal("PercentageCompleted:25%", Texts(visual.CenterSlot));
            // 1 March is 60 days into leap-year 2024, so x = 100 + 60 × 2 = 220.
            double x = ScaleLeft + Scale.DateToSegmentPosition(task.StartDate, Width);
            Assert.Equal(x, visual.Marker.Position.X, 6);
            // The bar is 70 days × 2 px = 140 px wide, and the completion shape is 25% of that, 35
            // px.
            Assert.Equal(140, visual.Marker.Size.Width, 6);
            Assert.Equal(35, visual.PercentageCompleteShapeElement.Size.Width, 6);
            // The left slot ends exactly at the marker's left margin edge, and the right slot
            // starts just past the marker's right margin.
            Assert.Equal(x - visual.Marker.Margin.Left, visual.LeftSlot.Right, 6);
            Assert.Equal(visual.Marker.Right + visual.Marker.Margin.Right, visual.RightSlot.Position.X, 6);
            // The above and below slots may have gaps but must never overlap the bar vertically.
            Assert.True(visual.AboveSlot.Bottom <= visual.Marker.Position.Y);
            Assert.True(visual.BelowSlot.Position.Y >= visual.Marker.Bottom);
        }

        /// <summary>
        /// Dates in different positions show separately and collapse the joined element. Dates in
        /// the same position show one "start - end" text and collapse the start date element.
        /// </summary>
        [Theory]
        [InlineData(TaskElementPositions.Left, TaskElementPositions.Right, "StartDate:03/01/2024|EndDate:03/15/2024", TaskElementType.JoinedDate)]
        [InlineData(TaskElementPositions.Below, TaskElementPositions.Below, "JoinedDate:03/01/2024 - 03/15/2024", TaskElementType.StartDate)]
        public void DatesAreJoinedOnlyWhenBothShareAPosition(TaskElementPositions start, TaskElementPositions end, string shown, TaskElementType collapsed)
        {
            var task = CreateTask("Plan", new DateTime(2024, 3, 1), new DateTime(2024, 3, 15));
            // The title sits at Center and the other elements are hidden, so only the two dates
            // can reach the non-centre slots.
            task.Style = Style(TaskElementPositions.Center, start, end, TaskElementPositions.Hidden, TaskElementPositions.Hidden);

            var visual = Build(task);

            // No layout runs here: texts exist right after building. The centre slot and empty
            // slots are left out.
            Assert.Equal(shown, string.Join("|", visual.TextSlotManager.Where(slot => slot != visual.CenterSlot).Select(Texts).Where(text => text != "")));
            Assert.Equal(Visibility.Collapsed, visual.TextSlotManager.GetElementByType(collapsed).Visual.Visibility);
        }

        /// <summary>
        /// With the default style, a long title does not fit a 20 px bar. An ungrouped task moves
        /// it to FarLeft with left alignment, while a grouped task keeps it centred.
        /// </summary>
        [Theory]
        [InlineData(null, TaskElementPositions.FarLeft)]
        [InlineData("Row", TaskElementPositions.Center)]
        public void CentreTitleWiderThanBarMovesToFirstFreeSlotUnlessGrouped(string groupName, TaskElementPositions expected)
        {
            // 1 to 11 March is 10 days, a 20 px bar.
            var visual = Build(CreateTask("A rather long task title", new DateTime(2024, 3, 1), new DateTime(2024, 3, 11), groupName));

            Layout(visual);

            var title = Assert.Single(visual.TextSlotManager[expected].GetTaskElements());
            Assert.Equal(TaskElementType.Title, title.Type);
            // Alignment follows the chosen slot: Center keeps centred text, FarLeft aligns left.
            Assert.Equal(expected == TaskElementPositions.Center ? HorizontalAlignment.Center : HorizontalAlignment.Left, title.Visual.HorizontalContentAlignment);
        }

        [Fact]
        public void TasksWithTheSameGroupNameShareOneRowAsHighAsItsTallestTask()
        {
            // first and second share group "Row"; single has no group and gets its own row.
            var first = Build(CreateTask("First", new DateTime(2024, 2, 1), new DateTime(2024, 3, 1), "Row"));
            var single = Build(CreateTask("Single", new DateTime(2024, 6, 1), new DateTime(2024, 7, 1)));
            var secondTask = CreateTask("Second", new DateTime(2024, 4, 1), new DateTime(2024, 5, 1), "Row");
            // The title above second's bar makes it taller than first.
            secondTask.Style.TitlePosition = TaskElementPositions.Above;
            var second = Build(secondTask);
            // A hidden member of the group was never measured and adds no height.
            var hidden = Build(CreateTask("Hidden", new DateTime(2024, 8, 1), new DateTime(2024, 9, 1), "Row"));
            // Collapsed before layout, so the panel skips it when measuring.
            hidden.Visibility = Visibility.Collapsed;

            Layout(first, single, second, hidden);

            // Sharing a row does not stretch first's bar; it keeps the same height as an ungrouped
            // bar.
            Assert.Equal(single.Marker.Size.Height, first.Marker.Size.Height, 6);
            // Both group members sit at the bar level set by second's above-title. That level is
            // below 0, so first is pushed down as well.
            Assert.Equal(second.Marker.Position.Y, first.Marker.Position.Y, 6);
            Assert.True(second.Marker.Position.Y > 0);
            // The group row comes first. single starts right after the tallest member's height
            // plus its bottom margin, and the hidden member changes nothing.
            Assert.Equal(second.Size.Height + second.Margin.Bottom, single.Position.Y, 6);
        }

        [Fact]
        public void LabelBelowTheBarNeedsNoRightSlot()
        {
            // Equal min and max pin the marker's measured size to 20 by 14.
            var marker = new ShapeVisual { MinWidth = 20, MaxWidth = 20, MinHeight = 14, MaxHeight = 14 };
            var below = new TextVisual { Text = "A label wider than the bar", FontSize = 10 };
            TextMeasure.ApplyTo(below);
            marker.Measure(new Size(100, 100));
            below.Measure(new Size(200, 100));
            // Null slots count as absent, so the only neighbour the below label has is the marker.
            var layout = new TaskLayout { Marker = marker, Center = null, FarLeft = null, Left = null, Right = null, Above = null, Below = below };

            layout.Initialize();

            // The label starts directly under the 14 px marker even though it is wider than the
            // bar.
            Assert.Equal(14, below.Position.Y, 6);
        }

        /// <summary>
        /// A task whose top-centre slot holds the task text gets a line at the bar's middle from
        /// that slot to the bar when the bottom-centre slot is empty.
        /// </summary>
        [Fact]
        public void HorizontalConnectorRunsFromTheTaskTextToTheBar()
        {
            var visual = Build(CreateTask("Build", new DateTime(2024, 3, 1), new DateTime(2024, 5, 10)));
            Layout(visual);
            var taskText = visual.TextSlotManager[TaskElementPositions.CenterTop];
            // Marks the CenterTop slot as holding the task text, which is what the connector
            // processor looks for.
            taskText.PositionRule.SetElementType(TaskElementType.TaskText);

            // Other inputs are null and only one visual is passed, so Single expects exactly one
            // connector.
            var connector = new ProcessTaskConnectors().ProcessHorizontalConnectors(new List<TaskVisual> { visual }, null, null, null, new ConnectorLayoutParameters()).Single();

            var middle = visual.Marker.Position.Y + visual.Marker.Size.Height / 2;
            Assert.Equal(Visibility.Visible, connector.Visibility);
            var line = Assert.Single(connector.VisibleSegments);
            // The only visible segment runs horizontally at the bar's middle, from the slot's
            // right edge to the bar's left edge.
            Assert.Equal((taskText.Right, middle, visual.Marker.Position.X, middle), (line.Point1.X, line.Point1.Y, line.Point2.X, line.Point2.Y));
        }

        [Fact]
        public void ControllersMoveElementsAndWriteThemBackIntoTheStyle()
        {
            var task = CreateTask("Build", new DateTime(2024, 3, 1), new DateTime(2024, 3, 15));
            // The centre holds the title, both dates share Above, duration is Below and percent is
            // hidden.
            task.Style = Style(TaskElementPositions.Center, TaskElementPositions.Above, TaskElementPositions.Above, TaskElementPositions.Below, TaskElementPositions.Hidden);

            using (var factory = new TaskElementPositioningFactory())
            {
                var controller = factory.CreateTaskElementPositioningController(task.Style, false, false);
                controller.Initialize();
                // Centre can take only one of these elements here, so moving the duration in
                // displaces the title.
                controller.SetElementInPosition(TaskElementType.Duration, TaskElementPositions.Center);
            }

            // The duration pushed the title out of the centre into the first free position.
            Assert.Equal(TaskElementPositions.Center, task.Style.DurationPosition);
            // The displaced title takes the first free position, FarLeft. Its style alignment is
            // set to Left to match.
            Assert.Equal(TaskElementPositions.FarLeft, task.Style.TitlePosition);
            Assert.Equal(HorizontalAlignment.Left, task.Style.TitleStyle.HorizontalAlignment);
            // Elements not involved in the move keep their positions.
            Assert.Equal(TaskElementPositions.Above, task.Style.StartDatePosition);

            // The far left title moves with the FarTaskPositionController; above holds the dates, so it takes the far right.
            VisualOperations.CheckFarLeftSlot(task);

            // From FarLeft the title can only go to FarRight, since Above already holds the dates.
            // Alignment becomes Right.
            Assert.Equal(TaskElementPositions.FarRight, task.Style.TitlePosition);
            Assert.Equal(HorizontalAlignment.Right, task.Style.TitleStyle.HorizontalAlignment);
        }

        [Theory]
        // The start date pushed out of the centre moves as Dates: the end date joins it.
        [InlineData(TaskElementPositions.Center, TaskElementPositions.Below, TaskElementPositions.Above, TaskElementPositions.Hidden,
            TaskElementPositions.UpperLeft, TaskElementPositions.UpperLeft, TaskElementPositions.Hidden)]
        // No shown position takes the pushed-out percent: it goes to Hidden.
        [InlineData(TaskElementPositions.Above, TaskElementPositions.Below, TaskElementPositions.UpperLeft, TaskElementPositions.Center,
            TaskElementPositions.Above, TaskElementPositions.Below, TaskElementPositions.Hidden)]
        public void DurationMovedIntoTheCentrePushesOutWhatNoLongerFits(TaskElementPositions start, TaskElementPositions end, TaskElementPositions duration, TaskElementPositions percent,
            TaskElementPositions expectedStart, TaskElementPositions expectedEnd, TaskElementPositions expectedPercent)
        {
            // The title stays at FarLeft in both rows, so it never competes for the centre.
            var style = Style(TaskElementPositions.FarLeft, start, end, duration, percent);

            using (var factory = new TaskElementPositioningFactory())
            {
                // Every change made through the controller is read back from the style object it
                // was given.
                var controller = factory.CreateTaskElementPositioningController(style, false, false);
                controller.Initialize();
                controller.SetElementInPosition(TaskElementType.Duration, TaskElementPositions.Center);
            }

            // All four positions are compared as one array, so a failure shows them together.
            Assert.Equal(
                new[] { TaskElementPositions.Center, expectedStart, expectedEnd, expectedPercent },
                new[] { style.DurationPosition, style.StartDatePosition, style.EndDatePosition, style.PercentageCompletedPosition });
        }

        [Fact]
        public void PositionsAControllerLacksOrAnElementMayNotTakeThrow()
        {
            var farLeftTitle = Style(TaskElementPositions.FarLeft, TaskElementPositions.Above, TaskElementPositions.Above, TaskElementPositions.Below, TaskElementPositions.Hidden);
            // This factory is not disposed; it is used only for the two exception checks.
            var factory = new TaskElementPositioningFactory();

            // The grouped swimlane controller has no FarLeft position.
            Assert.Throws<KeyNotFoundException>(() => factory.CreateTaskElementPositioningController(farLeftTitle, true, true).Initialize());

            // The ungrouped controller accepts the FarLeft title, so Initialize succeeds here.
            var controller = factory.CreateTaskElementPositioningController(farLeftTitle, false, false);
            controller.Initialize();
            // FarLeft holds a title only.
            Assert.Throws<InvalidOperationException>(() => controller.SetElementInPosition(TaskElementType.Duration, TaskElementPositions.FarLeft));
        }
    }
}
