using System;
using LORBEREL.Common.Dom.Styles;

namespace LORBEREL.Common.Dom
{
    /// <summary>
    /// A milestone placed in a swimlane row.
    /// </summary>
    public class SwimlaneMilestone : TimelineElement, IMilestoneAcceptChanges
    {
        public MilestoneStyle Style { get; set; } = new MilestoneStyle();

        public string Title { get; set; }

        public DateTime DateTime { get; set; }

        /// <summary>
        /// Items with the same group id share a row; null gives the item a row of its own.
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// Rows are ordered by the smallest index of their items.
        /// </summary>
        public int Index { get; set; }

        public bool IsBelowTimeband => Style.IsBelowTimeband;
    }
}
