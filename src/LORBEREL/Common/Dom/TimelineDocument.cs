using System.Collections.Generic;
using LORBEREL.Common.Dom.Styles;

namespace LORBEREL.Common.Dom
{
    public class TimelineDocument
    {
        public TimelineStyle Style { get; set; } = new TimelineStyle();

        /// <summary>
        /// The date the band marks as today and counts elapsed time up to.
        /// </summary>
        public System.DateTime Today { get; set; } = System.DateTime.Today;

        public List<Swimlane> Swimlanes { get; set; } = new List<Swimlane>();
    }
}
