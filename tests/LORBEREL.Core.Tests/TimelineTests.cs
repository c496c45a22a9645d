using System;
using System.Collections.Generic;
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
using Xunit.Abstractions;
using Task = LORBEREL.Common.Dom.Task;

namespace LORBEREL.Core.Tests
{
    public class TimelineTests
    {
        private readonly ITestOutputHelper _out;
        public TimelineTests(ITestOutputHelper output) { _out = output; }

        private static readonly LinearScaleTransformation Scale = new LinearScaleTransformation(
            new DateTimeRange { Start = new DateTime(2024, 1, 1), End = new DateTime(2025, 1, 1) });

        private static readonly DateTime Today = new DateTime(2024, 6, 14);

        private static DateTime D(int month, int day) => new DateTime(2024, month, day);

        private static Milestone M(string title, DateTime date, bool below = false, bool pole = false)
        {
            var milestone = new Milestone { Title = title, Date = date, HasPole = pole };
            milestone.Style.IsBelowTimeband = below;
            if (pole)
            {
                milestone.Style.Shape = MilestoneShapes.Connector;
            }

            return milestone;
        }

        private static Task T(string title, DateTime start, DateTime end, bool below = false, string group = null)
        {
            var task = new Task { Title = title, StartDate = start, EndDate = end, GroupName = group };
            task.Style.IsBelowTimeband = below;
            return task;
        }

        private sealed class Doc
        {
            public TimelineVisual Timeline;
            public Milestone Kickoff, Pilot, Audit, Release, Review;
            public Task Design, Build, Alpha, Beta, Rollout;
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
            var parameters = CallerParts.CreateBuilderParameters(Scale);
            var swimlane = new Swimlane { Title = "Ops" };
            swimlane.Tasks.Add(new SwimlaneTask { TaskDefinition = T("Support", D(9, 1), D(12, 1)) });
            var document = new TimelineDocument { Today = Today };
            document.Swimlanes.Add(swimlane);
            var timeline = new TimelineVisual(new ConnectorLayoutParameters()) { DataContext = document, ElapsedTimeGradient = new ShapeVisual() };
            var operations = new MonthScaleOperations();
            var hints = new LayoutHints { ScaleTransformationFactory = new ScaleTransformationFactory(Scale.DateRange), ExternalMeasureFunction = CallerParts.MeasureText };
            timeline.Timeband = new TimebandVisualBuilder(hints, operations, operations, operations).CreateVisual(document, parameters);
            timeline.Timeband.Position = new Point(0, bandY);
            timeline.TopMilestonePanel.ScaleTransformation = timeline.BottomMilestonePanel.ScaleTransformation = Scale;
            timeline.TopTaskPanel.ScaleTransformation = timeline.BottomTaskPanel.ScaleTransformation = Scale;
            timeline.TopSwimlanesPanel.ScaleTransformation = timeline.BottomSwimlanesPanel.ScaleTransformation = Scale;
            timeline.TopGridlinesPanel.ScaleTransformation = timeline.BottomGridlinesPanel.ScaleTransformation = Scale;

            var milestoneBuilder = new MilestoneVisualBuilder();
            doc.Kickoff = M("Kickoff", D(2, 1));
            doc.Pilot = M("Pilot", D(4, 20), pole: true);
            doc.Audit = M("Audit", D(8, 1), below: true);
            doc.Release = M("Release", D(11, 15), below: true, pole: true);
            foreach (var milestone in new[] { doc.Kickoff, M("Sprint", D(2, 5)), doc.Pilot, doc.Audit, doc.Release })
            {
                var panel = milestone.IsBelowTimeband ? timeline.BottomMilestonePanel : timeline.TopMilestonePanel;
                panel.AddItem(milestoneBuilder.CreateVisual(milestone, parameters));
            }

            doc.Cluster = Cluster(M("Beta 1", D(10, 1)), M("Beta 2", D(10, 20)));
            timeline.TopMilestonePanel.AddCluster(doc.Cluster);

            doc.Build = T("Build", D(3, 1), D(7, 31));
            doc.Design = T("Design", D(1, 15), D(3, 31));
            doc.Alpha = T("Alpha", D(9, 1), D(9, 30), group: "Releases");
            doc.Beta = T("Beta", D(11, 1), D(11, 30), group: "Releases");
            doc.Rollout = T("Rollout", Today, D(8, 31), below: true);
            doc.Review = M("Review", D(5, 15));
            doc.Review.RelatedTaskId = doc.Build.Id;
            doc.Review.HasPole = true;
            foreach (var task in new[] { doc.Build, doc.Design, doc.Alpha, doc.Beta, doc.Rollout })
            {
                var builder = new TaskVisual.Builder { RelatedItems = task == doc.Build ? new List<Milestone> { doc.Review } : null };
                var panel = task.Style.IsBelowTimeband ? timeline.BottomTaskPanel : timeline.TopTaskPanel;
                panel.AddItem(builder.CreateVisual(task, parameters));
            }

            var gridlines = new GridlinesPanelBuilder();
            var dates = new List<DateTime> { D(4, 1), D(7, 1), D(10, 1) };
            gridlines.CreateVisual(dates, new Common.Dom.Styles.GridlinePanelStyle(), VisualGridlineElementPart.Gridline).ForEach(timeline.TopGridlinesPanel.AddItem);
            gridlines.CreateVisual(dates, new Common.Dom.Styles.GridlinePanelStyle(), VisualGridlineElementPart.Gridline).ForEach(timeline.BottomGridlinesPanel.AddItem);
            timeline.BottomSwimlanesPanel.AddItem(new SwimlaneVisual.Builder(swimlane, parameters).CreateVisual());

            doc.Timeline = timeline;
            return doc;
        }

        private static MilestonesClusterVisual Cluster(params Milestone[] members)
        {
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
                    DateTextElement = new TextVisual { Text = m.Date.ToString("MM/dd/yyyy"), FontSize = 10 }
                }).ToList()),
                Marker = new ShapeVisual { MaxWidth = 10, MaxHeight = 10 }
            };
        }

        private static Doc LayOut(double bandY = 270)
        {
            var doc = Build(bandY);
            CallerParts.ApplyMeasure(doc.Timeline);
            doc.Timeline.Measure(new Size(960, 540));
            doc.Timeline.Arrange(new Size(960, 540));
            return doc;
        }

        [Fact]
        public void ZDump()
        {
            var doc = LayOut();
            Dump(doc.Timeline, 0);
        }

        private void Dump(Visual v, int depth)
        {
            _out.WriteLine($"{new string(' ', depth * 2)}{v.GetType().Name} {v.Name} vis={v.Visibility} pos=({v.Position.X:0.#},{v.Position.Y:0.#}) size=({v.Size.Width:0.#},{v.Size.Height:0.#}) {(v as TextVisual)?.Text} {(v is Segment s ? s.ToString() : "")} {(v is ConnectorVisual c ? "lw=" + c.LineWeight + " flag=" + c.IsFlagConnector + " n=" + c.VisibleSegments.Count : "")}");
            if (v is ConnectorVisual cv) { foreach (var seg in cv.VisibleSegments) _out.WriteLine(new string(' ', depth * 2 + 4) + seg.Name + " " + seg); return; }
            foreach (var child in v.VisualChildren) Dump(child, depth + 1);
        }
    }
}
