/*
 * Builds a timeband from a TimelineDocument and checks the scale segments, end caps, elapsed time
 * and today marker after an 800 by 600 layout. Other tests check gridlines, and the today marker's
 * placement inside a whole TimelineVisual with milestones. Linear and working-hour scale
 * transformations are checked through their arithmetic. IsInRange and DayIsWorkingDay are checked
 * directly. BuildBand and LayOut share the static ranges; a working-hour scale is created fresh
 * for each use.
 */
using System;
using System.Globalization;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Core;
using LORBEREL.Core.BuildersV2;
using LORBEREL.Core.Impa.ScaleTransformation;
using LORBEREL.Core.Impa.ScaleTransformation.Implementation.General;
using LORBEREL.Core.Visuals;
using LORBEREL.Example;
using Xunit;

namespace LORBEREL.Core.Tests
{
    public class TimebandTests
    {
        /// <summary>
        /// 1 July 2024 to 1 July 2025 is 365 days, with 184 of them before 1 January 2025.
        /// </summary>
        private static readonly DateTimeRange Range = new DateTimeRange { Start = new DateTime(2024, 7, 1), End = new DateTime(2025, 7, 1) };

        // Monday 1 July 2024 to Monday 8 July 2024, 9 to 17 on weekdays: 40 working hours.
        private static readonly DateTimeRange Week = new DateTimeRange { Start = new DateTime(2024, 7, 1), End = new DateTime(2024, 7, 8) };
        /// <summary>
        /// A const, so it can appear in InlineData attributes.
        /// </summary>
        private const WorkingDays Weekdays = WorkingDays.Monday | WorkingDays.Tuesday | WorkingDays.Wednesday | WorkingDays.Thursday | WorkingDays.Friday;

        /// <summary>
        /// Eight hours on five days gives 40 working hours over Week. On a 400 px width that is 10
        /// px an hour.
        /// </summary>
        private static WorkingHourScaleTransformation WorkingHourScale() =>
            new WorkingHourScaleTransformation(Week, new TimeConfiguration { Start = TimeSpan.FromHours(9), End = TimeSpan.FromHours(17) }, Weekdays);

        /// <summary>
        /// Invariant parsing reads "yyyy-MM-dd HH:mm" the same way on any machine culture.
        /// </summary>
        private static DateTime D(string date) => DateTime.Parse(date, CultureInfo.InvariantCulture);

        /// <summary>
        /// One MonthScaleOperations object fills all three operation arguments of the builder. The
        /// scale factory is built from the given scale's range.
        /// </summary>
        private static TimebandVisual BuildBand(IScaleTransformation scale, DateTime today, bool markerAbove = false, MonthScaleOperations operations = null)
        {
            var document = new TimelineDocument { Today = today };
            document.Style.TimebandStyle.TodayMarkerAboveTimeband = markerAbove;
            operations = operations ?? new MonthScaleOperations();
            var hints = new LayoutHints
            {
                ScaleTransformationFactory = new ScaleTransformationFactory(scale.DateRange),
                ExternalMeasureFunction = CallerParts.MeasureText
            };
            // Texts get the example's measure function through the hints.
            return new TimebandVisualBuilder(hints, operations, operations, operations).CreateVisual(document, CallerParts.CreateBuilderParameters(scale));
        }

        /// <summary>
        /// Returns the band so a call can build, lay out and read in one expression.
        /// </summary>
        private static TimebandVisual LayOut(TimebandVisual band)
        {
            band.Measure(new Size(800, 600));
            band.Arrange(new Size(800, 600));
            return band;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BandTilesScaleBetweenEndCapsAndMarksToday(bool markerAbove)
        {
            var scale = new LinearScaleTransformation(Range);
            var today = new DateTime(2024, 10, 15);
            var band = BuildBand(scale, today, markerAbove, new MonthScaleOperations { InactiveMonth = 9 });
            // Padding is 6 on the left and 4 on the right, so the usable width is the container
            // width minus 10.
            band.ScaleContainer.Padding = new Common.Dom.Styles.Thickness(6, 0, 4, 0);
            LayOut(band);

            var container = band.ScaleContainer;
            // Scales and the elapsed time lie between the container's paddings.
            var left = container.Position.X + 6;
            var width = container.Size.Width - 10;
            var segments = band.Scales.Single().ToList();
            // One segment for each month from July 2024 to June 2025.
            Assert.Equal(12, segments.Count);
            Assert.Equal("Jul 2024", segments[0].Text.Text);
            Assert.Equal(string.Empty, segments[2].Text.Text);
            // The scale style's foreground, black by default.
            Assert.All(segments, s => Assert.Equal("0 0 0", $"{s.Text.ForegroundColor.R} {s.Text.ForegroundColor.G} {s.Text.ForegroundColor.B}"));
            // Each segment starts at its range start mapped over the padded width. Consecutive
            // segments touch, and the last one ends at the right padding.
            Assert.All(segments, s => Assert.Equal(left + scale.DateToSegmentPosition(s.Range.Start, width), s.Position.X, 6));
            Assert.All(segments.Zip(segments.Skip(1)), p => Assert.Equal(p.First.Position.X + p.First.Size.Width, p.Second.Position.X, 6));
            Assert.Equal(left + width, segments.Last().Right, 6);

            Assert.Equal("2024", band.LeftEndCaps.Text);
            Assert.Equal("2025", band.RightEndCaps.Text);
            // The left cap ends where the container begins, the right cap starts at its right
            // edge, and the right cap reaches the full 800 px.
            Assert.Equal(container.Position.X, band.LeftEndCaps.Right, 6);
            Assert.Equal(container.Right, band.RightEndCaps.Position.X, 6);
            Assert.Equal(800, band.RightEndCaps.Right, 6);

            // 15 October is 106 days after 1 July (92 + 14), so todayX = left + 106 / 365 × width.
            var todayX = left + scale.DateToSegmentPosition(today, width);
            // The elapsed time covers the span from the scale's left edge to today.
            Assert.Equal(left, band.ElapsedTime.Position.X);
            Assert.Equal(todayX, band.ElapsedTime.Right, 6);
            var marker = band.TodayMarkerElement;
            var text = band.TodayTextElement;
            // The marker and its text are both centred on todayX.
            Assert.Equal(todayX, marker.Position.X + marker.Size.Width / 2, 6);
            Assert.Equal(todayX, text.Position.X + text.Size.Width / 2, 6);
            Assert.Equal(Visibility.Visible, marker.Visibility);
            // Above the band, the marker sits on the container top with its text above it. Below,
            // it hangs from the bottom with the text underneath. The elapsed time follows the
            // marker's side.
            if (markerAbove)
            {
                Assert.Equal(container.Position.Y, marker.Bottom, 6);
                Assert.Equal(marker.Position.Y, text.Bottom, 6);
                Assert.Equal(container.Position.Y, band.ElapsedTime.Position.Y);
            }
            else
            {
                Assert.Equal(container.Bottom, marker.Position.Y, 6);
                Assert.Equal(marker.Bottom, text.Position.Y, 6);
                Assert.Equal(container.Bottom, band.ElapsedTime.Bottom, 6);
            }
        }

        [Fact]
        public void GridlinesStandAtTheirDatesOverThePanelHeight()
        {
            var dates = new[] { new DateTime(2024, 7, 1), new DateTime(2025, 1, 1), new DateTime(2025, 7, 1) }.ToList();
            var style = new Common.Dom.Styles.GridlinePanelStyle();
            style.GridlineStyle.LineWeight = 2;
            var lines = new GridlinesPanelBuilder().CreateVisual(dates, style, VisualGridlineElementPart.Gridline);
            // 730 px over 365 days is 2 px a day.
            var panel = new GridlinesPanel(new ConnectorLayoutParameters()) { ScaleTransformation = new LinearScaleTransformation(Range) };
            lines.ForEach(panel.AddItem);

            panel.Measure(new Size(730, 300));
            panel.Arrange(new Size(730, 300));
            // Moved after Arrange; the asserted points include this offset.
            panel.Position = new Point(35, 100);

            Assert.Equal(3, panel.Count);
            // 1 January 2025 is 184 days in, so its x is 35 + 368 = 403. The range end lies at 35
            // + 730 = 765.
            var expectedX = new[] { 35, 35 + 730 * 184 / 365.0, 765 };
            for (var i = 0; i < 3; i++)
            {
                Assert.Equal(expectedX[i], panel[i].StartPoint.X, 6);
                Assert.Equal(expectedX[i], panel[i].EndPoint.X, 6);
                // Each line spans the panel's 300 px height, from y 100 to 400.
                Assert.Equal(100, panel[i].StartPoint.Y);
                Assert.Equal(400, panel[i].EndPoint.Y);
                Assert.Equal(2, panel[i].Thickness);
            }

            Assert.NotEqual(panel[0].Name, panel[1].Name);
        }

        /// <summary>
        /// With no milestones the marker stays below. A bottom milestone alone moves it above.
        /// Milestones on both sides keep it below but hidden.
        /// </summary>
        [Theory]
        [InlineData(false, false, false, Visibility.Visible)]
        [InlineData(true, false, true, Visibility.Visible)]
        [InlineData(true, true, false, Visibility.Hidden)]
        public void TodayMarkerGoesBelowUnlessBottomMilestonesTouchIt(bool bottomMilestone, bool topMilestone, bool above, Visibility visibility)
        {
            var scale = new LinearScaleTransformation(Range);
            var today = new DateTime(2024, 10, 15);
            var parameters = CallerParts.CreateBuilderParameters(scale);
            // Auto-positioning lets the milestones decide the marker's side, overriding the style
            // flag BuildBand sets to false.
            var timeline = new TimelineVisual(new ConnectorLayoutParameters()) { AutoPositionTodayMarker = true, DataContext = new TimelineDocument { Today = today } };
            timeline.Timeband = BuildBand(scale, today);
            timeline.TopMilestonePanel.ScaleTransformation = timeline.BottomMilestonePanel.ScaleTransformation = scale;
            // true means the bottom panel and false the top; each is kept only when its row's flag
            // asks for a milestone on today's date.
            foreach (var below in new[] { true, false }.Where(b => b ? bottomMilestone : topMilestone))
            {
                var milestone = new Milestone { Title = "Go live", Date = today };
                milestone.Style.IsBelowTimeband = below;
                (below ? timeline.BottomMilestonePanel : timeline.TopMilestonePanel).AddItem(new MilestoneVisualBuilder().CreateVisual(milestone, parameters));
            }

            CallerParts.ApplyMeasure(timeline);
            timeline.Measure(new Size(960, 540));
            timeline.Arrange(new Size(960, 540));

            var band = timeline.Timeband;
            Assert.Equal(above, band.TodayMarkerAboveTimeband);
            Assert.Equal(visibility, band.TodayMarkerElement.Visibility);
            if (above)
            {
                Assert.Equal(band.ScaleContainer.Position.Y, band.TodayMarkerElement.Bottom, 6);
                // When moved above, the marker gets no transform.
                Assert.Equal(LayoutTransformTypes.NONE, band.TodayMarkerElement.Transform);
            }
        }

        [Fact]
        public void LinearScaleMapsDatesProportionally()
        {
            var scale = new LinearScaleTransformation(Range);
            // 184 / 365 × 730 = 368 px; the rest of the range is 362 px.
            var expected = 184 / 365.0 * 730;

            Assert.Equal(expected, scale.DateToSegmentPosition(D("2025-01-01"), 730), 6);
            Assert.Equal(730 - expected, scale.DateRangeToSegmentWidth(new DateTimeRange { Start = D("2025-01-01"), End = Range.End }, 730), 6);
        }

        /// <summary>
        /// Each working hour is 10 px. 13:00 Monday is 4 hours in, giving 40. 08:00 Tuesday counts
        /// all 8 Monday hours, giving 80. 20:00 Tuesday counts 16 hours, giving 160. Saturday
        /// counts the whole 40, giving 400.
        /// </summary>
        [Theory]
        [InlineData("2024-07-01 09:00", 0)]
        [InlineData("2024-07-01 13:00", 40)]
        [InlineData("2024-07-02 08:00", 80)]
        [InlineData("2024-07-02 20:00", 160)]
        [InlineData("2024-07-06 12:00", 400)]
        public void WorkingHourScaleGivesWidthOnlyToWorkingHoursOfWorkingDays(string date, double expected)
        {
            Assert.Equal(expected, WorkingHourScale().DateToSegmentPosition(D(date), 400), 6);
        }

        [Fact]
        public void WorkingHourScaleMeasuresRangesAcrossTheWeekend()
        {
            var fridayNoonToMondayTen = new DateTimeRange { Start = D("2024-07-05 12:00"), End = D("2024-07-08 10:00") };
            // Two weeks hold 80 working hours.
            var scale = new WorkingHourScaleTransformation(new DateTimeRange { Start = D("2024-07-01"), End = D("2024-07-15") },
                new TimeConfiguration { Start = TimeSpan.FromHours(9), End = TimeSpan.FromHours(17) }, Weekdays);

            // 5 of 80 working hours on Friday plus 1 on Monday.
            Assert.Equal(6 / 80.0 * 800, scale.DateRangeToSegmentWidth(fridayNoonToMondayTen, 800), 6);
        }

        /// <summary>
        /// The range end itself counts as inside. One minute before the start or after the end does
        /// not.
        /// </summary>
        [Theory]
        [InlineData("2025-07-01", true)]
        [InlineData("2024-06-30 23:59", false)]
        [InlineData("2025-07-01 00:01", false)]
        public void IsInRangeIncludesItsEnd(string date, bool expected)
        {
            Assert.Equal(expected, Range.IsInRange(D(date)));
        }

        [Theory]
        [InlineData(Weekdays, "Friday", true)]
        [InlineData(Weekdays, "Saturday", false)]
        public void DayIsWorkingDayReadsTheWeekdayFlags(WorkingDays workingDays, string day, bool expected)
        {
            // The flags are passed as an int together with the day's English name.
            Assert.Equal(expected, WorkingDaysManager.DayIsWorkingDay((int)workingDays, day));
        }

        /// <summary>
        /// Today must fall inside the range, inside working hours and on a working day for the
        /// marker to show.
        /// </summary>
        [Theory]
        [InlineData("2024-07-02 10:00", true)]
        [InlineData("2024-06-28 10:00", false)]
        [InlineData("2024-07-02 20:00", false)]
        [InlineData("2024-07-06 10:00", false)]
        public void TodayOutsideRangeWorkingHoursOrDaysHidesMarkerAndElapsedTime(string today, bool shown)
        {
            var band = LayOut(BuildBand(WorkingHourScale(), D(today)));

            var expected = shown ? Visibility.Visible : Visibility.Hidden;
            Assert.Equal(expected, band.TodayMarkerElement.Visibility);
            Assert.Equal(expected, band.TodayTextElement.Visibility);
            // 10:00 Tuesday is 9 working hours in (8 on Monday plus 1), so the elapsed time is 9 /
            // 40 of the container width. A hidden marker leaves it at 0.
            Assert.Equal(shown ? 9 / 40.0 * band.ScaleContainer.Size.Width : 0, band.ElapsedTime.Size.Width, 6);
        }
    }
}
