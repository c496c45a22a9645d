/*
 * Keeps a table from each display position of a task to a rule object, and moves the task's text
 * elements (title, dates, duration, percentage completed) between those positions. A subclass
 * fills AvailablePositions in ResetPositions. Initialize loads the positions stored in the
 * TaskStyle into the rules, and SetElementInPosition moves one element and relocates whatever the
 * target rule hands back. Dispose writes the final positions and matching text alignments back
 * into the same TaskStyle, so changes reach the style only then.
 */
namespace LORBEREL.Core.Visuals.TaskSlots.PositioningController
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using LORBEREL.Common;
    using LORBEREL.Common.Dom.Styles;
    using LORBEREL.Common.Utility;

    public abstract class TaskElementPositioningControllerBase : ITaskElementPositioningController, IDisposable
    {
        /// <summary>
        /// Read by Initialize and written by SyncWithTaskAndStyle; Dispose sets it to null, after
        /// which Initialize throws NullReferenceException.
        /// </summary>
        private TaskStyle _taskStyle;

        protected TaskElementPositioningControllerBase(TaskStyle style)
        {
            this._taskStyle = style;
        }

        public abstract void ResetPositions();

        /// <summary>
        /// Empty until a subclass's ResetPositions replaces it. Every indexer use below throws
        /// KeyNotFoundException for a position that is not a key; only IsPositionAvailable checks
        /// first.
        /// </summary>
        public Dictionary<Common.TaskElementPositions, TaskElementPositionRule> AvailablePositions = new Dictionary<Common.TaskElementPositions, TaskElementPositionRule>();

        /// <summary>
        /// Call after construction or after ResetPositions. Each of the five style positions is
        /// looked up directly, so a style position missing from the table throws. Elements are
        /// handed to their rules here without any availability check.
        /// </summary>
        public void Initialize()
        {
            AvailablePositions[this._taskStyle.TitlePosition].SetElementType(Common.TaskElementType.Title);
            AvailablePositions[this._taskStyle.StartDatePosition].SetElementType(Common.TaskElementType.StartDate);
            AvailablePositions[this._taskStyle.EndDatePosition].SetElementType(Common.TaskElementType.EndDate);
            AvailablePositions[this._taskStyle.DurationPosition].SetElementType(Common.TaskElementType.Duration);
            AvailablePositions[this._taskStyle.PercentageCompletedPosition].SetElementType(Common.TaskElementType.PercentageCompleted);
        }

        public void SetElementInPosition(Common.TaskElementType elementType, Common.TaskElementPositions position)
        {
            // The rule is asked first, so a refused combination throws InvalidOperationException
            // before any element is moved.
            if (!AvailablePositions[position].IsElementAllowed(elementType))
            {
                throw new InvalidOperationException(string.Format(G.Resources.PAI.Core.VisualController_ElementTypeAndPositionCannnotBeCombined, elementType, position));
            }

            // Removing the element from every rule before adding it keeps it in one position only;
            // without this it would stay in its old slot as well.
            UnsetElement(elementType);
            // The returned list holds the elements the rule hands back; an empty list means
            // nothing else has to move.
            List<Common.TaskElementType> shiftedElements = this.AvailablePositions[position].AddElementType(elementType);
            if (shiftedElements.Count == 0)
            {
                return;
            }

            ////set the shifted elements
            foreach (var shiftedElm in shiftedElements)
            {
                // An element returned by the rule stays in the target position if that rule
                // reports room for it. Otherwise it goes to the first free other position, or to
                // Hidden when none is free. A StartDate or EndDate is first turned into Dates by
                // GetRealShiftedElement.
                if (this.AvailablePositions[position].IsPositionAvailable(shiftedElm))
                {
                    this.AvailablePositions[position].AddElementType(shiftedElm);
                }
                else
                {
                    Common.TaskElementPositions nextPosition = this.GetFirstFreePosition(shiftedElm, position);
                    Common.TaskElementType realElementType = GetRealShiftedElement(shiftedElm);
                    Trace.WriteLine(string.Format(G.Resources.PAI.Core.VisualController_ElementShiftDebugInfo, realElementType, nextPosition));
                    AvailablePositions[nextPosition].AddElementType(realElementType);
                }
            }
        }

        /// <summary>
        /// For StartDate or EndDate, the other date is unset in every rule and Dates is returned;
        /// any other type comes back unchanged. Example: EndDate handed back by the target rule
        /// removes StartDate from all rules, and the caller places Dates instead.
        /// </summary>
        private Common.TaskElementType GetRealShiftedElement(Common.TaskElementType shiftedElement)
        {
            if (shiftedElement == Common.TaskElementType.StartDate || shiftedElement == Common.TaskElementType.EndDate)
            {
                if (shiftedElement == Common.TaskElementType.StartDate)
                {
                    UnsetElement(Common.TaskElementType.EndDate);
                }
                else
                {
                    UnsetElement(Common.TaskElementType.StartDate);
                }

                return Common.TaskElementType.Dates;
            }

            return shiftedElement;
        }

        /// <summary>
        /// GetElementList expands the type into a list of types. Each listed type is removed from
        /// every rule that holds it, and types a rule lacks are skipped.
        /// </summary>
        private void UnsetElement(Common.TaskElementType taskElementType)
        {
            List<Common.TaskElementType> specializations = taskElementType.GetElementList();
            foreach (TaskElementPositionRule rule in AvailablePositions.Values)
            {
                foreach (Common.TaskElementType specialization in specializations)
                {
                    if (rule.HasElement(specialization))
                    {
                        rule.UnsetElementType(specialization);
                    }
                }
            }
        }

        /// <summary>
        /// Visits every key so each element found in a rule is written back to the style.
        /// </summary>
        private void SyncWithTaskAndStyle()
        {
            foreach (Common.TaskElementPositions pos in AvailablePositions.Keys)
            {
                SetPositionToTaskAndStyle(pos);
            }
        }

        /// <summary>
        /// A style position and its text alignment are written only when the rule's position
        /// differs from what the style already holds, so an unmoved element keeps whatever
        /// alignment it had.
        /// </summary>
        private void SetPositionToTaskAndStyle(Common.TaskElementPositions pos)
        {
            if (AvailablePositions[pos].HasElement(Common.TaskElementType.Title))
            {
                if (this._taskStyle.TitlePosition != pos)
                {
                    this._taskStyle.TitlePosition = pos;
                    _taskStyle.TitleStyle.HorizontalAlignment = HorizontalTextAlignmentRules.GetHorizontalAlignment(pos);
                }
            }

            // StartDate and EndDate share DateStyle. When both moved, the alignment comes from
            // whichever date's position is visited last in key order.
            if (AvailablePositions[pos].HasElement(Common.TaskElementType.StartDate))
            {
                if (this._taskStyle.StartDatePosition != pos)
                {
                    this._taskStyle.StartDatePosition = pos;
                    _taskStyle.DateStyle.HorizontalAlignment = HorizontalTextAlignmentRules.GetHorizontalAlignment(pos);
                }
            }

            if (AvailablePositions[pos].HasElement(Common.TaskElementType.EndDate))
            {
                if (this._taskStyle.EndDatePosition != pos)
                {
                    this._taskStyle.EndDatePosition = pos;
                    _taskStyle.DateStyle.HorizontalAlignment = HorizontalTextAlignmentRules.GetHorizontalAlignment(pos);
                }
            }

            if (AvailablePositions[pos].HasElement(Common.TaskElementType.Duration))
            {
                if (this._taskStyle.DurationPosition != pos)
                {
                    this._taskStyle.DurationPosition = pos;
                    this._taskStyle.DurationStyle.HorizontalAlignment = HorizontalTextAlignmentRules.GetHorizontalAlignment(pos);
                }
            }

            if (AvailablePositions[pos].HasElement(Common.TaskElementType.PercentageCompleted))
            {
                if (this._taskStyle.PercentageCompletedPosition != pos)
                {
                    this._taskStyle.PercentageCompletedPosition = pos;
                    this._taskStyle.PercentageCompleteStyle.HorizontalAlignment = HorizontalTextAlignmentRules.GetHorizontalAlignment(pos);
                }
            }
        }

        /// <summary>
        /// Scans keys in the dictionary's enumeration order, skips excludedPosition, and returns
        /// the first whose rule accepts the type. Hidden is returned when no other position is
        /// free, even when Hidden was the excluded position.
        /// </summary>
        public Common.TaskElementPositions GetFirstFreePosition(Common.TaskElementType taskElementType, Common.TaskElementPositions excludedPosition)
        {
            foreach (Common.TaskElementPositions pos in AvailablePositions.Keys)
            {
                if (excludedPosition != pos)
                {
                    if (AvailablePositions[pos].IsPositionAvailable(taskElementType))
                    {
                        return pos;
                    }
                }
            }

            return Common.TaskElementPositions.Hidden;
        }

        /// <summary>
        /// Unlike the other members, a position absent from this subclass's table gives false
        /// instead of throwing.
        /// </summary>
        public bool IsPositionAvailable(Common.TaskElementPositions taskElementPosition, Common.TaskElementType taskElementType)
        {
            if (!this.AvailablePositions.ContainsKey(taskElementPosition))
            {
                return false;
            }

            return AvailablePositions[taskElementPosition].IsPositionAvailable(taskElementType);
        }
        
        /// <summary>
        /// Positions are written back before the style reference is cleared, because
        /// SyncWithTaskAndStyle needs _taskStyle.
        /// </summary>
        public void Dispose()
        {
            SyncWithTaskAndStyle();
            this._taskStyle = null;
        }
    }
}
