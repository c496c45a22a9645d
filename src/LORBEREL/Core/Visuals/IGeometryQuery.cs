/*
 * Interface for queries over timeline visuals: a task's visual and text element widths, milestone
 * title widths and tops, flag marker tops, a milestone's visual of a requested type, the time band
 * bottom, and a flat list of visuals. The milestone queries also take a flag saying whether the
 * milestone is attached.
 */
using System.Collections.Generic;
using LORBEREL.Common;
using LORBEREL.Common.Dom;

namespace LORBEREL.Core.Visuals
{
    public interface IGeometryQuery
    {
        TaskVisual GetTaskVisual(Task task);

        double? GetTaskTextElementWidth(Task task, TaskElementType taskElementType);

        double GetMilestoneTitleWidth(IMilestoneAcceptChanges milestone, bool isAttachedMilestone);

        double GetMilestoneTitleTop(IMilestoneAcceptChanges milestone, bool isAttachedMilestone);

        double GetFlagMilestoneMarkerTop(IMilestoneAcceptChanges milestone, bool isAttachedMilestone);

        T GetMilestoneVisual<T>(IMilestoneAcceptChanges milestone, bool isAttachedMilestone) where T : class;

        double GetTimebandBottom();

        List<Visual> GetFlattenTimelineVisuals();
    }
}
