using System;
using LORBEREL.Common;
using LORBEREL.Core.Visuals;

namespace LORBEREL.Core.Impa
{
    /// <summary>
    /// One box for ImpaImpl: a milestone label, or a reserved marker area that labels avoid. Top
    /// is measured upward from the axis, so the box spans Top - Pbb.Height to Top.
    /// </summary>
    public class ImpaItemData
    {
        /// <summary>
        /// Payload bounding box: the label or marker size.
        /// </summary>
        public Size Pbb { get; set; }

        public double MilestoneXPosition { get; set; }

        public Guid MilestoneId { get; set; }

        public double Bottom { get; set; }

        /// <summary>
        /// Lowest bottom the box may take, e.g. to clear its own marker.
        /// </summary>
        public double MinBottom { get; set; }

        public double Top { get; set; }

        /// <summary>
        /// Top is fixed by the caller and kept by the placement.
        /// </summary>
        public bool TopIsCustom { get; set; }

        /// <summary>
        /// Left x of the box, set by the placement.
        /// </summary>
        public double Left { get; set; }

        public PbbPosition Position { get; set; }

        public bool IsReserved { get; set; }

        public Visual Visual { get; set; }
    }
}
