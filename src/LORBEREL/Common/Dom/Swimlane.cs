using System.Collections.Generic;
using LORBEREL.Common.Dom.Styles;

namespace LORBEREL.Common.Dom
{
    /// <summary>
    /// One swimlane: a titled header beside rows of tasks and milestones.
    /// </summary>
    public class Swimlane
    {
        public string Title { get; set; }

        public TextStyle TitleStyle { get; set; } = new TextStyle();

        public List<SwimlaneTask> Tasks { get; set; } = new List<SwimlaneTask>();

        public List<SwimlaneMilestone> Milestones { get; set; } = new List<SwimlaneMilestone>();
    }
}
