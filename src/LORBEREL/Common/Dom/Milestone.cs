using System;
using LORBEREL.Common.Dom.Styles;

namespace LORBEREL.Common.Dom
{
    public class Milestone : TimelineElement, IMilestoneAcceptChanges
    {
        public MilestoneStyle Style { get; set; } = new MilestoneStyle();

        public string Title { get; set; }

        public Hyperlink Hyperlink { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// Guid.Empty for a milestone on the time band, else the task it sits on.
        /// </summary>
        public Guid RelatedTaskId { get; set; }

        public bool HasPole { get; set; }

        public bool IsRightFlag { get; set; }

        public bool IsLeftFlag { get; set; }

        public bool IsVoid { get; set; }

        public MilestonePosition Position { get; set; } = new MilestonePosition();

        public bool IsBelowTimeband => Style.IsBelowTimeband;
    }
}
