/*
 * Checks swimlane layout on a one-year linear scale drawn 800 wide after a header 100 wide. LayOut
 * builds one lane with SwimlaneVisual.Builder, puts it in a SwimlanesPanel whose marker rectangle
 * starts after the header, and measures and arranges it; tests then compare bar, marker and row
 * positions with X, which adds the header width to the scale position. Row grouping is tested on
 * SwimlaneItemsPanel.Builder alone, and the last test lays out a whole TimelineVisual with one
 * lane on each side of the timeband before asking SwimlaneGeometryQuery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Core.BuildersV2;
using LORBEREL.Core.Impa.ScaleTransformation;
using LORBEREL.Core.Impa.ScaleTransformation.Implementation.General;
using LORBEREL.Core.Visuals;
using LORBEREL.Example;
using Xunit;
using Task = LORBEREL.Common.Dom.Task;

namespace LORBEREL.Core.Tests
{
    public class SwimlaneTests
    {
        private static readonly LinearScaleTransformation Scale = new LinearScaleTransformation(
            new DateTimeRange { Start = new DateTime(2024, 1, 1), End = new DateTime(2025, 1, 1) });

        private const double HeaderWidth = 100;
        private const double ScaleWidth = 800;

        /// <summary>
        /// Every helper date falls inside the scale's year, so positions stay within the 800 width.
        /// </summary>
        private static DateTime D(int month, int day) => new DateTime(2024, month, day);

        /// <summary>
        /// A null group leaves the item ungrouped, giving it a row of its own; Index decides row
        /// order.
        /// </summary>
        private static SwimlaneTask T(string title, DateTime start, DateTime end, string group, int index) =>
            new SwimlaneTask { TaskDefinition = new Task { Title = title, StartDate = start, EndDate = end }, GroupId = group, Index = index };

        private static SwimlaneMilestone M(string title, DateTime date, string group, int index) =>
            new SwimlaneMilestone { Title = title, DateTime = date, GroupId = group, Index = index };

        /// <summary>
        /// Lays a swimlane out as SwimlanesPanel does inside TimelineVisual, the header fixed to
        /// the width before the scale.
        /// </summary>
        private static SwimlaneVisual LayOut(Swimlane swimlane)
        {
            // The builder parameters carry the same scale, so items are built and laid out against
            // one transformation.
            var parameters = CallerParts.CreateBuilderParameters(Scale);
            var panel = new SwimlanesPanel(parameters.ConnectorLayoutParameters)
            {
                MarkerRectangle = new Rectangle(new Point(HeaderWidth, 0), new Size(ScaleWidth, 540)),
                ScaleTransformation = Scale
            };
            var swimlaneVisual = new SwimlaneVisual.Builder(swimlane, parameters).CreateVisual();
            // Equal min and max fix the header at 100, so the items panel starts at x 100,
            // matching MarkerRectangle and X.
            swimlaneVisual.HeaderText.MinWidth = swimlaneVisual.HeaderText.MaxWidth = HeaderWidth;
            panel.AddItem(swimlaneVisual);
            TextMeasure.ApplyTo(panel);
            panel.Measure(new Size(HeaderWidth + ScaleWidth, 540));
            // Arranged at its own desired size, as the lane would be inside the timeline.
            panel.Arrange(panel.DesiredSize);
            return swimlaneVisual;
        }

        /// <summary>
        /// Absolute x of a date: the header width plus its position within the 800 scale width.
        /// </summary>
        private static double X(DateTime date) => HeaderWidth + Scale.DateToSegmentPosition(date, ScaleWidth);

        private static double CenterX(Visual visual) => visual.Position.X + visual.Size.Width / 2;

        private static double CenterY(Visual visual) => visual.Position.Y + visual.Size.Height / 2;

        /// <summary>
        /// Collects the visuals without children, depth first; a visual with none is its own only
        /// leaf.
        /// </summary>
        private static IEnumerable<Visual> Leaves(Visual visual) =>
            visual.VisualChildren.Count == 0 ? new[] { visual } : visual.VisualChildren.SelectMany(Leaves);

        /// <summary>
        /// Rows by group id and index; bars start at their start date, markers sit on their
        /// date, rows stack with their margins.
        /// </summary>
        [Fact]
        public void SwimlaneLaysOutItemsInRowsOnTheScale()
        {
            // Build and Go live share group g; Support and Audit have no group and get rows of
            // their own. Support's index 0 puts its row first, group g follows by its smallest
            // index 1, and Audit's index 3 comes last, as the expected ids show.
            var build = T("Build", D(2, 1), D(4, 1), "g", 1);
            var support = T("Support", D(6, 1), D(9, 1), null, 0);
            var goLive = M("Go live", D(3, 1), "g", 2);
            var audit = M("Audit", D(10, 1), null, 3);
            var swimlane = new Swimlane { Title = "Ops", Tasks = { build, support }, Milestones = { goLive, audit } };

            var lane = LayOut(swimlane);

            var rows = lane.ItemsPanel.Items;
            Assert.Equal(HeaderWidth, lane.ItemsPanel.Position.X);
            Assert.Equal(
                new[] { new[] { support.TaskDefinition.Id }, new[] { build.TaskDefinition.Id, goLive.Id }, new[] { audit.Id } },
                rows.Select(r => r.Items.Select(i => i.Id).ToArray()).ToArray());
            foreach (var task in new[] { build, support })
            {
                var marker = lane.ItemsPanel.SelectMany(r => r.Items).Single(i => i.Id == task.TaskDefinition.Id).Task.LegacyTask.Marker;
                var range = new DateTimeRange { Start = task.TaskDefinition.StartDate, End = task.TaskDefinition.EndDate };
                // Each bar starts at its start date's x and is as wide as the scale makes its date
                // range.
                Assert.Equal(X(range.Start), marker.Position.X, 6);
                Assert.Equal(Scale.DateRangeToSegmentWidth(range, ScaleWidth), marker.Size.Width, 6);
            }

            foreach (var milestone in new[] { goLive, audit })
            {
                var marker = lane.ItemsPanel.SelectMany(r => r.Items).Single(i => i.Id == milestone.Id).Milestone.Marker;
                // Milestone markers are centred on their date rather than starting at it.
                Assert.Equal(X(milestone.DateTime), CenterX(marker), 6);
            }

            for (int i = 1; i < rows.Count; i++)
            {
                // Each row starts where the row above ends plus that row's bottom margin.
                Assert.Equal(rows[i - 1].Bottom + rows[i - 1].Margin.Bottom, rows[i].Position.Y, 6);
            }

            // The lane is exactly as tall as the items panel's top and bottom margins plus every
            // row's height and bottom margin.
            Assert.Equal(lane.ItemsPanel.Margin.Top + rows.Sum(r => r.Size.Height + r.Margin.Bottom) + lane.ItemsPanel.Margin.Bottom, lane.Size.Height, 6);
        }

        /// <summary>
        /// Items of one group id share a row, each ungrouped item gets its own; rows follow the
        /// smallest index of their items, tasks entering before milestones.
        /// Items are "kind:group:index" (group "-" = none); rows are "|"-separated lists of indexes.
        /// </summary>
        [Theory]
        [InlineData("T:a:2 T:a:1 T:b:0", "0|2,1")]
        [InlineData("T:-:1 T:-:0 M:-:2", "0|1|2")]
        [InlineData("M:a:0 T:a:3 T:-:1", "3,0|1")]
        public void RowsFollowGroupIdAndIndex(string items, string expectedRows)
        {
            // Each item splits into kind, group and index, with group "-" read as null; all items
            // share one date range, so only group and index decide the rows.
            var parsed = items.Split(' ').Select(i => i.Split(':')).ToList();
            var tasks = parsed.Where(p => p[0] == "T").Select(p => T("t", D(2, 1), D(3, 1), p[1] == "-" ? null : p[1], int.Parse(p[2])));
            var milestones = parsed.Where(p => p[0] == "M").Select(p => M("m", D(2, 1), p[1] == "-" ? null : p[1], int.Parse(p[2])));

            // Only the builder runs; rows are read from the built panel without measuring.
            var panel = new SwimlaneItemsPanel.Builder(tasks.ToList(), milestones.ToList(), CallerParts.CreateBuilderParameters(Scale)).CreateVisual();

            // In the first case group b holds index 0 and comes first, and group a lists 2 before
            // 1 because items keep input order within a row; in the third, T:a:3 precedes M:a:0
            // because tasks enter first, and row a ranks by its smallest index 0 before the
            // ungrouped 1.
            Assert.Equal(expectedRows, string.Join("|", panel.Items.Select(r => string.Join(",", r.Items.Select(i => i.Index)))));
        }

        /// <summary>
        /// SwimlaneRowLayoutCalculator puts every shape of a row on one centre line and makes the
        /// row exactly as tall as its content, wherever the milestone's title sits.
        /// </summary>
        [Theory]
        [InlineData(MilestoneShapes.Diamond, false)]
        [InlineData(MilestoneShapes.Diamond, true)]
        [InlineData(MilestoneShapes.Connector, false)]
        public void RowSharesOneCentreLineAndFitsItsContent(MilestoneShapes shape, bool titleBelow)
        {
            // Group g with the task makes one row; the task's index 0 puts it at Items[0] and the
            // milestone at Items[1].
            var milestone = M("Go live", D(3, 1), "g", 1);
            milestone.Style.Shape = shape;
            // Moves the milestone's title to the other side, which the row must still fit exactly.
            milestone.Style.IsBelowTimeband = titleBelow;
            var swimlane = new Swimlane { Title = "Ops", Tasks = { T("Build", D(2, 1), D(4, 1), "g", 0) }, Milestones = { milestone } };

            var row = LayOut(swimlane).ItemsPanel.Single();

            var items = row.Items;
            // The bar and the milestone marker share one vertical centre.
            Assert.Equal(CenterY(items[0].Task.LegacyTask.Marker), CenterY(items[1].Milestone.Marker), 6);
            // Zero-height leaves are left out, since they take no height and would only pull the
            // min and max.
            var content = Leaves(row).Where(l => l.Size.Height > 0).ToList();
            // The row's top and bottom meet the highest and lowest content, so there is no spare
            // space either way.
            Assert.Equal(row.Position.Y, content.Min(l => l.Position.Y), 6);
            Assert.Equal(row.Bottom, content.Max(l => l.Bottom), 6);
        }

        /// <summary>
        /// Swimlane geometry answers from a laid-out timeline with a lane above and one below the
        /// band; the headers are widened so that rows start where the scale starts, and a
        /// milestone on a swimlane task gets its x from its date.
        /// </summary>
        [Fact]
        public void SwimlaneGeometryQueryAnswersFromALaidOutTimeline()
        {
            // Plan goes to a lane above the timeband; Build, with its attached Review, and Go live
            // go to one below.
            var parameters = CallerParts.CreateBuilderParameters(Scale);
            var plan = T("Plan", D(1, 15), D(3, 1), null, 0);
            var build = T("Build", D(2, 1), D(6, 1), null, 0);
            // Review is tied to Build both by RelatedTaskId and by being listed in
            // AttachedMilestones.
            var review = new Milestone { Title = "Review", Date = D(4, 1), RelatedTaskId = build.TaskDefinition.Id };
            review.Style.PositionOnTask = MilestoneOnTaskPosition.TopCenter;
            build.AttachedMilestones.Add(review);
            var goLive = M("Go live", D(9, 1), null, 1);
            var top = new Swimlane { Title = "Plans", Tasks = { plan } };
            var bottom = new Swimlane { Title = "Ops", Tasks = { build }, Milestones = { goLive } };
            var document = new TimelineDocument { Today = D(3, 1), Swimlanes = { top, bottom } };
            var operations = new MonthScaleOperations();
            var hints = new LayoutHints { ScaleTransformationFactory = new ScaleTransformationFactory(Scale.DateRange), ExternalMeasureFunction = CallerParts.MeasureText };
            var timeline = new TimelineVisual(new ConnectorLayoutParameters()) { DataContext = document };
            timeline.Timeband = new TimebandVisualBuilder(hints, operations, operations, operations).CreateVisual(document, parameters);
            // The timeband is placed at y 250, leaving room for the top lane above it.
            timeline.Timeband.Position = new Point(0, 250);
            timeline.TopSwimlanesPanel.ScaleTransformation = timeline.BottomSwimlanesPanel.ScaleTransformation = Scale;
            timeline.TopGridlinesPanel.ScaleTransformation = timeline.BottomGridlinesPanel.ScaleTransformation = Scale;
            // Only the lanes and the timeband carry content here; the other panels are collapsed.
            foreach (var empty in new Visual[] { timeline.TopMilestonePanel, timeline.BottomMilestonePanel, timeline.TopTaskPanel, timeline.BottomTaskPanel })
            {
                empty.Visibility = Visibility.Collapsed;
            }

            timeline.TopSwimlanesPanel.AddItem(new SwimlaneVisual.Builder(top, parameters).CreateVisual());
            timeline.BottomSwimlanesPanel.AddItem(new SwimlaneVisual.Builder(bottom, parameters).CreateVisual());
            // Applies the caller's text measure to the whole tree before Measure, so the widths
            // checked below come from it.
            CallerParts.ApplyMeasure(timeline);
            timeline.Measure(new Size(960, 540));
            timeline.Arrange(new Size(960, 540));

            var query = new SwimlaneGeometryQuery(timeline);
            var scale = timeline.Timeband.ScaleContainer;
            // Every lane's items panel starts at the scale's x, the headers having been widened to
            // reach it.
            Assert.All(timeline.TopSwimlanesPanel.Concat(timeline.BottomSwimlanesPanel), lane => Assert.Equal(scale.Position.X, lane.ItemsPanel.Position.X));
            Assert.Same(plan.TaskDefinition, query.GetTaskVisual(plan.TaskDefinition).DataContext);
            Assert.Same(build.TaskDefinition, query.GetTaskVisual(build.TaskDefinition).DataContext);
            // A task in no lane has no visual, so the query gives null.
            Assert.Null(query.GetTaskVisual(new Task()));
            // The caller's measure: 0.55 of the font size (10) per character.
            Assert.Equal(5 * 5.5, query.GetTaskTextElementWidth(build.TaskDefinition, TaskElementType.Title).Value, 6);
            // Go live has 7 characters and Review 6, at 5.5 each; Go live is looked up with false
            // and the on-task Review with true.
            Assert.Equal(7 * 5.5, query.GetMilestoneTitleWidth(goLive, false), 6);
            Assert.Equal(6 * 5.5, query.GetMilestoneTitleWidth(review, true), 6);
            Assert.Equal(scale.Bottom, query.GetTimebandBottom());
            // Go live's title must lie no higher than the scale's bottom and at least 13 above the
            // top returned for its marker.
            Assert.InRange(query.GetMilestoneTitleTop(goLive, false), scale.Bottom, query.GetFlagMilestoneMarkerTop(goLive, false) - 13);
            var reviewVisual = query.GetMilestoneVisual<MilestoneVisual>(review, true);
            var reviewMarker = reviewVisual.Marker;
            // Review's marker is centred at the scale's x plus its date's position within the
            // scale's own width, and the query's tops equal the laid-out marker and title tops.
            Assert.Equal(scale.Position.X + Scale.DateToSegmentPosition(review.Date, scale.Size.Width), CenterX(reviewMarker), 6);
            Assert.Equal(reviewMarker.Position.Y, query.GetFlagMilestoneMarkerTop(review, true));
            Assert.Equal(reviewVisual.Details.TitleTextElement.Position.Y, query.GetMilestoneTitleTop(review, true));
        }
    }
}
