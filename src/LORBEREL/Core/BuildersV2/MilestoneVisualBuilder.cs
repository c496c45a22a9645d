/*
 * Builds the visual tree for one milestone: a title text, a formatted date text and a fixed-size
 * shape marker, with the two texts wrapped in a details visual. CreateVisual picks the on-task
 * variant when the milestone has a related task id and the plain variant otherwise. Both variants
 * call CreateMilestoneVisualElements, which returns the title and fills the date text, the shape
 * and the marker alignment through out parameters; CreateMilestoneDetailsVisual then wraps the two
 * texts. The alignment that the marker's shape decides is reused as the details' content
 * alignment, so text and marker follow the same side.
 */
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Common.Dom.Styles;
using LORBEREL.Core.Visuals;
using System;

namespace LORBEREL.Core.BuildersV2
{
	public class MilestoneVisualBuilder : TimelineElementVisualBuilder, IVisualBuilder<MilestoneVisual, Milestone>
	{
		/// <summary>
		/// Guid.Empty means no related task; any other id selects the on-task result type, built
		/// from the same elements.
		/// </summary>
		public MilestoneVisual CreateVisual(Milestone visualData, BuilderParameters builderParameters)
		{
			if (visualData.RelatedTaskId != Guid.Empty)
				return CreateMilestoneOnTaskVisual(visualData, builderParameters);
			return CreateMilestoneVisual(visualData, builderParameters);
		}

		public MilestoneVisual CreateMilestoneVisual(Milestone visualData, BuilderParameters builderParameters)
		{
			TextVisual detailsDateTextVisual;
			ShapeVisual shapeVisual;
			HorizontalAlignment markerHorizontalAlignment;
			// The out parameters give the date text, the marker shape and the alignment that both
			// the details and the marker below share.
			var detailsTextVisual = CreateMilestoneVisualElements(visualData, builderParameters, out detailsDateTextVisual, out shapeVisual, out markerHorizontalAlignment);
			var detailsVisual = CreateMilestoneDetailsVisual(visualData, detailsTextVisual, detailsDateTextVisual, markerHorizontalAlignment);

			return new MilestoneVisual
			{
				Details = detailsVisual,
				MarkerHorizontalAlignment = markerHorizontalAlignment,
				Marker = shapeVisual,
				DataContext = visualData
			};
		}

		/// <summary>
		/// Padding comes from GetDetailsPadding rather than straight from the style, so hidden
		/// texts drop it.
		/// </summary>
		private static MilestoneDetailsVisual CreateMilestoneDetailsVisual(Milestone visualData, TextVisual detailsTextVisual, TextVisual detailsDateTextVisual, HorizontalAlignment markerHorizontalAlignment)
		{
			return new MilestoneDetailsVisual
			{
				TitleTextElement = detailsTextVisual,
				DateTextElement = detailsDateTextVisual,
				HorizontalContentAlignment = markerHorizontalAlignment,
				Spacing = visualData.Style.Spacing,
				Padding = GetDetailsPadding(visualData),
				DataContext = visualData
			};
		}

		/// <summary>
		/// Builds exactly what CreateMilestoneVisual builds and differs only in the returned type,
		/// so element changes belong in CreateMilestoneVisualElements.
		/// </summary>
		public MilestoneOnTaskVisual CreateMilestoneOnTaskVisual(Milestone visualData, BuilderParameters builderParameters)
		{
			TextVisual detailsDateTextVisual;
			ShapeVisual shapeVisual;
			HorizontalAlignment markerHorizontalAlignment;
			var detailsTextVisual = CreateMilestoneVisualElements(visualData, builderParameters, out detailsDateTextVisual, out shapeVisual, out markerHorizontalAlignment);
			var detailsVisual = CreateMilestoneDetailsVisual(visualData, detailsTextVisual, detailsDateTextVisual, markerHorizontalAlignment);

			return new MilestoneOnTaskVisual
			{
				Details = detailsVisual,
				MarkerHorizontalAlignment = markerHorizontalAlignment,
				Marker = shapeVisual,
				DataContext = visualData
			};
		}

        /// <summary>
        /// Returns the title text; the date text, shape and alignment come back through the out
        /// parameters. Each part gets its name from VisualsIdGenerator with the milestone id and a
        /// part value (Details, Date, Shape).
        /// </summary>
        private TextVisual CreateMilestoneVisualElements(Milestone visualData, BuilderParameters builderParameters, out TextVisual dateVisual, out ShapeVisual shapeVisual, out HorizontalAlignment markerHorizontalAlignment)
		{
			var detailsTextVisual = new TextVisual
			{
				ForegroundColor = visualData.Style.TitleStyle.Foreground.Color,
				Text = visualData.Title,
				MaxWidth = visualData.Style.TitleStyle.MaxWidth,
			};
			// A missing title margin falls back to a default-constructed Thickness, as the date
			// margin does below.
			detailsTextVisual.Margin = visualData.Style.TitleStyle.Margin ?? new Thickness();
			detailsTextVisual.Name = VisualsIdGenerator.GenerateUniqueId(visualData.Id, VisualTimelineElementType.Milestone, VisualMilestoneElementPart.Details);
		    // A null hyperlink is replaced by a new Hyperlink, so the title always carries a
		    // non-null one.
		    detailsTextVisual.Hyperlink = visualData.Hyperlink ?? new Hyperlink();
		    detailsTextVisual.Visibility = visualData.Style.TitleStyle.IsVisible.AsVisibility();
		    PopulateTextVisualStyleAndDataContext(builderParameters, detailsTextVisual, visualData.Style.TitleStyle);

		    // Without a style date format, the date uses the resource format string with a '/'
		    // separator, date shown and time hidden.
		    var dateFormat = visualData.Style.DateFormat ?? new BrabetroDateFormat
			{
				FormatString = TextsResources.MilestoneDateFormat, 
				UseInternationalDateFormat = false, 
				Separator = '/',
				DateIsVisible = true,
				TimeIsVisible = false
			};
			dateVisual = new TextVisual
			{
				ForegroundColor = visualData.Style.DateStyle.Foreground.Color,
				Text = builderParameters.DateFormatter.FormatDate(visualData.Date, dateFormat),
				Visibility = visualData.Style.DateStyle.IsVisible.AsVisibility(),
                MaxWidth = visualData.Style.DateStyle.MaxWidth,
                Margin = visualData.Style.DateStyle.Margin ?? new Thickness(),
				Name = VisualsIdGenerator.GenerateUniqueId(visualData.Id, VisualTimelineElementType.Milestone, VisualMilestoneElementPart.Date)
			};
			PopulateTextVisualStyleAndDataContext(builderParameters, dateVisual, visualData.Style.DateStyle);

			var shapeType = visualData.Style.Shape.AsMilestoneShapeType();
			// The marker size comes from the layout parameters, given the style's size choice, the
			// shape and the custom width and height from ShapeStyle.
			var shapeSize = builderParameters.LayoutParameters.MilestoneLayoutParameters.GetShapeSize(visualData.Style.ShapeSize, visualData.Style.Shape, new Size(visualData.Style.ShapeStyle.Width, visualData.Style.ShapeStyle.Height));
			shapeVisual = new ShapeVisual
			{
				ShapeType = shapeType,				
				Background = visualData.Style.ShapeStyle.Background,
				ThreeDEffect = builderParameters.ThreeDEffect,
				Transform = GetTransformType(visualData, shapeType),
				HasReflection = false,
				MinWidth = shapeSize.Width,
				MinHeight = shapeSize.Height,
				MaxWidth = shapeSize.Width,
				MaxHeight = shapeSize.Height,
				Margin = GetConnectorMargin(visualData.Style),
				Name = VisualsIdGenerator.GenerateUniqueId(visualData.Id, VisualTimelineElementType.Milestone, VisualMilestoneElementPart.Shape),
				BorderStyle = visualData.Style.ShapeStyle.BorderStyle,
				Visibility = GetShapeVisibility(visualData.Style.Shape)
			};
			// Flags and callouts open toward one side, so the marker aligns to that side; the
			// vertical line aligns left; every other shape centres.
			switch (visualData.Style.Shape)
			{
				case MilestoneShapes.Connector:
				case MilestoneShapes.SolidArrow:
				case MilestoneShapes.OutlineArrow:
				case MilestoneShapes.ClosedLeftHalfRoundedRecCallout:
				case MilestoneShapes.ClosedLeftRoundedRecCallout:
				case MilestoneShapes.LineVertical:
					markerHorizontalAlignment = HorizontalAlignment.Left;
					break;
				case MilestoneShapes.ArrowLeft:
				case MilestoneShapes.ClosedRightHalfRoundedRecCallout:
					markerHorizontalAlignment = HorizontalAlignment.Right;
					break;
				default:
					markerHorizontalAlignment = HorizontalAlignment.Center;
					break;
			}

			// Text alignment and custom widths are applied after the alignment switch, just before
			// the title is returned.
			detailsTextVisual.HorizontalContentAlignment = visualData.Style.TitleStyle.HorizontalAlignment;
			dateVisual.HorizontalContentAlignment = visualData.Style.DateStyle.HorizontalAlignment;
			SetCustomWidth(visualData.Style.TitleStyle, detailsTextVisual);
			SetCustomWidth(visualData.Style.DateStyle, dateVisual);
			return detailsTextVisual;
		}

		/// <summary>
		/// A standalone milestone counts as below when IsBelowTimeband is set; a milestone on a
		/// task counts as below when PositionOnTask is Below. That flag and the shape type choose
		/// the layout transform.
		/// </summary>
		private static LayoutTransformTypes GetTransformType(Milestone visualData, ShapeTypes shapeType)
		{
			var isBelow = visualData.RelatedTaskId == Guid.Empty ? visualData.Style.IsBelowTimeband : visualData.Style.PositionOnTask == MilestoneOnTaskPosition.Below;
			return ExtensionMethods.ToLayoutTransformType(isBelow, shapeType);
		}

		/// <summary>
		/// Style padding applies only while at least one of title or date is visible; with both
		/// hidden, a default Thickness is returned.
		/// </summary>
		private static Thickness GetDetailsPadding(Milestone visualData)
		{
			if (visualData.Style.TitleStyle.IsVisible || visualData.Style.DateStyle.IsVisible)
			{
				return visualData.Style.Padding ?? new Thickness();
			}

			return new Thickness();
		}

		/// <summary>
		/// Left-opening callouts add the connector's right margin to the left side, e.g. Left 4
		/// with ConnectorMargin.Right 6 gives Left 10. The right-opening callout adds the
		/// connector's left margin to the right side. The vertical line ignores the style and gets
		/// a fixed left margin of 1, and every other shape keeps the style margin.
		/// </summary>
		private Thickness GetConnectorMargin(MilestoneStyle style)
		{
			var regularMargin = style.ShapeStyle.Margin;
			switch (style.Shape)
			{
				case MilestoneShapes.ClosedLeftHalfRoundedRecCallout:
				case MilestoneShapes.ClosedLeftRoundedRecCallout:
					return new Thickness(regularMargin.Left + style.ConnectorMargin.Right, regularMargin.Top, regularMargin.Right, regularMargin.Bottom);

				case MilestoneShapes.ClosedRightHalfRoundedRecCallout:
					return new Thickness(regularMargin.Left, regularMargin.Top, regularMargin.Right + style.ConnectorMargin.Left, regularMargin.Bottom);

				case MilestoneShapes.LineVertical:
					return new Thickness(1, 0, 0, 0);

				default:
					return regularMargin;
			}
		}

		/// <summary>
		/// Only the vertical line gets ChildVisibility; every other shape is Visible.
		/// </summary>
		private Visibility GetShapeVisibility(MilestoneShapes shape)
		{
			switch (shape)
			{
				case MilestoneShapes.LineVertical:				
					return Visibility.ChildVisibility;

				default:
					return Visibility.Visible;
			}
		}
	}
}
