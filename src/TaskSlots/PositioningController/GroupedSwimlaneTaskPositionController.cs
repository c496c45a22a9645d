/*
 * Builds the slot table for grouped swimlane tasks: six positions, each paired with a new rule
 * object, and no FarLeft entry. The constructor fills the table at once, so the base class's
 * Initialize and SetElementInPosition index a filled dictionary. A style that names FarLeft makes
 * those indexers throw KeyNotFoundException.
 */
namespace LORBEREL.Core.Visuals.TaskSlots.PositioningController
{
    using System.Collections.Generic;
    using LORBEREL.Common;
    using LORBEREL.Common.Dom.Styles;

    internal sealed class GroupedSwimlaneTaskPositionController : TaskElementPositioningControllerBase
    {
        public GroupedSwimlaneTaskPositionController(TaskStyle taskStyle)
            : base(taskStyle)
        {
            // ResetPositions is called here, after the base constructor has stored the style, so
            // the table exists before any other member runs.
            this.ResetPositions();
        }

        public override void ResetPositions()
        {
            // Replacing the dictionary drops every element assignment the old rules held, so
            // Initialize must run again afterwards. GetFirstFreePosition takes the first free key
            // in the dictionary's enumeration order, so the order listed here can decide where a
            // displaced element lands.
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
                                         TaskElementPositions.Hidden,
                                         new HiddenTaskElementPositionRule()
                                     }
                                 };
        }
    }
}
