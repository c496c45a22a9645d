/*
 * Checks how milestones are built, laid out and formatted against one fixed linear scale a year
 * long and a width of 800. The builder test reads the visual chosen from a milestone's style; the
 * panel test measures and arranges a MilestonePanel in both vertical flows and checks label
 * placement, stacking and the cluster; the Impa tests call the label placer and the area merger
 * directly on ImpaItemData; the last test runs DateFormatter over combinations of format members.
 * Tests share only Scale and Width and build their own inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Common.Dom.Styles;
using LORBEREL.Core;
using LORBEREL.Core.ArrangeStrategy;
using LORBEREL.Core.BuildersV2;
using LORBEREL.Core.Impa;
using LORBEREL.Core.Impa.ScaleTransformation.Implementation.General;
using LORBEREL.Core.Visuals;
using LORBEREL.Example;
using Xunit;

namespace LORBEREL.Core.Tests
{
    public class MilestoneTests
    {
        /// <summary>
        /// Width is the scale width in the panel test, so a milestone's expected x is
        /// Scale.DateToSegmentPosition of its date within it.
        /// </summary>
        private const double Width = 800;
        private static readonly LinearScaleTransformation Scale = new LinearScaleTransformation(
            new DateTimeRange { Start = new DateTime(2024, 1, 1), End = new DateTime(2025, 1, 1) });

        /// <summary>
        /// Sets only title, date and shape, so the rest of the style stays at its defaults and the
        /// builder's fallbacks show in the results.
        /// </summary>
        private static Milestone CreateMilestone(string title, DateTime date, MilestoneShapes shape = MilestoneShapes.Diamond)
        {
            var milestone = new Milestone { Title = title, Date = date };
            milestone.Style.Shape = shape;
            return milestone;
        }

        [Fact]
        public void BuilderCreatesBandAndOnTaskMilestones()
        {
            var builder = new MilestoneVisualBuilder();
            var parameters = CallerParts.CreateBuilderParameters(Scale);
            var band = CreateMilestone("Launch", new DateTime(2024, 3, 15));
            // Same date as the band milestone; RelatedTaskId is what makes it an on-task
            // milestone, while the large size and custom format exercise the other style branches.
            var onTask = CreateMilestone("Review", new DateTime(2024, 3, 15), MilestoneShapes.Connector);
            onTask.RelatedTaskId = Guid.NewGuid();
            onTask.Style.ShapeSize = MilestoneShapeSize.Large;
            // The format string uses slashes but Separator is a dot, so the dotted text expected
            // below shows that the separator replaces the slashes.
            onTask.Style.DateFormat = new BrabetroDateFormat { FormatString = "dd/MM/yyyy", Separator = '.', DateIsVisible = true };

            var bandVisual = builder.CreateVisual(band, parameters);
            var onTaskVisual = builder.CreateVisual(onTask, parameters);

            Assert.IsNotType<MilestoneOnTaskVisual>(bandVisual);
            Assert.Equal("Launch", bandVisual.Details.TitleTextElement.Text);
            // A style without a date format takes the builder's fallback.
            Assert.Equal("03/15/2024", bandVisual.Details.DateTextElement.Text);
            // A default-sized diamond is capped at 12 wide and centred; its name is the generated
            // id of the milestone's shape part, and the title text keeps the title style as data
            // context.
            Assert.Equal(ShapeTypes.Diamond, bandVisual.Marker.ShapeType);
            Assert.Equal(12, bandVisual.Marker.MaxWidth);
            Assert.Equal(HorizontalAlignment.Center, bandVisual.MarkerHorizontalAlignment);
            Assert.Equal(VisualsIdGenerator.GenerateUniqueId(band.Id, VisualTimelineElementType.Milestone, VisualMilestoneElementPart.Shape), bandVisual.Marker.Name);
            Assert.Same(band.Style.TitleStyle, bandVisual.Details.TitleTextElement.DataContext);

            // Connector maps to a flag shape, the large size caps its height at 18, and the marker
            // is left aligned so the flag starts at its date instead of being centred on it.
            Assert.IsType<MilestoneOnTaskVisual>(onTaskVisual);
            Assert.Equal("15.03.2024", onTaskVisual.Details.DateTextElement.Text);
            Assert.Equal(ShapeTypes.Flag, onTaskVisual.Marker.ShapeType);
            Assert.Equal(18, onTaskVisual.Marker.MaxHeight);
            Assert.Equal(HorizontalAlignment.Left, onTaskVisual.MarkerHorizontalAlignment);
        }

        /// <summary>
        /// Nearby milestones in a panel, measured and arranged as TimelineVisual does: labels are
        /// centred on their dates (a flag starts at its date), no label overlaps another
        /// milestone's label or marker (a flag's label sits beside its marker), the cluster is
        /// centred between its dates, and BottomToTop puts the labels below the markers.
        /// </summary>
        [Theory]
        [InlineData(VerticalFlow.TopToBottom)]
        [InlineData(VerticalFlow.BottomToTop)]
        public void MilestonePanel_PlacesLabelsWithoutOverlap(VerticalFlow flow)
        {
            var builder = new MilestoneVisualBuilder();
            var parameters = CallerParts.CreateBuilderParameters(Scale);
            var panel = new MilestonePanel(new ConnectorLayoutParameters())
            {
                VerticalFlow = flow,
                ScaleTransformation = Scale,
                MarkerRectangle = new Rectangle(new Point(0, 0), new Size(Width, 400)),
                // Arranged where an earlier layout left it; the items are placed in its own space.
                Position = new Point(0, 30)
            };
            // The first three are only days apart, close enough that their labels must be stacked;
            // Pilot is a flag with a pole, and Go live stands apart and is later compared with the
            // cluster's marker.
            var milestones = new List<Milestone>
            {
                CreateMilestone("Design review", new DateTime(2024, 3, 1)),
                CreateMilestone("Prototype", new DateTime(2024, 3, 4)),
                CreateMilestone("Customer sign off", new DateTime(2024, 3, 8)),
                CreateMilestone("Pilot", new DateTime(2024, 5, 1), MilestoneShapes.Connector),
                CreateMilestone("Go live", new DateTime(2024, 6, 10))
            };
            // HasPole switches the x check below from the title's centre to the visual's left
            // edge.
            milestones[3].HasPole = true;
            milestones.ForEach(m => panel.AddItem(builder.CreateVisual(m, parameters)));
            var cluster = CreateCluster(new DateTime(2024, 9, 1), new DateTime(2024, 9, 21));
            panel.AddCluster(cluster);

            TextMeasure.ApplyTo(panel);
            panel.Measure(new Size(Width, 400));
            // Arranged at its own desired height, as the timeline would give it.
            panel.Arrange(new Size(Width, panel.DesiredSize.Height));

            foreach (var visual in panel.Items)
            {
                // Expected x counts from the panel's left edge; the panel's Position has x 0, so
                // only its y of 30 is offset.
                var x = Scale.DateToSegmentPosition(visual.DataContext.Date, Width);
                var title = visual.Details.TitleTextElement;
                // A flag with a pole starts at its date, so the visual's left edge must sit on x;
                // any other milestone has its title centred on x, to six decimal places.
                if (visual.DataContext.HasPole)
                    Assert.Equal(x, visual.Position.X, 6);
                else
                    Assert.Equal(x, title.Position.X + title.Size.Width / 2, 6);
                // In TopToBottom the marker lies below the title; in BottomToTop the title lies
                // below the marker.
                Assert.Equal(flow == VerticalFlow.TopToBottom, visual.Marker.Position.Y > title.Position.Y);
                // Flipping moves only the leaves, so the texts and markers are compared.
                var others = panel.Items.Where(o => o != visual).SelectMany(o => new Visual[] { o.Details.TitleTextElement, o.Details.DateTextElement, o.Marker });
                // This milestone's title and date are both tested against every other milestone's
                // title, date and marker; its own marker is left out.
                Assert.DoesNotContain(others, other => Overlap(title, other) || Overlap(visual.Details.DateTextElement, other));
            }

            // More than one distinct title top proves some labels were moved to another level.
            Assert.True(panel.Items.Select(v => v.Details.TitleTextElement.Position.Y).Distinct().Count() > 1, "nearby labels are stacked");
            // The cluster's expected centre is the midpoint of the x positions of its two dates.
            var clusterX = (Scale.DateToSegmentPosition(new DateTime(2024, 9, 1), Width) + Scale.DateToSegmentPosition(new DateTime(2024, 9, 21), Width)) / 2;
            Assert.Equal(clusterX, cluster.Marker.Position.X + cluster.Marker.Size.Width / 2, 6);
            // The cluster's marker stands on the same panel edge as the milestones' markers.
            Func<Visual, double> edge = flow == VerticalFlow.TopToBottom ? v => v.Bottom : v => v.Position.Y;
            // Items[4] is Go live; in TopToBottom the markers share a bottom edge, in BottomToTop
            // a top edge.
            Assert.Equal(edge(panel.Items[4].Marker), edge(cluster.Marker), 6);
        }

        [Fact]
        public void CentredDetailsAreCentredInTheWidthTheyAreGivenFromTheirOwnX()
        {
            // Centred content is laid out from the details' own x of 50, so in a width of 100 each
            // text's centre must land at 50 + 100 / 2 = 100, not at 50.
            var details = new MilestoneDetailsVisual
            {
                TitleTextElement = new TextVisual { Text = "Launch", FontSize = 10 },
                DateTextElement = new TextVisual { Text = "03/15/2024", FontSize = 10 },
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Position = new Point(50, 0)
            };
            TextMeasure.ApplyTo(details);

            details.Measure(new Size(100, 100));
            details.Arrange(new Size(100, 100));

            Assert.All(new[] { details.TitleTextElement, details.DateTextElement }, text => Assert.Equal(100, text.Position.X + text.Size.Width / 2, 6));
        }

        private static MilestonesClusterVisual CreateCluster(params DateTime[] dates)
        {
            // Members are plain milestones; the cluster's details are built by hand with fixed
            // texts, and its marker has only a minimum size of 10 by 10.
            var members = dates.Select(d => CreateMilestone("Member", d)).ToList();
            return new MilestonesClusterVisual
            {
                Id = Guid.NewGuid(),
                DataContext = members,
                Details = new ClusteredMilestoneDetails(members.Select(m => new MilestoneDetailsVisual
                {
                    TitleTextElement = new TextVisual { Text = m.Title, FontSize = 10 },
                    DateTextElement = new TextVisual { Text = "09/01/2024", FontSize = 10 }
                }).ToList()),
                Marker = new ShapeVisual { MinWidth = 10, MinHeight = 10 }
            };
        }

        /// <summary>
        /// Strict interval overlap on both axes; the 1e-6 tolerance lets boxes that merely touch,
        /// or differ by rounding, count as apart.
        /// </summary>
        private static bool Overlap(Visual a, Visual b)
        {
            const double e = 1e-6;
            return a.Position.X < b.Position.X + b.Size.Width - e && b.Position.X < a.Position.X + a.Size.Width - e &&
                   a.Position.Y < b.Position.Y + b.Size.Height - e && b.Position.Y < a.Position.Y + a.Size.Height - e;
        }

        /// <summary>
        /// A reserved marker 12 wide at x 100 (94..106); a label 40 wide and 10 high is placed by
        /// its Position within a width of 400, raised onto the marker only where it meets it.
        /// </summary>
        [Theory]
        [InlineData(PbbPosition.Centered, 105, 85, 22)]
        [InlineData(PbbPosition.Right, 106, 106, 10)]
        [InlineData(PbbPosition.Left, 94, 54, 10)]
        [InlineData(PbbPosition.Centered, 10, 0, 10)]
        [InlineData(PbbPosition.Right, 390, 360, 10)]
        public void Impa_PlacesLabelBesideOrAboveReservedMarker(PbbPosition position, double x, double expectedLeft, double expectedTop)
        {
            // The marker's Top of 12 equals its height, so Top counts upward from the base line
            // and an item resting on it has Top equal to its own height.
            var marker = Reserved(100, 12, 12);
            // Centered at 105 gives 85..125, which meets 94..106, so it is raised onto the marker:
            // 12 + 10 = 22. Right at 106 gives 106..146 and Left at 94 gives 54..94, touching only
            // at an edge, so both stay at 10. Centered at 10 would start at -10 and Right at 390
            // would end at 430, so they are pushed inside the width of 400, to 0 and 360.
            var label = new ImpaItemData { Pbb = new Size(40, 10), MilestoneXPosition = x, Position = position };

            new ImpaImpl().PlaceMilestones(new List<ImpaItemData> { marker, label }, 400, new ImpaOptions());

            Assert.Equal(expectedLeft, label.Left);
            Assert.Equal(expectedTop, label.Top);
            // The reserved marker keeps its custom top; only the label moves.
            Assert.Equal(12, marker.Top);
        }

        [Fact]
        public void ConsolidateOverlappingReservedAreas_MergesOnlyOverlappingMarkers()
        {
            // The label is not reserved yet shares x 100 with a marker, so it must pass through
            // the merge as the same object.
            var label = new ImpaItemData { Pbb = new Size(40, 10), MilestoneXPosition = 100 };
            var leftmost = Reserved(100, 12, 12);
            leftmost.Bottom = 4;
            // The marker at 106 covers 100..112 and the one at 100 covers 94..106, so they
            // overlap; the one at 200 covers 194..206 and stands alone.
            var items = new List<ImpaItemData> { Reserved(106, 12, 16), label, Reserved(200, 12, 12), leftmost };

            var result = ImpaHelper.ConsolidateOverlappingReservedAreas(items);

            // Two reserved areas remain plus the label, which the assertions expect last, after
            // the reserved areas in order of x.
            Assert.Equal(3, result.Count);
            var merged = result[0];
            Assert.True(merged.IsReserved);
            // The merged area spans 94..112, giving width 18 and centre 103; its Top is the larger
            // 16, its Bottom 0 though the leftmost had 4, and its height 16 is Top minus that
            // Bottom.
            Assert.Equal(103, merged.MilestoneXPosition);
            Assert.Equal(18, merged.Pbb.Width);
            Assert.Equal(16, merged.Pbb.Height);
            Assert.Equal(16, merged.Top);
            Assert.Equal(0, merged.Bottom);
            Assert.Equal(200, result[1].MilestoneXPosition);
            Assert.Same(label, result[2]);
        }

        private static ImpaItemData Reserved(double x, double width, double height)
        {
            return new ImpaItemData
            {
                Pbb = new Size(width, height), MilestoneXPosition = x, Position = PbbPosition.Centered,
                IsReserved = true, TopIsCustom = true, Top = height
            };
        }

        [Theory]
        [InlineData("dd/MM/yy", false, '-', true, false, "05-03-24")]
        [InlineData("dd/MM/yy", true, '.', true, false, "2024.03.05")]
        [InlineData("dd/MM/yyyy", false, '/', true, true, "05/03/2024 14:30")]
        [InlineData("dd/MM/yyyy", false, '/', false, true, "14:30")]
        public void DateFormatter_HonoursEveryFormatMember(string formatString, bool international, char separator, bool dateVisible, bool timeVisible, string expected)
        {
            // Slashes in FormatString stand for the separator; the international flag puts a
            // four-digit year first, then month and day; TimeIsVisible adds the 24-hour time after
            // a space, and with DateIsVisible false only the time is left.
            var format = new BrabetroDateFormat
            {
                FormatString = formatString,
                UseInternationalDateFormat = international,
                Separator = separator,
                DateIsVisible = dateVisible,
                TimeIsVisible = timeVisible
            };

            // Day 5 and month 3 differ, so the expected texts also prove the day-first order is
            // kept.
            Assert.Equal(expected, new DateFormatter().FormatDate(new DateTime(2024, 3, 5, 14, 30, 0), format));
        }
    }
}
