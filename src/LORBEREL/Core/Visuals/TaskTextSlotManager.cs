using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Core.Visuals.TaskSlots.PositioningController;

namespace LORBEREL.Core.Visuals
{
    /// <summary>
    /// The text slots of one task, one per position. An element put in a position without a slot
    /// (Hidden, OnlyJoinedDate, ...) is kept but sits in no slot, so it is not shown.
    /// </summary>
    public class TaskTextSlotManager : IEnumerable<TaskTextSlot>
    {
        /// <summary>
        /// The positions TaskLayout places around the marker, in the order a moved element tries
        /// them.
        /// </summary>
        private static readonly TaskElementPositions[] LayoutPositions =
        {
            TaskElementPositions.FarLeft,
            TaskElementPositions.Left,
            TaskElementPositions.Above,
            TaskElementPositions.Right,
            TaskElementPositions.Below,
            TaskElementPositions.Center
        };

        private readonly Dictionary<TaskElementPositions, TaskTextSlot> _slots = new Dictionary<TaskElementPositions, TaskTextSlot>
        {
            { TaskElementPositions.FarLeft, new TaskTextSlot(new FarLeftTaskElementPositionRule()) },
            { TaskElementPositions.Left, new TaskTextSlot(new TaskElementPositionRule()) },
            { TaskElementPositions.Above, new TaskTextSlot(new AboveTaskElementPositionRule()) },
            { TaskElementPositions.Right, new TaskTextSlot(new TaskElementPositionRule()) },
            { TaskElementPositions.Below, new TaskTextSlot(new BelowTaskElementPositionRule()) },
            { TaskElementPositions.Center, new TaskTextSlot(new CenterTaskElementPositionRule()) },
            { TaskElementPositions.CenterTop, new TaskTextSlot(new TaskElementPositionRule()) },
            { TaskElementPositions.CenterBottom, new TaskTextSlot(new TaskElementPositionRule()) },
            { TaskElementPositions.LeftTop, new TaskTextSlot(new TaskElementPositionRule()) },
            { TaskElementPositions.LeftBottom, new TaskTextSlot(new TaskElementPositionRule()) }
        };

        private readonly List<TaskTextElement> _hiddenElements = new List<TaskTextElement>();

        public TaskTextSlot this[TaskElementPositions position]
        {
            get { return _slots[position]; }
        }

        public IEnumerable<TaskElementPositions> AllPositions
        {
            get { return _slots.Keys; }
        }

        /// <summary>
        /// Moves the element of the type (a new one the first time) with the visual into the
        /// position's slot.
        /// </summary>
        public void SetElementPosition(TaskElementType type, TaskElementPositions position, TextVisual visual)
        {
            TaskTextElement element = GetElementByType(type);
            if (element == null)
            {
                element = new TaskTextElement() { Type = type };
            }
            else
            {
                _slots.Values.ToList().ForEach(slot => slot.RemoveTaskElement(element));
                _hiddenElements.Remove(element);
            }

            element.Visual = visual;
            if (_slots.ContainsKey(position))
            {
                _slots[position].AddTaskElement(element);
            }
            else
            {
                _hiddenElements.Add(element);
            }
        }

        /// <summary>
        /// The first placed position other than the excluded one whose rule has room for the type;
        /// the excluded position when there is none.
        /// </summary>
        public TaskElementPositions GetFirstFreePositionForElementTypeExcluding(TaskElementType type, TaskElementPositions excluded)
        {
            return LayoutPositions
                .Where(position => position != excluded && _slots[position].PositionRule.IsPositionAvailable(type))
                .DefaultIfEmpty(excluded)
                .First();
        }

        public TaskTextElement GetElementByType(TaskElementType type)
        {
            return _slots.Values.SelectMany(slot => slot.GetTaskElements()).Concat(_hiddenElements).FirstOrDefault(element => element.Type == type);
        }

        public void AddHiddenTextElement(TaskTextElement element)
        {
            _hiddenElements.Add(element);
        }

        public IEnumerator<TaskTextSlot> GetEnumerator()
        {
            return _slots.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
