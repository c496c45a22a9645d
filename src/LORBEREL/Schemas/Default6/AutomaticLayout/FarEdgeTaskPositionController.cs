/*
 * Sets up the table of position rules for task elements. FarLeft and FarRight both use the plain
 * base rule, while Center, Above and Below use their own rules. The table is built in the
 * constructor, so it is filled before first use.
 */
using System.Collections.Generic;
using LORBEREL.Common;
using LORBEREL.Common.Dom.Styles;
using LORBEREL.Core.Visuals.TaskSlots.PositioningController;

namespace LORBEREL.Schemas.Default6.AutomaticLayout
{
    /// <summary>
    /// Maps each position it serves to the rule that governs it. Opposite uses the far-left
    /// rule, and Hidden keeps its own hidden rule.
    /// </summary>
    internal sealed class FarEdgeTaskPositionController : TaskElementPositioningControllerBase
    {
        public FarEdgeTaskPositionController(TaskStyle taskStyle)
            : base(taskStyle)
        {
            // Without this call, AvailablePositions would hold no entries from this controller.
            ResetPositions();
        }

        public override void ResetPositions()
        {
            // Each call replaces the whole table with new rule instances, discarding any state
            // held by the rules it had before.
            AvailablePositions = new Dictionary<TaskElementPositions, TaskElementPositionRule>
            {
                { TaskElementPositions.FarLeft, new TaskElementPositionRule() },
                { TaskElementPositions.FarRight, new TaskElementPositionRule() },
                { TaskElementPositions.Center, new CenterTaskElementPositionRule() },
                { TaskElementPositions.Above, new AboveTaskElementPositionRule()},
                { TaskElementPositions.Below, new BelowTaskElementPositionRule()},
                { TaskElementPositions.Hidden, new HiddenTaskElementPositionRule() },
                { TaskElementPositions.Opposite, new FarLeftTaskElementPositionRule() }
            };
        }
    }
}
