using System.Collections.Generic;

namespace LORBEREL.Common.Dom
{
    /// <summary>
    /// A task placed in a swimlane row.
    /// </summary>
    public class SwimlaneTask
    {
        public Task TaskDefinition { get; set; }

        public List<Milestone> AttachedMilestones { get; set; } = new List<Milestone>();

        /// <summary>
        /// Items with the same group id share a row; null gives the item a row of its own.
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// Rows are ordered by the smallest index of their items.
        /// </summary>
        public int Index { get; set; }
    }
}
