/*
 * Builds the timeband scale: one segment for each scale-marking interval, each with a label, a
 * separator line and two minor tick lines. The constructor does all the range-dependent work once.
 * It reads the full scale range, creates the TimebandScaleVisual, fetches the marking intervals,
 * and counts active and inactive timescale intervals to get the active and inactive segment scale
 * transformations. Each CreateVisual call then adds segments to that same visual instance and
 * returns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Common.Formatters.Scale;
using LORBEREL.Core.ScaleMarkingOperations;
using LORBEREL.Core.Visuals;

namespace LORBEREL.Core.BuildersV2
{
	public class TimelineScaleMarkingsVisualBuilder : TimelineElementVisualBuilder
	{
		private readonly LayoutHints layoutHints;
		private readonly IScaleFormatter scaleMarkingsFormatter;
		private readonly TimebandScaleVisual timebandScaleVisual;
		/// <summary>
		/// Pairs of range and active flag, fetched once in the constructor; the flag decides
		/// whether a segment shows its label.
		/// </summary>
		private readonly List<KeyValuePair<DateTimeRange, bool>> scaleMarkingIntervals;

		public TimelineScaleMarkingsVisualBuilder(LayoutHints layoutHints, ITimescaleOperations timescaleOperations, IScaleMarkingOperations scaleMarkingOperations, IScaleFormatter scaleMarkingsFormatter)
		{
			this.layoutHints = layoutHints;
			this.scaleMarkingsFormatter = scaleMarkingsFormatter;

			var layoutDateTimeRange = layoutHints.ScaleTransformationFactory.FullScaleDateTimeRange;
            timebandScaleVisual = new TimebandScaleVisual()
			{
				Range = layoutDateTimeRange,
			};
			// The marking intervals drive the segments, while the timescale intervals below only
			// feed the counts for the two transformations.
			scaleMarkingIntervals = scaleMarkingOperations.GetScaleMarkingIntervals(layoutDateTimeRange);
			var intervals = timescaleOperations.GetIntervals(layoutDateTimeRange);
			// With 5 timescale intervals of which 3 are active, activeCount is 3 and inactiveCount
			// is 2.
			var activeCount = intervals.Count(_ => _.Value);
			var inactiveCount = intervals.Count - activeCount;
			timebandScaleVisual.ActiveScaleTransformation = layoutHints.ScaleTransformationFactory.GetSegmentScaleTransformation(true, activeCount, inactiveCount);
			timebandScaleVisual.InactiveScaleTransformation = layoutHints.ScaleTransformationFactory.GetSegmentScaleTransformation(false, activeCount, inactiveCount);
		}

		public TimebandScaleVisual CreateVisual(TimelineDocument timelineDocument, BuilderParameters builderParameters)
		{
			// The index starts at 1 and is appended to part names, so the first segment's names
			// end in "1".
			var segmentIndex = 1;
			var style = timelineDocument.Style.TimebandStyle;
			// One separator color is computed up front and shared by the separator and both tick
			// lines of every segment.
			var separatorColor = GetSeparatorColor(style.ScaleStyle);
			foreach (var interval in scaleMarkingIntervals)
			{
				// The label is formatted for every interval, inactive ones too, though their text
				// is blanked later.
				var label = scaleMarkingsFormatter.GetStringFormat(interval.Key);
				var scaleMarkingSegment = CreateTimebandScaleSegmentVisual(interval, label, segmentIndex, separatorColor);
				segmentIndex++;
				PopulateTextVisualStyleAndDataContext(builderParameters, scaleMarkingSegment.Text, style.ScaleStyle);
				// The segment text takes the scale style's foreground color.
				scaleMarkingSegment.Text.ForegroundColor = style.ScaleStyle.Foreground.Color;
				timebandScaleVisual.Add(scaleMarkingSegment);
			}
			return timebandScaleVisual;
		}

		private TimebandScaleSegmentVisual CreateTimebandScaleSegmentVisual(KeyValuePair<DateTimeRange, bool> interval, string label, int segmentIndex, Color separatorColor)
		{
			return new TimebandScaleSegmentVisual
			{
				Background = new SolidColorBrush(Color.Transparent),
				Text = CreateIntervalTextVisual(interval, label, segmentIndex),
				Range = interval.Key,
				IsActive = interval.Value,
				Separator =  CreateSeparatorLine(separatorColor),
				MinorTickMarkAbove = CreateMinorTickLineVisual(VisualTimebandElementPart.TickMarkAbove, segmentIndex, separatorColor),
				MinorTickMarkBelow = CreateMinorTickLineVisual(VisualTimebandElementPart.TickMarkBelow, segmentIndex, separatorColor),
			};
		}

		private TextVisual CreateIntervalTextVisual(KeyValuePair<DateTimeRange, bool> interval, string label, int segmentIndex)
		{
			// Inactive intervals get empty text. The name is the timeband segment-text id for
			// Guid.Empty with the index appended as text.
			return new TextVisual(false)
			{
				AutoSizeText = TextAutoSize.Multiline,
                Text = interval.Value ? label : string.Empty,
				ExternalMeasureFunction = layoutHints.ExternalMeasureFunction,
				Background = new SolidColorBrush(Color.Transparent),
				VerticalContentAlignment = VerticalAlignment.Center,
				Name = VisualsIdGenerator.GenerateUniqueId(Guid.Empty, VisualTimelineElementType.Timeband, VisualTimebandElementPart.SegmentText) + segmentIndex
			};
		}

		/// <summary>
		/// Above and below tick lines differ only in the part used for their name; both start
		/// hidden and one unit thick.
		/// </summary>
		private LineVisual CreateMinorTickLineVisual(VisualTimebandElementPart partOfSegmentVisual, int segmentIndex, Color separatorColor)
		{
			return new LineVisual
			{
				Thickness = 1,
				ForegroundColor = separatorColor,
				Visibility = Visibility.Hidden,
				Name = VisualsIdGenerator.GenerateUniqueId (Guid.Empty, VisualTimelineElementType.Timeband, partOfSegmentVisual) + segmentIndex
			};
		}

		/// <summary>
		/// Unlike the text and tick lines, the separator gets no Name and so does not depend on the
		/// segment index.
		/// </summary>
		private LineVisual CreateSeparatorLine(Color separatorColor)
		{
			return new LineVisual
			{
				Thickness = 1,
				ForegroundColor = separatorColor,
				Visibility = Visibility.Hidden
			};
		}
	}
}
