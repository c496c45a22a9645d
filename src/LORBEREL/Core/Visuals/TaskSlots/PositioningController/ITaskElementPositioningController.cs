namespace LORBEREL.Core.Visuals.TaskSlots.PositioningController
{
    using System;
    using LORBEREL.Common;

    /// <summary>
    /// Moves the elements of one task style between positions; Dispose writes them back into the
    /// style.
    /// </summary>
    public interface ITaskElementPositioningController : IDisposable
    {
        void Initialize();

        TaskElementPositions GetFirstFreePosition(TaskElementType taskElementType, TaskElementPositions excludedPosition);

        void SetElementInPosition(TaskElementType elementType, TaskElementPositions position);
    }
}
