using System;
using System.Collections.Generic;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Common.Dom.Styles;
using LORBEREL.Common.Formatters.Scale;
using LORBEREL.Core.Impa.ScaleTransformation.Implementation.General;
using LORBEREL.Core.ScaleMarkingOperations;
using LORBEREL.Core.Visuals;

namespace LORBEREL.Core.BuildersV2
{
	/// <summary>
	/// Builds the time band: scale container, end caps with the first and last year, today marker
	/// and text, elapsed time and the scale of TimelineScaleMarkingsVisualBuilder. Use:
	/// new TimebandVisualBuilder(LayoutHints, ITimescaleOperations, IScaleMarkingOperations,
	/// IScaleFormatter).CreateVisual(TimelineDocument, BuilderParameters).
	/// </summary>
	public class TimebandVisualBuilder : TimelineElementVisualBuilder
	{
		private readonly LayoutHints layoutHints;
		private readonly ITimescaleOperations timescaleOperations;
		private readonly IScaleMarkingOperations scaleMarkingOperations;
		private readonly IScaleFormatter scaleFormatter;

		public TimebandVisualBuilder(LayoutHints layoutHints, ITimescaleOperations timescaleOperations, IScaleMarkingOperations scaleMarkingOperations, IScaleFormatter scaleFormatter)
		{
			this.layoutHints = layoutHints;
			this.timescaleOperations = timescaleOperations;
			this.scaleMarkingOperations = scaleMarkingOperations;
			this.scaleFormatter = scaleFormatter;
		}

		/// <summary>
		/// The band takes its range and transformation from the builder parameters, today from the
		/// document; a working-hour scale also hands over its working hours and days.
		/// </summary>
		public TimebandVisual CreateVisual(TimelineDocument timelineDocument, BuilderParameters builderParameters)
		{
			var style = timelineDocument.Style.TimebandStyle;
			var scaleTransformation = builderParameters.ScaleTransformation;
			var range = scaleTransformation.DateRange;
			var scaleMarkingsBuilder = new TimelineScaleMarkingsVisualBuilder(layoutHints, timescaleOperations, scaleMarkingOperations, scaleFormatter);

			var timebandVisual = new TimebandVisual
			{
				// The band measures its scale area with its own Size height, and MaxHeight keeps
				// arrange from stretching it to the height offered.
				Size = new Size(0, style.ShapeStyle.Height),
				MaxHeight = style.ShapeStyle.Height,
				ScaleTransformation = scaleTransformation,
				Range = range,
				Today = timelineDocument.Today,
				TodayMarkerAboveTimeband = style.TodayMarkerAboveTimeband,
				ScaleContainer = new ShapeVisual
				{
					Background = style.ShapeStyle.Background,
					BorderStyle = style.ShapeStyle.BorderStyle,
					Margin = style.ShapeStyle.Margin,
					Name = VisualsIdGenerator.GenerateUniqueId(Guid.Empty, VisualTimelineElementType.Timeband, VisualTimebandElementPart.ScaleContainer)
				},
				LeftEndCaps = CreateTextVisual(range.Start.Year.ToString(), style.EndCapsStyle, style.EndCapsStyle.IsVisible.AsVisibility(), VisualTimebandElementPart.LeftEndCaps, builderParameters),
				RightEndCaps = CreateTextVisual(range.End.Year.ToString(), style.EndCapsStyle, style.EndCapsStyle.IsVisible.AsVisibility(), VisualTimebandElementPart.RightEndCaps, builderParameters),
				TodayMarkerElement = new ShapeVisual
				{
					ShapeType = ShapeTypes.INVERTEDTRIANGLE,
					// Below the band the marker is rotated, as AutoArrangeTodayMarker does.
					Transform = style.TodayMarkerAboveTimeband ? LayoutTransformTypes.NONE : LayoutTransformTypes.RIGHT90,
					Background = style.TodayTextStyle.Foreground,
					Name = VisualsIdGenerator.GenerateUniqueId(Guid.Empty, VisualTimelineElementType.Timeband, VisualTimebandElementPart.TodayMarker)
				},
				TodayTextElement = CreateTextVisual(TextsResources.Today, style.TodayTextStyle, Visibility.Visible, VisualTimebandElementPart.TodayText, builderParameters),
				ElapsedTime = new ElapsedTimeVisual
				{
					Background = style.ElapsedTimeStyle.Background,
					Name = VisualsIdGenerator.GenerateUniqueId(Guid.Empty, VisualTimelineElementType.Timeband, VisualTimebandElementPart.ElapsedTime)
				},
				Scales = new List<TimebandScaleVisual> { scaleMarkingsBuilder.CreateVisual(timelineDocument, builderParameters) }
			};

			// Working hours and days only count for a working-hour scale (IsValidToDrawElapsedTime).
			var workingHourScale = scaleTransformation as WorkingHourScaleTransformation;
			if (workingHourScale != null)
			{
				timebandVisual.WorkingHours = workingHourScale.WorkingHours;
				timebandVisual.WorkingDays = workingHourScale.WorkingDays;
			}

			return timebandVisual;
		}

		private TextVisual CreateTextVisual(string text, TextStyle style, Visibility visibility, VisualTimebandElementPart part, BuilderParameters builderParameters)
		{
			var textVisual = new TextVisual(false)
			{
				Text = text,
				Visibility = visibility,
				ForegroundColor = style.Foreground.Color,
				Margin = style.Margin ?? new Thickness(),
				ExternalMeasureFunction = layoutHints.ExternalMeasureFunction,
				Name = VisualsIdGenerator.GenerateUniqueId(Guid.Empty, VisualTimelineElementType.Timeband, part)
			};
			PopulateTextVisualStyleAndDataContext(builderParameters, textVisual, style);
			return textVisual;
		}
	}
}
