using System;
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals
{
    /// <summary>
    /// Milestone drawn on a task bar. The marker is moved up from the bottom of the arranged area
    /// so it sits on the task.
    /// </summary>
    public class MilestoneOnTaskVisual : MilestoneVisual
    {
        private double _taskHeight;

        public MilestoneOnTaskVisual()
        {
        }

        public double TaskHeight
        {
            get { return _taskHeight; }
            set { _taskHeight = value; }
        }

        protected override Size ArrangeOverrideNonFlagAboveTimeband(Size finalSize)
        {
          Details.Position = new Point(Details.DesiredSize.GetLeftOffset(DesiredSize.Width), Position.Y) ;          
          var bottomVerticalPadding = GetBottomVerticalPadding();
          // The marker is centered horizontally and placed bottomVerticalPadding above the bottom
          // of finalSize.
          Marker.Position = new Point((finalSize.Width - Marker.Size.Width) / 2, Position.Y + finalSize.Height - bottomVerticalPadding);          

          return DesiredSize;
        }

        /// <summary>
        /// Same formula as the panel's GetTop for Bottom and Center (for Top the panel also keeps at
        /// least half the task height), so the marker lines up with the space reserved for it.
        /// </summary>
        private double GetBottomVerticalPadding()
        {
            switch (DataContext.Style.PositionOnTask)
            {
                case MilestoneOnTaskPosition.Bottom:
                case MilestoneOnTaskPosition.Center:
                    return TaskHeight / 2 + Marker.DesiredSize.Height - 5;
                case MilestoneOnTaskPosition.Top:
                    return Marker.DesiredSize.Height / 2;
            }
            throw new Exception("Switch statement failed to create item");
        }
    }
}
