/*
 * Builds the slot table for grouped tasks that are not swimlanes: seven positions, each with a new
 * rule object, including FarLeft. The constructor fills the table at once, so the base class's
 * Initialize and SetElementInPosition index a filled dictionary. A style may name any of these
 * positions without Initialize throwing.
 */
namespace LORBEREL.Core.Visuals.TaskSlots.PositioningController
{
    using System.Collections.Generic;
    using LORBEREL.Common;
    using LORBEREL.Common.Dom.Styles;

    internal sealed class GroupedTaskPositionController : TaskElementPositioningControllerBase
    {
        public GroupedTaskPositionController(TaskStyle taskStyle)
            : base(taskStyle)
        {
            // ResetPositions runs after the base constructor has stored the style, so the table is
            // ready before Initialize is called.
            this.ResetPositions();
        }

        public override void ResetPositions()
        {
            // FarLeft is listed after the corner slots and just before Hidden.
            // GetFirstFreePosition takes the first free key in enumeration order, so FarLeft can
            // only be chosen when the slots ahead of it refuse the element. Calling this again
            // discards all current assignments.
            AvailablePositions = new Dictionary<TaskElementPositions, TaskElementPositionRule>()
                                 {
                                     {
                                         TaskElementPositions.Center,
                                         new CenterTaskElementPositionRule()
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
                                         TaskElementPositions.UpperLeft,
                                         new TaskElementPositionRule()
                                     },
                                     {
                                         TaskElementPositions.LowerRight,
                                         new TaskElementPositionRule()
                                     },
                                     {
                                         TaskElementPositions.FarLeft,
                                         new FarLeftTaskElementPositionRule()
                                     },
                                     {
                                         TaskElementPositions.Hidden,
                                         new HiddenTaskElementPositionRule()
                                     }
                                 };
        }
    }
}
