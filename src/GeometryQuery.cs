/*
 * Answers position and width queries about one timeline visual given at construction, finding task
 * and milestone visuals in its top or bottom panels by id and reading their positions or desired
 * widths. A milestone is looked up either in the milestone panels, trying its own side first, or,
 * when attached, among the related-milestone panels of extended task visuals. The visual tree can
 * also be flattened to its leaf visuals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using LORBEREL.Common;
using LORBEREL.Common.Dom;

namespace LORBEREL.Core.Visuals
{
    public class GeometryQuery : IGeometryQuery
    {
        readonly TimelineVisual _visual;
        
        public GeometryQuery(TimelineVisual visual)
        {
            _visual = visual;
        }

        public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public double GetMilestoneTitleTop(IMilestoneAcceptChanges milestone, bool isAttachedMilestone)
        {
            var visual = GetMilestoneVisual<MilestoneVisual>(milestone, isAttachedMilestone);
            // There is no null check here: the milestone is expected to have a MilestoneVisual, on
            // either side or among the attached ones.
            return visual.Details.TitleTextElement.Position.Y;
        }

        public double GetMilestoneTitleWidth(IMilestoneAcceptChanges milestone, bool isAttachedMilestone)
        {
            var visual = GetMilestoneVisual<MilestoneVisual>(milestone, isAttachedMilestone);
            return visual.Details.TitleTextElement.DesiredWidth;
        }

        public double? GetTaskTextElementWidth(Task task, TaskElementType taskElementType)
        {
            var visual = GetTaskVisual(task);
            if (visual == null) return null;
            // Slots and their elements are searched in order, and the first element of the
            // requested type wins. The cast to double? makes an empty search give null rather than
            // 0.
            double? width = (from slot in visual.TextSlotManager
                            from elem in slot.GetTaskElements()
                            where elem.Type == taskElementType
                            select (double?)elem.DesiredWidth).FirstOrDefault();

            if (width == null)
            {
                // This is logged only when the task visual exists but has no element of that type.
                Logger.Debug($"Task ({task.Id}) TaskTextElement with TaskElementType '{taskElementType}' was not found.");
            }

            return width;
        }

        MilestonePanel GetMilestonePanel(bool isBelowTimeband)
        {
            return isBelowTimeband ? _visual.BottomMilestonePanel : _visual.TopMilestonePanel;
        }

        public double GetFlagMilestoneMarkerTop(IMilestoneAcceptChanges milestone, bool isAttachedMilestone)
        {
            return GetMilestoneVisual<MilestoneVisual>(milestone, isAttachedMilestone).Marker.Position.Y;
        }

        public T GetMilestoneVisual<T>(IMilestoneAcceptChanges milestone, bool isAttachedMilestone) where T:class
        {
            // The as-cast gives null when nothing is found or when the visual is not a T.
            return isAttachedMilestone ? GetRelatedMilestone(milestone.Id) as T : GetMileStone<T>(milestone);
        }

        T GetMileStone<T>(IMilestoneAcceptChanges milestone) where T:class
        {
            // When the panel on the milestone's own side yields null, the other side is tried.
            var visual = GetMilestonePanel(milestone.IsBelowTimeband)[milestone.Id] ?? GetMilestonePanel(!milestone.IsBelowTimeband)[milestone.Id];
            return visual as T;
        }

        MilestoneVisual GetRelatedMilestone(Guid milestoneId)
        {
            var topTasks = _visual.TopTaskPanel.Items.OfType<TaskVisualExtended>();
            var bottomTasks = _visual.BottomTaskPanel.Items.OfType<TaskVisualExtended>();
            // Only TaskVisualExtended items are searched, and top and bottom tasks are merged with
            // Union. Each task's bottom related milestones come before its top ones, and the first
            // visual whose DataContext.Id matches wins; null when none does.
            var milestone = topTasks.Union(bottomTasks).SelectMany(t => t.BottomRelatedMilestonesPanel.Items.Concat(t.TopRelatedMilestonesPanel.Items)).ToList()
                            .FirstOrDefault(m => m.DataContext.Id == milestoneId);
            return milestone;
        }

        public double GetTimebandBottom()
        {
            // The bottom is the timeband's Y plus the height of its scale container, not of the
            // timeband itself.
            return _visual.Timeband.Position.Y + _visual.Timeband.ScaleContainer.Size.Height;
        }

        TaskPanel GetTaskPanel(bool isBelow)
        {
            return isBelow ? _visual.BottomTaskPanel : _visual.TopTaskPanel;
        }

        public TaskVisual GetTaskVisual(Task task)
        {
            // The panel side comes from the task's style.
            return GetTaskPanel(task.Style.IsBelowTimeband)[task.Id];
        }

        public List<Visual> GetFlattenTimelineVisuals()
        {
            return Flatten(_visual.VisualChildren);
        }

        List<Visual> Flatten(List<Visual> visuals)
        {
            var result = new List<Visual>();
            // Works depth-first in child order and keeps only leaves: a visual with children is
            // replaced by its descendants' leaves. Example: children A, and B holding C and D,
            // give A, C, D.
            foreach (var visual in visuals)
            {
                if (visual.VisualChildren.Count == 0)
                {
                    result.Add(visual);
                    continue;
                }
                result.AddRange(Flatten(visual.VisualChildren));
            }
            return result;
        }
    }
}
