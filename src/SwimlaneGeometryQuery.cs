/*
 * Answers geometry queries about a laid-out timeline by walking its visual tree: the top swimlanes
 * panel first, then the bottom one, through each swimlane's rows to the items in them. Tasks and
 * swimlane milestones are matched by item type and id. Milestones attached to a task are searched
 * for in the related-milestone panels of task visuals that are TaskVisualExtended. The answers are
 * read from the positions and desired widths the visuals hold from their last measure and arrange.
 */
using log4net;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LORBEREL.Core.Visuals
{
	public class SwimlaneGeometryQuery : IGeometryQuery
	{
		public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly TimelineVisual timelineVisual;

		public SwimlaneGeometryQuery(TimelineVisual visual)
		{
			this.timelineVisual = visual;
		}

		public TaskVisual GetTaskVisual(Task task)
		{
			// The top panel is searched first, so a match there is returned even if the bottom
			// panel holds the same id.
			var swimlaneItemVisual = FindItemVisual(timelineVisual.TopSwimlanesPanel, task.Id)
				?? FindItemVisual(timelineVisual.BottomSwimlanesPanel, task.Id);

			// Null when neither panel holds the task.
			return swimlaneItemVisual?.LegacyTask;
		}

		public double? GetTaskTextElementWidth(Task task, TaskElementType taskElementType)
		{
			var taskVisual = GetTaskVisual(task);

			if (taskVisual == null)
			{
				return null;
			}

			// Slots and their elements are scanned in order, and the first element of the
			// requested type gives the width.
			foreach (TaskTextSlot slot in taskVisual.TextSlotManager)
			{
				foreach (var element in slot.GetTaskElements())
				{
					if (element.Type == taskElementType)
					{
						return element.DesiredWidth;
					}
				}
			}

			// Reached when the task visual exists but none of its slots holds an element of that
			// type.
			Logger.Debug($"Could not get desired with for task {task.Id} and element type {taskElementType}");
			return null;
		}

		/// <summary>
		/// Returns the Task of the first item that is a task with this id, scanning swimlane by
		/// swimlane and row by row, or null if there is none.
		/// </summary>
		private SwimlaneTaskVisual FindItemVisual(SwimlanesPanel swimlanesPanel, Guid taskId)
		{
			foreach (var swimlaneVisual in swimlanesPanel.Items)
			{
				foreach (var swimlaneRowVisual in swimlaneVisual.ItemsPanel.Items)
				{
					var swimlaneItemVisual = swimlaneRowVisual.Items.FirstOrDefault(i => IsTaskAndHasSameId(i, taskId));

					if (swimlaneItemVisual != null)
					{
						return swimlaneItemVisual.Task;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same walk as FindItemVisual, but it matches milestone items and returns their Milestone.
		/// </summary>
		private SwimlaneMilestoneVisual FindMilestoneVisual(SwimlanesPanel swimlanesPanel, Guid milestoneId)
		{
			foreach (var swimlaneVisual in swimlanesPanel.Items)
			{
				foreach (var swimlaneRowVisual in swimlaneVisual.ItemsPanel.Items)
				{
					var swimlaneItemVisual = swimlaneRowVisual.Items.FirstOrDefault(i => IsMilestoneAndHasSameId(i, milestoneId));

					if (swimlaneItemVisual != null)
					{
						return swimlaneItemVisual.Milestone;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Attached milestones take the width of the title element inside Details, while swimlane
		/// milestones use their own Title.
		/// </summary>
		public double GetMilestoneTitleWidth(IMilestoneAcceptChanges milestone, bool isAttachedMilestone)
		{
			if (isAttachedMilestone)
			{
				return GetMilestoneVisual<MilestoneVisual>(milestone, isAttachedMilestone).Details.TitleTextElement.DesiredWidth;
			}
			else
			{
				return GetMilestoneVisual<SwimlaneMilestoneVisual>(milestone, isAttachedMilestone).Title.DesiredWidth;
			}
		}

		/// <summary>
		/// Because of the as cast, the result is null when nothing is found and also when the found
		/// visual is not a T.
		/// </summary>
		public T GetMilestoneVisual<T>(IMilestoneAcceptChanges milestone, bool isAttachedMilestone) where T : class
		{
			if (isAttachedMilestone)
			{
				return FindMilestoneForTask(milestone) as T;
			}
			else
			{
				return FindMilestoneVisual(milestone) as T;
			}
		}

		private SwimlaneMilestoneVisual FindMilestoneVisual(IMilestoneAcceptChanges milestone)
		{
			return FindMilestoneVisual(timelineVisual.TopSwimlanesPanel, milestone.Id)
				?? FindMilestoneVisual(timelineVisual.BottomSwimlanesPanel, milestone.Id);
		}

		/// <summary>
		/// Collects all task items in both panels whose LegacyTask is a TaskVisualExtended. Union
		/// drops any row that appears in both panels. It then returns the first related milestone
		/// with a matching DataContext id, checking each task's top panel before its bottom panel.
		/// </summary>
		private MilestoneVisual FindMilestoneForTask(IMilestoneAcceptChanges milestone)
		{
			var tasks = timelineVisual.TopSwimlanesPanel.Items
				.SelectMany(s => s.ItemsPanel)
				.Union(timelineVisual.BottomSwimlanesPanel.Items.SelectMany(s => s.ItemsPanel))
				.SelectMany(r => r.Items)
				.Where(i => i.VisualType == SwimlaneItemType.Task && i.Task.LegacyTask is TaskVisualExtended)
				.ToList();

			foreach (var swimlaneItemVisual in tasks)
			{
				var taskVisualExtended = (TaskVisualExtended)swimlaneItemVisual.Task.LegacyTask;
				var attachedMilestoneVisual =
					taskVisualExtended.TopRelatedMilestonesPanel.Items.FirstOrDefault(m => m.DataContext.Id == milestone.Id)
					?? taskVisualExtended.BottomRelatedMilestonesPanel.Items.FirstOrDefault(m => m.DataContext.Id == milestone.Id);

				if (attachedMilestoneVisual != null)
				{
					return attachedMilestoneVisual;
				}
			}

			return null;
		}

		/// <summary>
		/// Bottom edge of the timeband: its top Y plus the height of its scale container. For
		/// example, Y 40 and height 25 give 65.
		/// </summary>
		public double GetTimebandBottom()
		{
			return timelineVisual.Timeband.Position.Y + timelineVisual.Timeband.ScaleContainer.Size.Height;
		}

		public List<Visual> GetFlattenTimelineVisuals()
		{
			return GetFlattenChildren(timelineVisual.VisualChildren);
		}

		/// <summary>
		/// Works depth first and keeps only leaves: a childless child is added, and a child with
		/// children is replaced by its own leaves. For example, A(B, C) followed by D yields B, C,
		/// D.
		/// </summary>
		private List<Visual> GetFlattenChildren(List<Visual> children)
		{
			var result = new List<Visual>();

			foreach (var child in children)
			{
				if (child.VisualChildren.Count == 0)
				{
					result.Add(child);
				}
				else
				{
					result.AddRange(GetFlattenChildren(child.VisualChildren));
				}
			}

			return result;
		}

		/// <summary>
		/// Both the type and the id must match, so a milestone with the same id is never returned
		/// as a task.
		/// </summary>
		private static bool IsTaskAndHasSameId(SwimlaneItemVisual item, Guid taskId)
		{
			return item.VisualType == SwimlaneItemType.Task
				&& item.Id == taskId;
		}

		private static bool IsMilestoneAndHasSameId(SwimlaneItemVisual item, Guid milestoneId)
		{
			return item.VisualType == SwimlaneItemType.Milestone
				&& item.Id == milestoneId;
		}

		/// <summary>
		/// An attached milestone is read from its MilestoneVisual, others from their
		/// SwimlaneMilestoneVisual.
		/// </summary>
		public double GetFlagMilestoneMarkerTop(IMilestoneAcceptChanges milestone, bool isAttachedMilestone)
		{
			if (isAttachedMilestone)
			{
				return GetMilestoneVisual<MilestoneVisual>(milestone, isAttachedMilestone).Marker.Position.Y;
			}
			var milestoneVisual = GetMilestoneVisual<SwimlaneMilestoneVisual>(milestone, isAttachedMilestone);
			return milestoneVisual.Marker.Position.Y;
		}

		/// <summary>
		/// Uses the same attached versus swimlane split as the title width.
		/// </summary>
		public double GetMilestoneTitleTop(IMilestoneAcceptChanges milestone, bool isAttachedMilestone)
		{
			if (isAttachedMilestone)
			{
				return GetMilestoneVisual<MilestoneVisual>(milestone, isAttachedMilestone).Details.TitleTextElement.Position.Y;
			}
			var milestoneVisual = GetMilestoneVisual<SwimlaneMilestoneVisual>(milestone, isAttachedMilestone);
			return milestoneVisual.Title.Position.Y;
		}
	}
}
