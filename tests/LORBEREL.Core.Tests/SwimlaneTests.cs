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
using Xunit.Abstractions;
using Task = LORBEREL.Common.Dom.Task;

namespace LORBEREL.Core.Tests
{
    public class SwimlaneTests
    {
        private readonly ITestOutputHelper _out;
        public SwimlaneTests(ITestOutputHelper output) { _out = output; }

        private static readonly LinearScaleTransformation Scale = new LinearScaleTransformation(
            new DateTimeRange { Start = new DateTime(2024, 1, 1), End = new DateTime(2025, 1, 1) });

        private const double ScaleWidth = 800;

        private static DateTime D(int month, int day) => new DateTime(2024, month, day);

        private static SwimlaneTask T(string title, DateTime start, DateTime end, string group, int index) =>
            new SwimlaneTask { TaskDefinition = new Task { Title = title, StartDate = start, EndDate = end }, GroupId = group, Index = index };

        private static SwimlaneMilestone M(string title, DateTime date, string group, int index) =>
            new SwimlaneMilestone { Title = title, DateTime = date, GroupId = group, Index = index };

        /// <summary>
        /// Lays a swimlane out as SwimlanesPanel does inside TimelineVisual, rows starting at x 100.
        /// </summary>
        private static SwimlaneVisual LayOut(Swimlane swimlane)
        {
            var parameters = CallerParts.CreateBuilderParameters(Scale);
            var panel = new SwimlanesPanel(parameters.ConnectorLayoutParameters)
            {
                MarkerRectangle = new Rectangle(new Point(100, 0), new Size(ScaleWidth, 540)),
                ScaleTransformation = Scale
            };
            var swimlaneVisual = new SwimlaneVisual.Builder(swimlane, parameters).CreateVisual();
            swimlaneVisual.HeaderText.MinWidth = swimlaneVisual.HeaderText.MaxWidth = 100;
            panel.AddItem(swimlaneVisual);
            CallerParts.ApplyMeasure(panel);
            panel.Measure(new Size(100 + ScaleWidth, 540));
            panel.Arrange(panel.DesiredSize);
            return swimlaneVisual;
        }

        private static double X(DateTime date) => 100 + Scale.DateToSegmentPosition(date, ScaleWidth);

        private static double CenterY(Visual visual) => visual.Position.Y + visual.Size.Height / 2;

        private static Visual Marker(SwimlaneItemVisual item) =>
            item.VisualType == SwimlaneItemType.Task ? item.Task.LegacyTask.Marker : item.Milestone.Marker;

        [Fact]
        public void Dump()
        {
            var swimlane = new Swimlane { Title = "Ops" };
            swimlane.Tasks.Add(T("Build", D(2, 1), D(4, 1), "g", 1));
            swimlane.Tasks.Add(T("Support", D(6, 1), D(9, 1), null, 0));
            swimlane.Milestones.Add(M("Go live", D(3, 1), "g", 2));
            swimlane.Milestones.Add(M("Audit", D(10, 1), null, 3));
            var lane = LayOut(swimlane);
            Print(lane, "");
        }

        private void Print(Visual v, string indent)
        {
            _out.WriteLine($"{indent}{v.GetType().Name} {v.Name} ({v.Position.X:0.##},{v.Position.Y:0.##}) {v.Size.Width:0.##}x{v.Size.Height:0.##} d {v.DesiredWidth:0.##}x{v.DesiredHeight:0.##} {(v as TextVisual)?.Text}");
            foreach (var c in v.VisualChildren) Print(c, indent + "  ");
        }
    }
}
