/*
 * Picks one of four slot tables from the grouping and swimlane flags, or one of two controllers
 * from the AutomaticLayout schema. It keeps the last controller made so that disposing the factory
 * disposes it. Disposing a controller writes its positions into the TaskStyle, so the factory's
 * Dispose is what commits placement changes.
 */
namespace LORBEREL.Core.Visuals.TaskSlots.PositioningController
{

    using System;
    using LORBEREL.Common.Dom.Styles;

    public class TaskElementPositioningFactory : IDisposable
    {
        /// <summary>
        /// Each Create call overwrites this, so only the most recently created controller is
        /// disposed. Calling Dispose before any Create finds null and throws
        /// NullReferenceException.
        /// </summary>
        private ITaskElementPositioningController _controller;

        public TaskElementPositioningFactory()
        {

        }

        public ITaskElementPositioningController CreateTaskElementPositioningController(
            TaskStyle taskStyle,
            bool isGrouped,
            bool isSwimlaneTask)
        {
            // Grouped and swimlane together select GroupedSwimlaneTaskPositionController. Grouped
            // alone selects GroupedTaskPositionController, which has FarLeft. Swimlane alone
            // selects SwimlaneTaskPositionController, and neither flag selects
            // TaskPositionController.
            if (isGrouped)
            {
                if (isSwimlaneTask)
                {
                    this._controller = new GroupedSwimlaneTaskPositionController(taskStyle);
                }
                else
                {
                    this._controller = new GroupedTaskPositionController(taskStyle);
                }
            }
            else
            {
                if (isSwimlaneTask)
                {
                    this._controller = new SwimlaneTaskPositionController(taskStyle);
                }
                else
                {
                    this._controller = new TaskPositionController(taskStyle);
                }
            }

            return this._controller;
        }

        public ITaskElementPositioningController CreatePreSwTaskElementPositioningController(TaskStyle taskStyle)
        {
            this._controller = new LORBEREL.Schemas.Default6.AutomaticLayout.FarTaskPositionController(taskStyle);
            return this._controller;
        }

        public ITaskElementPositioningController CreateTaskElementWiderThanCenterPositioningController(TaskStyle taskStyle)
        {
            this._controller = new LORBEREL.Schemas.Default6.AutomaticLayout.FarEdgeTaskPositionController(taskStyle);
            return this._controller;
        }

        /// <summary>
        /// Disposing the controller runs its sync, writing its positions and alignments into the
        /// TaskStyle it was created with.
        /// </summary>
        public void Dispose()
        {
            this._controller.Dispose();
        }
    }
}
