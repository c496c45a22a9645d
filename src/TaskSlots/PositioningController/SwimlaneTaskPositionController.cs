/*
 * Builds the slot table for swimlane tasks that are not grouped: six positions, each with a new
 * rule object, and no FarLeft. The constructor fills the table at once, so the base class's
 * Initialize and SetElementInPosition index a filled dictionary. A style naming FarLeft makes
 * those indexers throw KeyNotFoundException.
 */
namespace LORBEREL.Core.Visuals.TaskSlots.PositioningController
{
    using System.Collections.Generic;
    using LORBEREL.Common;
    using LORBEREL.Common.Dom.Styles;

    internal sealed class SwimlaneTaskPositionController : TaskElementPositioningControllerBase
    {
        public SwimlaneTaskPositionController(TaskStyle taskStyle)
            : base(taskStyle)
        {
            // ResetPositions runs after the base constructor has stored the style.
            this.ResetPositions();
        }

        public override void ResetPositions()
        {
            // Here the corner slots come before Above and Below. Because GetFirstFreePosition
            // scans keys in enumeration order, this can send a displaced element to a corner where
            // the grouped swimlane table would pick Above. Calling this again discards all
            // assignments.
            AvailablePositions = new Dictionary<TaskElementPositions, TaskElementPositionRule>()
                                 {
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
