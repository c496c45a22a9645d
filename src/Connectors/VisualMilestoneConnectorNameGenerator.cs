/*
 * Produces connector visual names for milestones through VisualsIdGenerator, choosing between the
 * swimlane-attached milestone scheme and the plain milestone scheme. Both methods make the same
 * two calls. GetConnectorName chooses by a bool, and GenerateSegmentName chooses by a
 * ConnectedTimelineElement.
 */
using LORBEREL.Common;
using System;

namespace LORBEREL.Core.Visuals.Connectors
{
    #region Type Name Generation Class

    public static class VisualMilestoneConnectorNameGenerator
    {
        #region Externals

        /// <summary>
        /// Given a milestone element Id generates a string adding Connector id
        /// </summary>
        public static string GetConnectorName(Guid mId, bool isSwimlaneAttachedMilestone)
        {
            return isSwimlaneAttachedMilestone
                ? VisualsIdGenerator.GenerateUniqueId(mId, VisualTimelineElementType.SwimlaneMilestoneLine, VisualSwimlaneAttachedMilestoneElementPart.Connector)
                : VisualsIdGenerator.GenerateUniqueId(mId, VisualTimelineElementType.Milestone, VisualMilestoneElementPart.Connector);
        }

        /// <summary>
        /// Only SwimlaneMilestoneOnTask selects the swimlane scheme; every other
        /// ConnectedTimelineElement value takes the milestone form.
        /// </summary>
        public static string GenerateSegmentName(Guid milestoneId, ConnectedTimelineElement connectedElement)
        {
            return connectedElement == ConnectedTimelineElement.SwimlaneMilestoneOnTask
                ? VisualsIdGenerator.GenerateUniqueId(milestoneId, VisualTimelineElementType.SwimlaneMilestoneLine,
                    VisualSwimlaneAttachedMilestoneElementPart.Connector)
                : VisualsIdGenerator.GenerateUniqueId(milestoneId, VisualTimelineElementType.Milestone,
                    VisualMilestoneElementPart.Connector);
        }

        #endregion
    }

    #endregion
}
