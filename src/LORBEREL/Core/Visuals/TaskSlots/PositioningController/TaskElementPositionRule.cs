namespace LORBEREL.Core.Visuals.TaskSlots.PositioningController
{
    using System.Collections.Generic;
    using System.Linq;
    using LORBEREL.Common;

    /// <summary>
    /// Which element types one position allows and which it holds. This base rule is a position
    /// beside the bar: one place for a title, the dates or the duration. Start and end date in
    /// the same position share one place, as they are shown as one joined date.
    /// </summary>
    public class TaskElementPositionRule
    {
        private readonly List<TaskElementType> _elementTypes = new List<TaskElementType>();

        /// <summary>
        /// Number of places of the position.
        /// </summary>
        protected virtual int Capacity => 1;

        public virtual void SetElementType(TaskElementType type)
        {
            foreach (TaskElementType elementType in type.GetElementList())
            {
                if (!_elementTypes.Contains(elementType))
                {
                    _elementTypes.Add(elementType);
                }
            }
        }

        public virtual bool IsElementAllowed(TaskElementType type)
        {
            switch (type)
            {
                case TaskElementType.Title:
                case TaskElementType.StartDate:
                case TaskElementType.EndDate:
                case TaskElementType.JoinedDate:
                case TaskElementType.Dates:
                case TaskElementType.Duration:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Adds the type and pushes out the oldest places that no longer fit, each returned as its
        /// first element type (the controller moves a pushed-out date as Dates).
        /// </summary>
        public virtual List<TaskElementType> AddElementType(TaskElementType type)
        {
            SetElementType(type);

            List<TaskElementType> shiftedElements = new List<TaskElementType>();
            while (CountPlaces(_elementTypes) > Capacity)
            {
                TaskElementType oldest = _elementTypes.First(elementType => !IsSamePlace(elementType, type));
                _elementTypes.RemoveAll(elementType => IsSamePlace(elementType, oldest));
                shiftedElements.Add(oldest);
            }

            return shiftedElements;
        }

        public virtual bool IsPositionAvailable(TaskElementType type)
        {
            return IsElementAllowed(type) && CountPlaces(_elementTypes.Union(type.GetElementList())) <= Capacity;
        }

        public virtual bool HasElement(TaskElementType type)
        {
            return _elementTypes.Contains(type);
        }

        public virtual void UnsetElementType(TaskElementType type)
        {
            _elementTypes.Remove(type);
        }

        private static int CountPlaces(IEnumerable<TaskElementType> elementTypes)
        {
            List<TaskElementType> types = elementTypes.ToList();
            return types.Count(type => !IsDate(type)) + (types.Any(IsDate) ? 1 : 0);
        }

        private static bool IsSamePlace(TaskElementType first, TaskElementType second)
        {
            return first == second || (IsDate(first) && IsDate(second));
        }

        private static bool IsDate(TaskElementType type)
        {
            return type == TaskElementType.StartDate || type == TaskElementType.EndDate || type == TaskElementType.Dates;
        }
    }
}
