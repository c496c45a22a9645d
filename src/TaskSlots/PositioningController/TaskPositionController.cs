/*
 * Builds the slot table for tasks that are neither grouped nor swimlanes: seven positions, each
 * with a new rule object, including FarLeft. The constructor fills the table at once, so the base
 * class's Initialize and SetElementInPosition index a filled dictionary.
 */
namespace LORBEREL.Core.Visuals.TaskSlots.PositioningController
{
    using System.Collections.Generic;
    using LORBEREL.Common;
    using LORBEREL.Common.Dom.Styles;

    internal sealed class TaskPositionController : TaskElementPositioningControllerBase
    {
        public TaskPositionController(TaskStyle taskStyle)
            : base(taskStyle)
        {
            // ResetPositions runs after the base constructor has stored the style, so the table is
            // ready before Initialize.
            this.ResetPositions();
        }

        public override void ResetPositions()
        {
            // FarLeft is listed first, so when it is not the excluded position and its rule
            // accepts the element, GetFirstFreePosition can return it ahead of every other slot.
            // Calling this again discards all current assignments, and Initialize must be
            // repeated.
            AvailablePositions = new Dictionary<TaskElementPositions, TaskElementPositionRule>()
                                 {
                                     {
                                         TaskElementPositions.FarLeft,
                                         new FarLeftTaskElementPositionRule()
                                     },
                                     {
                                         TaskElementPositions.Center,
                                         new CenterTaskElementPositionRule()
                                     },
                                     {
                                         TaskElementPositions.UpperLeft,
                                         new TaskElementPositionRule()
                                     },
                                     {
                                         TaskElementPositions.LowerRight,
                                         new TaskElementPositionRule()
                                     },
                                     {
                                         TaskElementPositions.Above,
                                         new AboveTaskElementPositionRule()
                                     },
                                     {
                                         TaskElementPositions.Below,
                                         new BelowTaskElementPositionRule()
                                     },
                                     {
                                         TaskElementPositions.Hidden,
                                         new HiddenTaskElementPositionRule()
                                     }
                                 };
        }
    }
}
