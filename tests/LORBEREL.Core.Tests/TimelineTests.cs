/*
 * Tests for the timeline layout. Each test builds a small 2024 document with the library's
 * builders, lays it out on a 960 by 540 canvas, and then reads positions back from the visual
 * tree. The checks cover how the panels stack around the timeband, where connector lines are cut,
 * what GeometryQuery reports, how vertical negotiation shifts the whole timeline, and the segment
 * splitting and clipping helpers. Build creates the tree and LayOut measures and arranges it. The
 * helpers X, Pieces and Span turn that geometry into numbers and "top-bottom" strings that the
 * asserts can compare.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Core.AutomaticLayout;
using LORBEREL.Core.BuildersV2;
using LORBEREL.Core.Impa.ScaleTransformation;
using LORBEREL.Core.Impa.ScaleTransformation.Implementation.General;
using LORBEREL.Core.Visuals;
using LORBEREL.Example;
using Xunit;
using Task = LORBEREL.Common.Dom.Task;

namespace LORBEREL.Core.Tests
{
    /// <summary>
    /// The facts share only the static Scale and Today; every test calls LayOut or Build itself, so
    /// no laid-out geometry carries from one test to the next.
    /// </summary>
    public class TimelineTests
    {
        /// <summary>
        /// Every panel and the X helper use this one instance, so a date maps to the same offset
        /// wherever it is drawn.
        /// </summary>
        private static readonly LinearScaleTransformation Scale = new LinearScaleTransformation(
            new DateTimeRange { Start = new DateTime(2024, 1, 1), End = new DateTime(2025, 1, 1) });

        /// <summary>
        /// Rollout starts on this date, so its left line ends at the today text, and the
        /// elapsed-time gradient must end at this date's x.
        /// </summary>
        private static readonly DateTime Today = new DateTime(2024, 6, 14);

        /// <summary>
        /// Shorthand for a 2024 date: D(9, 1) is 1 September 2024.
        /// </summary>
        private static DateTime D(int month, int day) => new DateTime(2024, month, day);

        /// <summary>
        /// Builds a milestone; Build picks the top or bottom panel from the below flag.
        /// </summary>
        private static Milestone M(string title, DateTime date, bool below = false, bool pole = false)
        {
            var milestone = new Milestone { Title = title, Date = date, HasPole = pole };
            milestone.Style.IsBelowTimeband = below;
            if (pole)
            {
                // A pole milestone also gets the Connector shape, and the tests expect its line to
                // run between the band and its marker.
                milestone.Style.Shape = MilestoneShapes.Connector;
            }

            return milestone;
        }

        /// <summary>
        /// Builds a task; a group name lets tasks share a row, which the panel test checks for
        /// Alpha and Beta.
        /// </summary>
        private static Task T(string title, DateTime start, DateTime end, bool below = false, string group = null)
        {
            var task = new Task { Title = title, StartDate = start, EndDate = end, GroupName = group };
            task.Style.IsBelowTimeband = below;
            // Both date labels go below the bar, so the bar's BelowSlot holds them; the connector
            // test uses Design's BelowSlot bottom as a cut edge.
            task.Style.StartDatePosition = task.Style.EndDatePosition = TaskElementPositions.Below;
            return task;
        }

        /// <summary>
        /// Keeps the source items next to the laid-out timeline, so tests can find each visual by
        /// the item's Id.
        /// </summary>
        private sealed class Doc
        {
            public TimelineVisual Timeline;
            public Milestone Kickoff, Sprint, Pilot, Audit, Release, Review, Demo;
            public Task Design, Build, Beta, Rollout;
            public MilestonesClusterVisual Cluster;
        }

        /// <summary>
        /// A small document on a 2024 scale: top milestones (one flag with a pole, one cluster),
        /// bottom milestones (one with a pole), tasks above (a grouped pair, one with a milestone
        /// on it) and below the band (one starting today), gridlines, a swimlane below and the
        /// elapsed-time gradient, built with the library's builders.
        /// </summary>
        private static Doc Build(double bandY)
        {
            var doc = new Doc();
            // Every builder below takes these parameters, which are made from the shared Scale.
            var parameters = CallerParts.CreateBuilderParameters(Scale);
            var swimlane = new Swimlane { Title = "Ops" };
            swimlane.Tasks.Add(new SwimlaneTask { TaskDefinition = T("Support", D(9, 1), D(12, 1)) });
            // Its bar is the lowest box, so band negotiation must count shapes.
            swimlane.Tasks[0].TaskDefinition.Style.StartDatePosition = swimlane.Tasks[0].TaskDefinition.Style.EndDatePosition = TaskElementPositions.Hidden;
            var document = new TimelineDocument { Today = Today };
            document.Swimlanes.Add(swimlane);
            var timeline = new TimelineVisual(new ConnectorLayoutParameters()) { DataContext = document, ElapsedTimeGradient = new ShapeVisual() };
            var operations = new MonthScaleOperations();
            // The scale factory covers the same date range as Scale, and text is measured through
            // CallerParts.
            var hints = new LayoutHints { ScaleTransformationFactory = new ScaleTransformationFactory(Scale.DateRange), ExternalMeasureFunction = CallerParts.MeasureText };
            timeline.Timeband = new TimebandVisualBuilder(hints, operations, operations, operations).CreateVisual(document, parameters);
            // The negotiation theory varies this y to push one side of the timeline off the
            // canvas.
            timeline.Timeband.Position = new Point(0, bandY);
            // All four panel pairs get the same Scale, so a date gets one x in every panel.
            timeline.TopMilestonePanel.ScaleTransformation = timeline.BottomMilestonePanel.ScaleTransformation = Scale;
            timeline.TopTaskPanel.ScaleTransformation = timeline.BottomTaskPanel.ScaleTransformation = Scale;
            timeline.TopSwimlanesPanel.ScaleTransformation = timeline.BottomSwimlanesPanel.ScaleTransformation = Scale;
            timeline.TopGridlinesPanel.ScaleTransformation = timeline.BottomGridlinesPanel.ScaleTransformation = Scale;

            var milestoneBuilder = new MilestoneVisualBuilder();
            doc.Kickoff = M("Kickoff", D(2, 1));
            doc.Kickoff.Style.Spacing = 1;
            // Sprint is four days after Kickoff, so their labels collide; the panel test expects
            // Sprint's label stacked above Kickoff's, with a line down to Sprint's marker.
            doc.Sprint = M("Sprint", D(2, 5));
            doc.Pilot = M("Pilot", D(4, 20), pole: true);
            doc.Audit = M("Audit", D(8, 1), below: true);
            doc.Release = M("Release", D(11, 15), below: true, pole: true);
            // The order of adding matters: Kickoff becomes Items[0], Sprint Items[1] and Pilot
            // Items[2] of the top panel, and the panel test indexes Items this way.
            foreach (var milestone in new[] { doc.Kickoff, doc.Sprint, doc.Pilot, doc.Audit, doc.Release })
            {
                var panel = milestone.IsBelowTimeband ? timeline.BottomMilestonePanel : timeline.TopMilestonePanel;
                panel.AddItem(milestoneBuilder.CreateVisual(milestone, parameters));
            }

            // Two October milestones added as one cluster instead of as items; the cluster's date
            // labels cut Beta's left line in the connector test.
            doc.Cluster = Cluster(M("Beta 1", D(10, 1)), M("Beta 2", D(10, 20)));
            timeline.TopMilestonePanel.AddCluster(doc.Cluster);

            // Build runs from March to July and Design from January to March, so Design's bar and
            // labels sit between Build's left line and the band.
            doc.Build = T("Build", D(3, 1), D(7, 31));
            doc.Design = T("Design", D(1, 15), D(3, 31));
            doc.Beta = T("Beta", D(11, 1), D(11, 30), group: "Releases");
            doc.Rollout = T("Rollout", Today, D(8, 31), below: true);
            // Review and Demo are tied to Build by Id and are three days apart, so Demo's label is
            // raised above Review's on Build's bar.
            doc.Review = M("Review", D(5, 15));
            doc.Review.RelatedTaskId = doc.Build.Id;
            doc.Demo = M("Demo", D(5, 18));
            doc.Demo.RelatedTaskId = doc.Build.Id;
            // Build, Design, Alpha and Beta go to the top panel in this order, so Alpha is
            // Items[2] and Beta Items[3]; Rollout is the only bottom task,
            // BottomTaskPanel.Items[0]. Alpha is created inline and is not stored in Doc.
            foreach (var task in new[] { doc.Build, doc.Design, T("Alpha", D(9, 1), D(9, 30), group: "Releases"), doc.Beta, doc.Rollout })
            {
                // Only Build gets related milestones; the tests cast its visual to
                // TaskVisualExtended to reach them.
                var builder = new TaskVisual.Builder { RelatedItems = task == doc.Build ? new List<Milestone> { doc.Review, doc.Demo } : null };
                var panel = task.Style.IsBelowTimeband ? timeline.BottomTaskPanel : timeline.TopTaskPanel;
                panel.AddItem(builder.CreateVisual(task, parameters));
            }

            foreach (var panel in new[] { timeline.TopGridlinesPanel, timeline.BottomGridlinesPanel })
            {
                // Gridlines on 1 April, 1 July and 1 October in both panels, so index 2 of each
                // panel is the October line.
                new GridlinesPanelBuilder().CreateVisual(new List<DateTime> { D(4, 1), D(7, 1), D(10, 1) }, new Common.Dom.Styles.GridlinePanelStyle(), VisualGridlineElementPart.Gridline).ForEach(panel.AddItem);
            }

            // The swimlane is added below the band only; its Support bar spans September to
            // December.
            timeline.BottomSwimlanesPanel.AddItem(new SwimlaneVisual.Builder(swimlane, parameters).CreateVisual());

            doc.Timeline = timeline;
            return doc;
        }

        private static MilestonesClusterVisual Cluster(params Milestone[] members)
        {
            // The cluster gets a fresh Guid, and its members become the DataContext. Each member
            // gets a detail with its title and an invariant short date at font size 10. The marker
            // is capped at 10 by 10, and the connector test centres each member's tick on it.
            return new MilestonesClusterVisual
            {
                Id = Guid.NewGuid(),
                DataContext = members.ToList(),
                ConnectorColor = new Color(0, 0, 0),
                ConnectorThickness = ConnectorThickness.Hairline,
                Details = new ClusteredMilestoneDetails(members.Select(m => new MilestoneDetailsVisual
                {
                    DataContext = m,
                    TitleTextElement = new TextVisual { Text = m.Title, FontSize = 10 },
                    DateTextElement = new TextVisual { Text = m.Date.ToString("d", CultureInfo.InvariantCulture), FontSize = 10 }
                }).ToList()),
                Marker = new ShapeVisual { MaxWidth = 10, MaxHeight = 10 }
            };
        }

        /// <summary>
        /// The default band y of 270 is the middle of the 540 canvas. ApplyMeasure runs before
        /// Measure and Arrange, and all three use the same 960 by 540 size.
        /// </summary>
        private static Doc LayOut(double bandY = 270)
        {
            var doc = Build(bandY);
            CallerParts.ApplyMeasure(doc.Timeline);
            doc.Timeline.Measure(new Size(960, 540));
            doc.Timeline.Arrange(new Size(960, 540));
            return doc;
        }

        /// <summary>
        /// Absolute x of a date: the scale container's left edge plus the date's offset along the
        /// container's width.
        /// </summary>
        private static double X(ShapeVisual scale, DateTime date) => scale.Position.X + Scale.DateToSegmentPosition(date, scale.Size.Width);

        /// <summary>
        /// The visible pieces of the panel's connector whose segments carry the given name.
        /// </summary>
        private static List<Segment> Pieces(ConnectorsPanel panel, Guid id, VisualTimelineElementType type, Enum part)
        {
            // Single fails unless exactly one connector in the panel has a visible segment whose
            // name starts with the generated name; that connector's visible segments are all
            // returned.
            var name = VisualsIdGenerator.GenerateUniqueId(id, type, part);
            return panel.Single(c => c.VisibleSegments.Any(segment => segment.Name.StartsWith(name))).VisibleSegments;
        }

        /// <summary>
        /// Vertical pieces as "top-bottom" spans.
        /// </summary>
        private static string Span(List<Segment> pieces) => Span(pieces.SelectMany(s => new[] { s.Top, s.Top + s.Height }).ToArray());

        /// <summary>
        /// Pairs the values in order; for example {0, 10, 30, 60.5} gives "0-10,30-60.5". With an
        /// odd count the last value is dropped by the integer division.
        /// </summary>
        private static string Span(params double[] ends) =>
            string.Join(",", Enumerable.Range(0, ends.Length / 2).Select(i => FormattableString.Invariant($"{ends[2 * i]:0.###}-{ends[2 * i + 1]:0.###}")));

        [Fact]
        public void PanelsStackAroundTheBand()
        {
            // Each check below compares edges after layout; the margins of adjoining panels add up
            // across each gap.
            var t = LayOut().Timeline;
            var scale = t.Timeband.ScaleContainer;

            // The top milestone panel ends above the scale by the scale's top margin plus the
            // panel's own bottom margin.
            Assert.Equal(scale.Position.Y - scale.Margin.Top - t.TopMilestonePanel.Margin.Bottom, t.TopMilestonePanel.Bottom, 6);
            Assert.Equal(scale.Bottom + scale.Margin.Bottom + t.BottomMilestonePanel.Margin.Top, t.BottomMilestonePanel.Position.Y, 6);
            Assert.Equal(t.TopMilestonePanel.Position.Y - t.TopMilestonePanel.Margin.Top, t.TopTaskPanel.Bottom, 6);
            Assert.Equal(t.BottomMilestonePanel.Bottom, t.BottomTaskPanel.Position.Y, 6);
            Assert.Equal(t.BottomTaskPanel.Bottom, t.BottomSwimlanesPanel.Position.Y, 6);
            // Items[1] is Sprint and Items[0] is Kickoff, so Sprint's date must end above
            // Kickoff's title.
            Assert.True(t.TopMilestonePanel.Items[1].Details.DateTextElement.Bottom <= t.TopMilestonePanel.Items[0].Details.TitleTextElement.Position.Y, "nearby labels are stacked");

            // One date has one x in every panel; the grouped pair shares a row.
            var tasks = t.TopTaskPanel.Items;
            // Walks from the swimlane panel down to the visual of the Support bar.
            var support = t.BottomSwimlanesPanel.Items[0].ItemsPanel.Items[0].Items[0].Task.LegacyTask;
            Assert.Equal(X(scale, D(9, 1)), tasks[2].Marker.Position.X, 6);
            Assert.Equal(X(scale, D(9, 1)), support.Marker.Position.X, 6);
            // Alpha and Beta are both in the Releases group, so their bars share a y.
            Assert.Equal(tasks[2].Marker.Position.Y, tasks[3].Marker.Position.Y, 6);

            // Gridlines span from the top lanes to the scale and from the scale to the bottom lanes.
            Assert.Equal(t.TopSwimlanesPanel.Position.Y, t.TopGridlinesPanel[0].StartPoint.Y, 6);
            Assert.Equal(scale.Position.Y, t.TopGridlinesPanel[0].EndPoint.Y, 6);
            Assert.Equal(scale.Bottom, t.BottomGridlinesPanel[2].StartPoint.Y, 6);
            Assert.Equal(t.BottomSwimlanesPanel.Bottom, t.BottomGridlinesPanel[2].EndPoint.Y, 6);
            Assert.Equal(X(scale, D(10, 1)), t.BottomGridlinesPanel[2].StartPoint.X, 6);

            // The elapsed-time gradient reaches from the scale up to the top tasks.
            Assert.Equal(t.TopTaskPanel.Position.Y, t.ElapsedTimeGradient.Position.Y, 6);
            Assert.Equal(scale.Position.Y, t.ElapsedTimeGradient.Bottom, 6);
            Assert.Equal(X(scale, Today), t.ElapsedTimeGradient.Right, 6);
        }

        [Fact]
        public void ConnectorsRunToTheBandAndAreCutWhereTheyCrossOtherElements()
        {
            var doc = LayOut();
            var t = doc.Timeline;
            var scale = t.Timeband.ScaleContainer;
            var top = t.TopConnectorsPanel;
            var bottom = t.BottomConnectorsPanel;
            // Local helpers that turn a task's or milestone's named connector into a "top-bottom"
            // span string.
            TaskVisual Task(Task task) => t.GetTaskVisualById(task.Id);
            string TaskLine(ConnectorsPanel panel, Task task, VisualTaskElementPart part) => Span(Pieces(panel, task.Id, VisualTimelineElementType.Task, part));
            string MilestoneLine(ConnectorsPanel panel, Milestone milestone) => Span(Pieces(panel, milestone.Id, VisualTimelineElementType.Milestone, VisualMilestoneElementPart.Connector));
            // Vertical centre of a visual, where the lines of raised labels meet the marker.
            double Middle(Visual visual) => visual.Position.Y + visual.Size.Height / 2;
            const VisualTaskElementPart left = VisualTaskElementPart.LeftLineVerticalConnector;

            // Task lines run from the bar to the band, cut under another task's bar and labels and
            // under the cluster's labels; below the band they stop at the today text.
            var build = Task(doc.Build).Marker;
            var design = Task(doc.Design);
            // Build's left line has two pieces: from its bar down to Design's bar, then from below
            // Design's date labels down to the scale.
            Assert.Equal(Span(build.Bottom, design.Marker.Position.Y, design.BelowSlot.Bottom, scale.Position.Y), TaskLine(top, doc.Build, left));
            // The right line, at 31 July, crosses nothing and runs whole from the bar to the
            // scale.
            Assert.Equal(Span(build.Bottom, scale.Position.Y), TaskLine(top, doc.Build, VisualTaskElementPart.RightLineVerticalConnector));
            var dates = doc.Cluster.Details.MilestonesList.Select(m => m.DateTextElement).ToList();
            // Beta's left line is cut twice, once around each cluster date text.
            Assert.Equal(Span(Task(doc.Beta).Marker.Bottom, dates[0].Position.Y, dates[0].Bottom, dates[1].Position.Y, dates[1].Bottom, scale.Position.Y), TaskLine(top, doc.Beta, left));
            // Rollout starts on Today, so below the band its left line starts under the today
            // text, while its right line starts at the scale's bottom.
            Assert.Equal(Span(t.Timeband.TodayTextElement.Bottom, Task(doc.Rollout).Marker.Position.Y), TaskLine(bottom, doc.Rollout, left));
            Assert.Equal(Span(scale.Bottom, Task(doc.Rollout).Marker.Position.Y), TaskLine(bottom, doc.Rollout, VisualTaskElementPart.RightLineVerticalConnector));

            // Poles run between the band and their markers; a raised label (on the band or on a
            // task) gets a line to its marker, cut by the label below, whose 1 px piece is dropped.
            Assert.Equal(Span(t.TopMilestonePanel[doc.Pilot.Id].Marker.Position.Y, scale.Position.Y), MilestoneLine(top, doc.Pilot));
            Assert.Equal(Span(scale.Bottom, t.BottomMilestonePanel[doc.Release.Id].Marker.Bottom), MilestoneLine(bottom, doc.Release));
            // Sprint's line starts under Kickoff's date text, which is its raised label's lowest
            // edge, and ends at the middle of Sprint's marker.
            Assert.Equal(Span(t.TopMilestonePanel[doc.Kickoff.Id].Details.DateTextElement.Bottom, Middle(t.TopMilestonePanel[doc.Sprint.Id].Marker)), MilestoneLine(top, doc.Sprint));
            var onTask = ((TaskVisualExtended)Task(doc.Build)).TopRelatedMilestonesPanel.Items;
            var review = onTask.Single(m => m.DataContext == doc.Review).Details;
            var demo = onTask.Single(m => m.DataContext == doc.Demo).Marker;
            // On Build's bar, Demo's line starts under Review's title, skips Review's date text
            // and ends at the middle of Demo's marker.
            Assert.Equal(Span(review.TitleTextElement.Bottom, review.DateTextElement.Position.Y, review.DateTextElement.Bottom, Middle(demo)), MilestoneLine(top, doc.Demo));

            // A cluster gets one line from its first title to its marker and a tick per member.
            var cluster = doc.Cluster;
            // The cluster line runs from the middle of the first member's title to the top of the
            // shared marker.
            Assert.Equal(Span(Middle(cluster.Details.MilestonesList[0].TitleTextElement), cluster.Marker.Position.Y), Span(Pieces(top, cluster.Id, VisualTimelineElementType.Connector, VisualClusterElementPart.Connector)));
            foreach (var member in cluster.DataContext)
            {
                var tick = Pieces(top, member.Id, VisualTimelineElementType.Milestone, VisualClusterElementPart.Connector).Single();
                // Each member's tick starts at the marker's horizontal centre and is 5 wide.
                Assert.Equal(cluster.Marker.Position.X + cluster.Marker.Size.Width / 2, tick.Left, 6);
                Assert.Equal(5, tick.Width, 6);
            }

            // Poles keep their weight, other lines take the milestone weight; no piece is shorter
            // than the minimum and the pieces of each line are numbered.
            var connectors = top.Concat(bottom).ToList();
            // Flag connectors have weight 1; every other connector uses the milestone thickness
            // value.
            Assert.All(connectors, c => Assert.Equal(c.IsFlagConnector ? 1 : ConnectorThickness.Milestone.ConnectorThicknessToValue(), c.LineWeight));
            // Only non-flag connectors must have pieces at least 2 long.
            Assert.All(connectors.Where(c => !c.IsFlagConnector).SelectMany(c => c.VisibleSegments), s => Assert.True(s.Length >= 2));
            // Piece names end with a 1-based index in the order of VisibleSegments.
            Assert.All(connectors, c => Assert.All(c.VisibleSegments, (s, i) => Assert.EndsWith((i + 1).ToString(), s.Name)));
        }

        [Fact]
        public void GeometryQueryAnswersFromTheLaidOutTimeline()
        {
            var doc = LayOut();
            var t = doc.Timeline;
            // The query reads the timeline as it was arranged, so each answer must equal the
            // laid-out visual.
            var query = new GeometryQuery(t);

            var kickoff = t.TopMilestonePanel[doc.Kickoff.Id].Details.TitleTextElement;
            // The flag false looks in the panels; the Review query below uses true to look among
            // the milestones on Build's bar.
            Assert.Equal(kickoff.Position.Y, query.GetMilestoneTitleTop(doc.Kickoff, false));
            Assert.Equal(kickoff.DesiredWidth, query.GetMilestoneTitleWidth(doc.Kickoff, false));
            Assert.Equal(t.TopMilestonePanel[doc.Pilot.Id].Marker.Position.Y, query.GetFlagMilestoneMarkerTop(doc.Pilot, false));
            Assert.Same(t.BottomMilestonePanel[doc.Audit.Id], query.GetMilestoneVisual<MilestoneVisual>(doc.Audit, false));
            var review = ((TaskVisualExtended)t.GetTaskVisualById(doc.Build.Id)).TopRelatedMilestonesPanel.Items.Single(m => m.DataContext == doc.Review);
            Assert.Equal(review.Details.TitleTextElement.Position.Y, query.GetMilestoneTitleTop(doc.Review, true));

            Assert.Same(t.BottomTaskPanel.Items[0], query.GetTaskVisual(doc.Rollout));
            // Design's centre slot holds a single element, its title; asking for a duration gives
            // null because no such element exists.
            Assert.Equal(t.GetTaskVisualById(doc.Design.Id).CenterSlot.GetTaskElements().Single().DesiredWidth, query.GetTaskTextElementWidth(doc.Design, TaskElementType.Title));
            Assert.Null(query.GetTaskTextElementWidth(doc.Design, TaskElementType.Duration));
            Assert.Equal(t.Timeband.ScaleContainer.Bottom, query.GetTimebandBottom());

            var leaves = query.GetFlattenTimelineVisuals();
            // Flattening yields only leaves, and the today text is one of them.
            Assert.All(leaves, leaf => Assert.Empty(leaf.VisualChildren));
            Assert.Contains(t.Timeband.TodayTextElement, leaves);
        }

        /// <summary>
        /// The band at the top of the canvas pushes the top panels above it, so the timeline moves
        /// down until its highest box sits at 0; at the bottom it moves up; with room on both sides
        /// or overflow on both it stays.
        /// </summary>
        [Theory]
        [InlineData(0, 540, "top")]
        [InlineData(500, 540, "bottom")]
        [InlineData(270, 540, "none")]
        [InlineData(100, 150, "none")]
        public void NegotiationMovesTheTimelineByTheOverflowOfOneSide(double bandY, double canvasHeight, string fit)
        {
            // The four cases are: band at the top, band near the bottom, band in the middle, and a
            // 150-high canvas that overflows on both sides.
            var doc = LayOut(bandY);
            var query = new GeometryQuery(doc.Timeline);
            (double Top, double Bottom) Extent()
            {
                // The extent counts only visible text and shape boxes with a height above zero.
                var boxes = query.GetFlattenTimelineVisuals().Where(v => (v is TextVisual || v is ShapeVisual) && v.Visibility == Visibility.Visible && v.Size.Height > 0).ToList();
                return (boxes.Min(v => v.Position.Y), boxes.Max(v => v.Bottom));
            }

            var before = Extent();
            // Cluster ticks and the pieces clipped around today move with the rest.
            var pieces = doc.Timeline.TopConnectorsPanel.Concat(doc.Timeline.BottomConnectorsPanel).SelectMany(c => c.VisibleSegments).Select(s => (Piece: s, Y: s.Point1.Y)).ToList();
            new NegotiateTimebandVerticalPosition(doc.Timeline.DataContext, doc.Timeline, new Size(960, canvasHeight)).Apply();
            var after = Extent();

            var shift = after.Top - before.Top;
            // The whole timeline moves as one: top, bottom, Position.Y and every connector piece
            // all change by the same shift.
            Assert.Equal(shift, after.Bottom - before.Bottom, 6);
            Assert.Equal(shift, doc.Timeline.Position.Y, 6);
            Assert.All(pieces, p => Assert.Equal(shift, p.Piece.Point1.Y - p.Y, 6));
            if (fit == "top")
                Assert.Equal(0, after.Top, 6);
            else if (fit == "bottom")
                Assert.Equal(canvasHeight, after.Bottom, 6);
            else
                Assert.Equal(0, shift);
        }

        [Fact]
        public void NegotiationLeavesATimelineWithNothingVisibleWhereItIs()
        {
            // An empty document gives a timeline with no visible boxes.
            var timeline = new TimelineVisual(new ConnectorLayoutParameters()) { DataContext = new TimelineDocument() };

            new NegotiateTimebandVerticalPosition(timeline.DataContext, timeline, new Size(960, 540)).Apply();

            // With nothing to measure, negotiation leaves Position.Y at 0.
            Assert.Equal(0, timeline.Position.Y);
        }

        /// <summary>
        /// A milestone connector made of two lines keeps the visible pieces of both.
        /// </summary>
        [Fact]
        public void ConnectorKeepsThePiecesOfEachOfItsLines()
        {
            // Two full vertical lines, at x 10 and x 20, each spanning y 0 to 50 and each mapped
            // to an empty piece list.
            Segment Line(double x) => new Segment { Point1 = new Point(x, 0), Point2 = new Point(x, 50) };
            var connector = new ConnectorVisual { FullSegments = new Dictionary<Segment, List<Segment>> { { Line(10), new List<Segment>() }, { Line(20), new List<Segment>() } } };

            // With no other milestones nothing cuts either line, so both survive whole, in their
            // order.
            ProcessMilestoneConnectors.CalculateIntersectionWithOtherMilestones(connector, new List<MilestoneVisual>(), Guid.NewGuid());

            Assert.Equal(new double[] { 10, 20 }, connector.VisibleSegments.Select(s => s.Left));
        }

        /// <summary>
        /// A vertical segment from 0 to 100 loses the parts its covers hide; covers are sorted,
        /// may overlap, lie inside another or reach past the end, and a segment without covers
        /// stays whole.
        /// </summary>
        [Theory]
        [InlineData("", "0-100")]
        [InlineData("20-40", "0-20,40-100")]
        [InlineData("60-70,10-30", "0-10,30-60,70-100")]
        [InlineData("10-50,30-60", "0-10,60-100")]
        [InlineData("10-60,20-30", "0-10,60-100")]
        [InlineData("80-120", "0-80")]
        [InlineData("0-100", "")]
        public void SplittingCutsTheCoveredPartsOutOfASegment(string covers, string expected)
        {
            // All segments are vertical at x 5, so only the y ranges differ from case to case.
            Segment Vertical(double y1, double y2) => new Segment { Point1 = new Point(5, y1), Point2 = new Point(5, y2) };
            // Each cover "a-b" becomes a segment from a to b; an empty string gives no covers
            // because RemoveEmptyEntries drops the empty entry.
            var coverSegments = covers.Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(c => c.Split('-').Select(y => double.Parse(y, CultureInfo.InvariantCulture)).ToArray()).Select(c => Vertical(c[0], c[1])).ToList();

            // The segment is given from 100 to 0; Span reads each piece's Top and Height, so the
            // result is written top down either way. For example, covers 60-70 and 10-30 leave
            // 0-10, 30-60 and 70-100.
            var pieces = ElementsIntersection.CreateSegmentsBySplittingSegment(Vertical(100, 0), coverSegments);

            Assert.Equal(expected, Span(pieces));
            // Cutting keeps the segment's x on every piece.
            Assert.All(pieces, s => Assert.Equal(5, s.Left));
        }

        /// <summary>
        /// The part of a segment inside the box 10..30 x 10..30, clamped to the segment's own
        /// ends; a segment beside or short of the box gives none.
        /// </summary>
        [Theory]
        [InlineData(20, 0, 20, 50, "20,10 20,30")]
        [InlineData(20, 15, 20, 50, "20,15 20,30")]
        [InlineData(0, 0, 40, 40, "10,10 30,30")]
        [InlineData(0, 20, 100, 20, "10,20 30,20")]
        [InlineData(40, 0, 40, 50, null)]
        [InlineData(20, 40, 20, 60, null)]
        public void ClippingGivesThePartOfASegmentInsideABox(double x1, double y1, double x2, double y2, string expected)
        {
            // The box covers 10 to 30 on both axes.
            var box = new Rectangle(new Point(10, 10), new Size(20, 20));

            var inside = ElementsIntersection.CalculateIntersectionSegment(box, new Segment { Point1 = new Point(x1, y1), Point2 = new Point(x2, y2) });

            // A null result is compared as null; any other result is written as "x,y x,y". For
            // example, 20,15 to 20,50 gives 20,15 20,30: it is cut at the segment's own start and
            // at the box's bottom edge.
            Assert.Equal(expected, inside == null ? null : FormattableString.Invariant($"{inside.Point1.X},{inside.Point1.Y} {inside.Point2.X},{inside.Point2.Y}"));
        }
    }
}
