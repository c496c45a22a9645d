using System;
using LORBEREL.Common.Dom.Styles;

namespace LORBEREL.Common.Dom
{
    public class Task : TimelineElement
    {
        public TaskStyle Style { get; set; } = new TaskStyle();

        public string Title { get; set; }

        public Hyperlink Hyperlink { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// 0 to 100; null when the task has no percent complete.
        /// </summary>
        public double? PercentageComplete { get; set; }

        /// <summary>
        /// Tasks with the same non-empty group name share one row.
        /// </summary>
        public string GroupName { get; set; }
    }
}
