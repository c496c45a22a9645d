/*
 * Builds a fixed sample timeline, turns its tasks, milestones, swimlane and gridlines into visuals
 * with the library builders, and places them in the top and bottom panels of one TimelineVisual.
 * The panels left empty are collapsed. The timeline is then measured and arranged on one canvas,
 * and the band's vertical position is negotiated. PrintingDriver then writes one line per visible
 * leaf, and Main asks a GeometryQuery for a few positions. Layout has to finish all of these steps
 * before either reader runs, because both read the placed positions and sizes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Common.Dom.Styles;
using LORBEREL.Core;
using LORBEREL.Core.AutomaticLayout;
using LORBEREL.Core.BuildersV2;
using LORBEREL.Core.Impa.ScaleTransformation;
using LORBEREL.Core.Impa.ScaleTransformation.Implementation.General;
using LORBEREL.Core.Visuals;
using LORBEREL.Drivers;

namespace LORBEREL.Example
{
    /// <summary>
    /// The example's entry point: builds a small document, lays it out on a 960 x 540 canvas and
    /// prints every placed visual, then a few geometry answers.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Used as the size for measuring, for arranging and for the band negotiation, so all three
        /// steps work against the same area.
        /// </summary>
        public static readonly Size Canvas = new Size(960, 540);

        public static void Main()
        {
            var document = new ExampleDocument();
            // Layout returns a timeline that is already measured, arranged and band-negotiated;
            // the printing and the queries below rely on that.
            var timeline = document.Layout();

            // The visuals are printed through the Render overrides of PrintingDriver below.
            new PrintingDriver(timeline).Render();

            var query = new GeometryQuery(timeline);
            Console.WriteLine();
            Console.WriteLine($"band bottom: {F(query.GetTimebandBottom())}");
            Console.WriteLine($"'{document.Beta.Title}' title top: {F(query.GetMilestoneTitleTop(document.Beta, false))}, width: {F(query.GetMilestoneTitleWidth(document.Beta, false))}");
            Console.WriteLine($"'{document.Kickoff.Title}' flag marker top: {F(query.GetFlagMilestoneMarkerTop(document.Kickoff, false))}");
            // The width query returns a nullable value; the ?? prints 0 when it gives no width for
            // the title.
            Console.WriteLine($"'{document.Design.Title}' title width: {F(query.GetTaskTextElementWidth(document.Design, TaskElementType.Title) ?? 0)}");
            Console.WriteLine($"placed leaves: {query.GetFlattenTimelineVisuals().Count}");
        }

        /// <summary>
        /// Formats a value with at most one decimal and the invariant culture, so the output does
        /// not depend on the machine's locale: 12.34 gives "12.3" and 40.0 gives "40".
        /// </summary>
        internal static string F(double value) => value.ToString("0.#", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The caller's document: tasks above and below the band (a grouped pair, one with milestones
    /// on it), milestones above and below (a flag with a pole, a cluster), one swimlane, gridlines
    /// and a today inside the range.
    /// </summary>
    public class ExampleDocument
    {
        /// <summary>
        /// All helper-made dates fall in 2026, and so does the swimlane milestone on 20 December,
        /// so every item lies inside this range. End is the first instant of 2027.
        /// </summary>
        public readonly DateTimeRange Range = new DateTimeRange { Start = new DateTime(2026, 1, 1), End = new DateTime(2027, 1, 1) };
        /// <summary>
        /// Today sits mid-range, so the band's today marker and elapsed time fall inside the scale.
        /// </summary>
        public readonly TimelineDocument Document = new TimelineDocument { Today = new DateTime(2026, 6, 15) };
        /// <summary>
        /// Task(title, start month, start day, end month, end day) always uses the year 2026; for
        /// example, Design runs from 1 February to 15 April.
        /// </summary>
        public readonly Task Design = Task("Design", 2, 1, 4, 15);
        public readonly Task BuildA = Task("Build A", 5, 1, 7, 15);
        public readonly Task BuildB = Task("Build B", 8, 1, 9, 30);
        public readonly Task Rollout = Task("Rollout", 9, 1, 11, 30);
        public readonly Milestone Kickoff = Milestone("Kickoff", 1, 20);
        public readonly Milestone Beta = Milestone("Beta", 7, 1);
        public readonly Milestone Launch = Milestone("Launch", 12, 1);
        /// <summary>
        /// Both audits are moved below the band in the constructor, and Layout turns them into one
        /// cluster rather than two separate milestones.
        /// </summary>
        public readonly List<Milestone> Audits = new List<Milestone> { Milestone("Audit 1", 10, 1), Milestone("Audit 2", 10, 12) };
        /// <summary>
        /// The constructor attaches these to Design through RelatedTaskId, and Layout passes them
        /// as the related items of Design's visual.
        /// </summary>
        public readonly List<Milestone> OnDesign = new List<Milestone> { Milestone("Spec", 3, 1), Milestone("Sign-off", 4, 1) };

        public ExampleDocument()
        {
            // A shared non-empty group name puts both tasks on one row. BuildA ends on 15 July and
            // BuildB starts on 1 August, so the two bars do not overlap on that row.
            BuildA.GroupName = BuildB.GroupName = "Build";
            Design.PercentageComplete = 100;
            BuildA.PercentageComplete = 40;
            // The chained assignment gives both tasks the Center position; every other task keeps
            // the default Hidden, so only these two show a percentage.
            Design.Style.PercentageCompletedPosition = BuildA.Style.PercentageCompletedPosition = TaskElementPositions.Center;
            Rollout.Style.IsBelowTimeband = true;
            // Connector maps to ShapeTypes.Flag through AsMilestoneShapeType, which makes this
            // milestone a flag whose pole and right-flag flags are set next.
            Kickoff.Style.Shape = MilestoneShapes.Connector;
            Kickoff.HasPole = Kickoff.IsRightFlag = true;
            Launch.Style.IsBelowTimeband = true;
            // Layout adds Launch and the audits to the bottom milestone panel directly; these
            // flags mark them as below the band in the data as well.
            Audits.ForEach(m => m.Style.IsBelowTimeband = true);
            OnDesign.ForEach(m => m.RelatedTaskId = Design.Id);
            // Only Sign-off goes below Design; Spec keeps the default Top position.
            OnDesign[1].Style.PositionOnTask = MilestoneOnTaskPosition.Below;
            // Support is placed only in the swimlane; it is not one of the four tasks that
            // Layout's loop adds to the task panels.
            var support = Task("Support", 10, 1, 12, 15);
            // The task has Index 0 and the milestone Index 1, and neither has a group id, so each
            // gets its own row with the task's row first.
            Document.Swimlanes.Add(new Swimlane
            {
                Title = "Operations",
                Tasks = { new SwimlaneTask { TaskDefinition = support, Index = 0 } },
                Milestones = { new SwimlaneMilestone { Title = "Handover", DateTime = new DateTime(2026, 12, 20), Index = 1 } }
            });
        }

        /// <summary>
        /// Builds every visual with the library's builders, measures and arranges the timeline on
        /// the canvas and moves the band where the content fits.
        /// </summary>
        public TimelineVisual Layout()
        {
            // This single scale object goes to the builders and to every panel, so all of them
            // convert dates to x positions the same way.
            IScaleTransformation scale = new LinearScaleTransformation(Range);
            var parameters = CallerParts.CreateBuilderParameters(scale);
            var operations = new MonthScaleOperations();
            var hints = new LayoutHints { ScaleTransformationFactory = new ScaleTransformationFactory(Range), ExternalMeasureFunction = CallerParts.MeasureText };

            var timeline = new TimelineVisual(parameters.ConnectorLayoutParameters) { DataContext = Document, AutoPositionTodayMarker = true };
            // One MonthScaleOperations object fills all three operation parameters, since it
            // implements the timescale, scale marking and formatter interfaces.
            timeline.Timeband = new TimebandVisualBuilder(hints, operations, operations, operations).CreateVisual(Document, parameters);
            foreach (var panel in new PanelBase<MilestoneVisual>[] { timeline.TopMilestonePanel, timeline.BottomMilestonePanel })
                panel.ScaleTransformation = scale;
            foreach (var panel in new[] { timeline.TopTaskPanel, timeline.BottomTaskPanel })
                panel.ScaleTransformation = scale;
            foreach (var panel in new[] { timeline.TopSwimlanesPanel, timeline.BottomSwimlanesPanel })
                panel.ScaleTransformation = scale;
            foreach (var panel in new[] { timeline.TopGridlinesPanel, timeline.BottomGridlinesPanel })
                panel.ScaleTransformation = scale;

            // Kickoff and Beta go in the top panel and Launch in the bottom one; the audits are
            // added as a cluster instead of as plain items.
            var milestoneBuilder = new MilestoneVisualBuilder();
            timeline.TopMilestonePanel.AddItem(milestoneBuilder.CreateVisual(Kickoff, parameters));
            timeline.TopMilestonePanel.AddItem(milestoneBuilder.CreateVisual(Beta, parameters));
            timeline.BottomMilestonePanel.AddItem(milestoneBuilder.CreateVisual(Launch, parameters));
            timeline.BottomMilestonePanel.AddCluster(Cluster(Audits, milestoneBuilder, parameters));

            // The panel is chosen from each task's IsBelowTimeband flag, so of these four only
            // Rollout lands in the bottom panel.
            foreach (var task in new[] { Design, BuildA, BuildB, Rollout })
            {
                // Only Design gets related items (its two on-task milestones); the other tasks
                // pass null.
                var visual = new TaskVisual.Builder { RelatedItems = task == Design ? OnDesign : null }.CreateVisual(task, parameters);
                (task.Style.IsBelowTimeband ? timeline.BottomTaskPanel : timeline.TopTaskPanel).AddItem(visual);
            }

            timeline.BottomSwimlanesPanel.AddItem(new SwimlaneVisual.Builder(Document.Swimlanes[0], parameters).CreateVisual());

            // Gridlines at the start of April, July and October, the quarter boundaries inside the
            // range.
            var gridlineDates = new List<DateTime> { new DateTime(2026, 4, 1), new DateTime(2026, 7, 1), new DateTime(2026, 10, 1) };
            var gridlineBuilder = new GridlinesPanelBuilder();
            // The builder is run separately for each panel, rather than one result list being
            // added to both panels.
            gridlineBuilder.CreateVisual(gridlineDates, new GridlinePanelStyle(), VisualGridlineElementPart.Gridline).ForEach(timeline.TopGridlinesPanel.AddItem);
            gridlineBuilder.CreateVisual(gridlineDates, new GridlinePanelStyle(), VisualGridlineElementPart.Gridline).ForEach(timeline.BottomGridlinesPanel.AddItem);

            // The timeline places every panel that is not collapsed, so the caller collapses the panels it left empty.
            var panelItemCounts = new List<(Visual Panel, int Count)>
            {
                (timeline.TopMilestonePanel, timeline.TopMilestonePanel.Count + timeline.TopMilestonePanel.MilestoneClusters.Count),
                (timeline.BottomMilestonePanel, timeline.BottomMilestonePanel.Count + timeline.BottomMilestonePanel.MilestoneClusters.Count),
                (timeline.TopTaskPanel, timeline.TopTaskPanel.Count),
                (timeline.BottomTaskPanel, timeline.BottomTaskPanel.Count),
                (timeline.TopSwimlanesPanel, timeline.TopSwimlanesPanel.Count),
                (timeline.BottomSwimlanesPanel, timeline.BottomSwimlanesPanel.Count),
                (timeline.TopGridlinesPanel, timeline.TopGridlinesPanel.Count),
                (timeline.BottomGridlinesPanel, timeline.BottomGridlinesPanel.Count)
            };
            // The milestone panels count their clusters on top of Count, so the bottom milestone
            // panel has 1 item plus 1 cluster = 2 and stays visible. With this document only the
            // top swimlane panel has 0 and is collapsed.
            foreach (var (panel, _) in panelItemCounts.Where(p => p.Count == 0))
            {
                panel.Visibility = Visibility.Collapsed;
            }

            // This runs before Measure so that every text visual without a measure function has
            // one when it is sized.
            CallerParts.ApplyMeasure(timeline);
            // Measure comes first, then Arrange uses the canvas size, and the band negotiation
            // runs last on the arranged result.
            timeline.Measure(Program.Canvas);
            timeline.Arrange(Program.Canvas);
            new NegotiateTimebandVerticalPosition(Document, timeline, Program.Canvas).Apply();
            return timeline;
        }

        /// <summary>
        /// A cluster shows its members' details stacked over one marker.
        /// </summary>
        private static MilestonesClusterVisual Cluster(List<Milestone> members, MilestoneVisualBuilder builder, BuilderParameters parameters)
        {
            // One visual is built per member. The cluster borrows the first member's marker, so
            // the member list must not be empty, or visuals[0] throws.
            var visuals = members.Select(m => builder.CreateVisual(m, parameters)).ToList();
            // Every call creates a new Guid, so two clusters built from the same members still get
            // different ids.
            return new MilestonesClusterVisual
            {
                Id = Guid.NewGuid(),
                DataContext = members,
                Details = new ClusteredMilestoneDetails(visuals.Select(v => v.Details).ToList()),
                Marker = visuals[0].Marker,
                ConnectorThickness = ConnectorThickness.Milestone,
                ConnectorColor = new Color(0, 0, 0)
            };
        }

        /// <summary>
        /// The year is fixed at 2026; a month or day that does not exist in 2026 makes the DateTime
        /// constructor throw.
        /// </summary>
        private static Task Task(string title, int startMonth, int startDay, int endMonth, int endDay) => new Task
        {
            Title = title,
            StartDate = new DateTime(2026, startMonth, startDay),
            EndDate = new DateTime(2026, endMonth, endDay)
        };

        /// <summary>
        /// Like Task, this always uses 2026 and throws on an impossible month or day.
        /// </summary>
        private static Milestone Milestone(string title, int month, int day) => new Milestone { Title = title, Date = new DateTime(2026, month, day) };
    }

    /// <summary>
    /// Prints each placed leaf: name, kind, x, y, width and height; a connector prints its visible
    /// segments.
    /// </summary>
    public class PrintingDriver : DriverBase
    {
        public PrintingDriver(TimelineVisual timelineVisual) : base(timelineVisual)
        {
        }

        protected override void RenderTextVisual(TextVisual visual) => Print(visual, $"text '{visual.Text}'");

        protected override void RenderShapeVisual(ShapeVisual visual) => Print(visual, $"shape {visual.ShapeType}");

        /// <summary>
        /// A line is printed only when it is Visible; Collapsed and any other state print nothing.
        /// </summary>
        protected override void RenderLineVisual(LineVisual visual)
        {
            if (visual.Visibility == Visibility.Visible)
            {
                PrintLine(visual.Name, "line", visual.StartPoint, visual.EndPoint);
            }
        }

        /// <summary>
        /// Prints only the segments that VisibleSegments yields, one line for each.
        /// </summary>
        protected override void RenderConnectorVisual(ConnectorVisual visual)
        {
            foreach (var segment in visual.VisibleSegments)
            {
                PrintLine(segment.Name, "connector segment", segment.Point1, segment.Point2);
            }
        }

        private static void PrintLine(string name, string kind, Point from, Point to)
        {
            // The name is left-aligned in 60 characters and the kind in 22; a longer value widens
            // its column and pushes the later columns right.
            Console.WriteLine($"{name,-60} {kind,-22} from ({Program.F(from.X)}, {Program.F(from.Y)}) to ({Program.F(to.X)}, {Program.F(to.Y)})");
        }

        /// <summary>
        /// Text and shape visuals come here; anything that is not Visible prints nothing.
        /// </summary>
        private static void Print(Visual visual, string kind)
        {
            if (visual.Visibility != Visibility.Visible)
            {
                return;
            }

            // Each number is right-aligned in a field of 6 characters after formatting with F.
            Console.WriteLine($"{visual.Name,-60} {kind,-22} x {Program.F(visual.Position.X),6} y {Program.F(visual.Position.Y),6} w {Program.F(visual.Size.Width),6} h {Program.F(visual.Size.Height),6}");
        }
    }
}
