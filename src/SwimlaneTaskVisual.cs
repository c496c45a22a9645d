/*
 * Renders a swimlane task by wrapping a legacy TaskVisual. The nested Builder creates the wrapper,
 * builds the legacy visual from the task definition with its visible attached milestones, and
 * renames the legacy parts with swimlane-specific ids. Measure turns the task's date range into a
 * marker width through ScaleTransformation, applies a minimum, and places the marker within
 * MarkerRectangle before measuring the legacy task. Arrange then sets the marker's left to the
 * left slot's width and puts the legacy task at the origin. ScaleTransformation and
 * MarkerRectangle must be set before measuring.
 */
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Core.Impa.ScaleTransformation;

namespace LORBEREL.Core.Visuals
{
	public class SwimlaneTaskVisual : DataBoundVisual<SwimlaneTask>
	{
		public TaskVisual LegacyTask
		{
			get => _legacyTask;
			set => SetVisualChild(ref _legacyTask, value);
		}

		public IScaleTransformation ScaleTransformation { get; set; }

		public Rectangle MarkerRectangle { get; set; }

		public class Builder
		{
			private readonly SwimlaneTask _task;
			private readonly BuilderParameters _builderParameters;

			public Builder(SwimlaneTask task, BuilderParameters builderParameters)
			{
				_task = task;
				_builderParameters = builderParameters;
			}

			public SwimlaneTaskVisual CreateVisual()
			{
				// TaskMarkerMinWidth is copied from the layout parameters at build time, so later
				// changes to those parameters do not reach this visual.
				var taskVisual =
					new SwimlaneTaskVisual
					{
						DataContext = _task,
						TaskMarkerMinWidth = _builderParameters.LayoutParameters.TaskLayoutParameters.TaskMarkerMinWidth
					};

				// Only attached milestones whose style is visible become related items; ToList
				// takes a snapshot of them.
				var legacyTaskbuilder =
					new TaskVisual.Builder
					{
						RelatedItems = _task.AttachedMilestones.Where(x => x.Style.IsVisible).ToList()
					};

				var legacyTaskVisual = legacyTaskbuilder.CreateVisual(_task.TaskDefinition, _builderParameters);

				taskVisual.LegacyTask = legacyTaskVisual;

				// Renaming runs after the legacy visual is built, so its marker, labels and
				// milestone panels already exist to be named.
				ConfigureTaskForSwimlane(legacyTaskVisual);

				return taskVisual;
			}

			private void ConfigureTaskForSwimlane(TaskVisual legacyTaskVisual)
			{
				var taskDefinition = _task.TaskDefinition;

				// Each name is made from the task definition's Id, the SwimlaneTask element type
				// and the part kind.
				legacyTaskVisual.Marker.Name = VisualsIdGenerator.GenerateUniqueId(taskDefinition.Id, VisualTimelineElementType.SwimlaneTask,
					VisualSwimlaneTaskElementPart.Marker);
				legacyTaskVisual.Title.Name = VisualsIdGenerator.GenerateUniqueId(taskDefinition.Id, VisualTimelineElementType.SwimlaneTask,
					VisualSwimlaneTaskElementPart.Title);
				legacyTaskVisual.StartDate.Name = VisualsIdGenerator.GenerateUniqueId(taskDefinition.Id, VisualTimelineElementType.SwimlaneTask,
					VisualSwimlaneTaskElementPart.StartDate);
				legacyTaskVisual.EndDate.Name = VisualsIdGenerator.GenerateUniqueId(taskDefinition.Id, VisualTimelineElementType.SwimlaneTask,
					VisualSwimlaneTaskElementPart.EndDate);
				legacyTaskVisual.JoinedDate.Name = VisualsIdGenerator.GenerateUniqueId(taskDefinition.Id, VisualTimelineElementType.SwimlaneTask,
					VisualSwimlaneTaskElementPart.JoinedDate);
				legacyTaskVisual.Duration.Name = VisualsIdGenerator.GenerateUniqueId(taskDefinition.Id, VisualTimelineElementType.SwimlaneTask,
					VisualSwimlaneTaskElementPart.Duration);
				legacyTaskVisual.PercentageCompletedText.Name = VisualsIdGenerator.GenerateUniqueId(taskDefinition.Id, VisualTimelineElementType.SwimlaneTask,
					VisualSwimlaneTaskElementPart.PercentCompleteText);
				legacyTaskVisual.PercentageCompleteShapeElement.Name = VisualsIdGenerator.GenerateUniqueId(taskDefinition.Id, VisualTimelineElementType.SwimlaneTask,
					VisualSwimlaneTaskElementPart.PercentCompleteShape);

				SetAttachedMilestonesNames(legacyTaskVisual);
			}

			/// <summary>
			/// Only a TaskVisualExtended has related-milestone panels; a plain TaskVisual is left
			/// as it is.
			/// </summary>
			private static void SetAttachedMilestonesNames(TaskVisual visual)
			{
				var visualExtended = visual as TaskVisualExtended;

				if (visualExtended != null)
				{
					foreach (var milestone in visualExtended.TopRelatedMilestonesPanel)
					{
						SetMilestoneNames(milestone);
					}

					foreach (var milestone in visualExtended.BottomRelatedMilestonesPanel)
					{
						SetMilestoneNames(milestone);
					}
				}
			}

			/// <summary>
			/// Ids here come from each milestone's own DataContext Id under the
			/// SwimlaneAttachedMilestone type, not from the task.
			/// </summary>
			private static void SetMilestoneNames(MilestoneVisual visual)
			{
				visual.Marker.Name = VisualsIdGenerator.GenerateUniqueId(visual.DataContext.Id,
					VisualTimelineElementType.SwimlaneAttachedMilestone, VisualSwimlaneAttachedMilestoneElementPart.Marker);
				visual.Details.TitleTextElement.Name = VisualsIdGenerator.GenerateUniqueId(visual.DataContext.Id,
					VisualTimelineElementType.SwimlaneAttachedMilestone, VisualSwimlaneAttachedMilestoneElementPart.Title);
				visual.Details.DateTextElement.Name = VisualsIdGenerator.GenerateUniqueId(visual.DataContext.Id,
					VisualTimelineElementType.SwimlaneAttachedMilestone, VisualSwimlaneAttachedMilestoneElementPart.Date);
			}
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			var taskRange = new DateTimeRange() { Start = DataContext.TaskDefinition.StartDate, End = DataContext.TaskDefinition.EndDate };
			// The width comes from the start-to-end range scaled against the marker rectangle's
			// width.
			var taskWidth = ScaleTransformation.DateRangeToSegmentWidth(taskRange, MarkerRectangle.Size.Width);

			// For example, a range that scales to 2 with TaskMarkerMinWidth 6 gives a marker 6
			// wide.
			if (taskWidth < TaskMarkerMinWidth)
			{
				taskWidth = TaskMarkerMinWidth;
			}

			// The left edge is the rectangle's X plus the start date's offset within it. It reads
			// LegacyTask.DataContext.StartDate, not the swimlane task definition that was used for
			// the width.
			LegacyTask.Marker.Left = MarkerRectangle.Position.X + ScaleTransformation.DateToSegmentPosition(LegacyTask.DataContext.StartDate, MarkerRectangle.Size.Width);
			// Equal MinWidth and MaxWidth pin the marker to exactly taskWidth, and the
			// percent-complete shape is capped at the same width.
			LegacyTask.Marker.MinWidth = taskWidth;
			LegacyTask.Marker.MaxWidth = taskWidth;
			LegacyTask.PercentageCompleteShapeElement.MaxWidth = taskWidth;

			LegacyTask.Measure(availableSize);

			// The result is the legacy task's desired size, so the legacy task must be measured
			// after the marker settings above.
			return LegacyTask.DesiredSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			// This replaces the Left set during measure with the left slot's desired width, in the
			// legacy task's own coordinates.
			LegacyTask.Marker.Left = LegacyTask.LeftSlot.DesiredWidth;
			LegacyTask.Arrange(LegacyTask.DesiredSize);
			// Position is set after Arrange to keep the legacy task at this visual's origin.
			LegacyTask.Position = new Point(0, 0);

			return LegacyTask.Size;
		}

		private TaskVisual _legacyTask;
		private double _taskMarkerMinWidth;

		/// <summary>
		/// Lower bound on the marker width used during measure; the Builder sets it.
		/// </summary>
		public double TaskMarkerMinWidth
		{
			get { return _taskMarkerMinWidth; }
			set { _taskMarkerMinWidth = value; }
		}
	}
}
