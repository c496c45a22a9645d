/*
 * Sets up the table of position rules for task elements. Hidden and Opposite each get a separate
 * FarLeftTaskElementPositionRule instance. The table is built in the constructor, so it is filled
 * before first use.
 */
using System.Collections.Generic;
using LORBEREL.Common;
using LORBEREL.Common.Dom.Styles;
using LORBEREL.Core.Visuals.TaskSlots.PositioningController;

namespace LORBEREL.Schemas.Default6.AutomaticLayout
{
    /// <summary>
    /// Like the far-edge controller, but here both Opposite and Hidden resolve to the far-left
    /// rule, so Hidden, like Opposite, holds only a title.
    /// </summary>
    internal sealed class FarTaskPositionController : TaskElementPositioningControllerBase
    {
        public FarTaskPositionController(TaskStyle taskStyle)
            : base(taskStyle)
        {
            // Fills the table at construction so lookups work before any explicit reset.
            ResetPositions();
        }

        public override void ResetPositions()
        {
            // Each call builds a new dictionary with new rule instances, replacing the previous
            // table.
            AvailablePositions = new Dictionary<TaskElementPositions, TaskElementPositionRule>
            {
                { TaskElementPositions.FarLeft, new TaskElementPositionRule() },
                { TaskElementPositions.Above, new AboveTaskElementPositionRule()},
                { TaskElementPositions.FarRight, new TaskElementPositionRule() },
                { TaskElementPositions.Below, new BelowTaskElementPositionRule()},
                { TaskElementPositions.Center, new CenterTaskElementPositionRule() },
                { TaskElementPositions.Opposite, new FarLeftTaskElementPositionRule() },
                { TaskElementPositions.Hidden, new FarLeftTaskElementPositionRule() }
            };
        }
    }
}
