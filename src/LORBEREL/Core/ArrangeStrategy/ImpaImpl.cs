using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Core.Impa;

namespace LORBEREL.Core.ArrangeStrategy
{
    /// <summary>
    /// Milestone label placement: each label is put as low as it can go above the axis without
    /// overlapping a reserved marker area or a label placed before it.
    /// </summary>
    public class ImpaImpl
    {
        /// <summary>
        /// Sets Left of every item and Top (measured upward from the axis) of every non-reserved
        /// item whose Top is not custom. A label starts at max(Bottom, MinBottom) and is raised
        /// onto the top of each box it would overlap until it overlaps none. Labels are kept
        /// within 0..width; reserved areas stay where their markers are.
        /// </summary>
        public void PlaceMilestones(List<ImpaItemData> items, double width, ImpaOptions options)
        {
            var placed = new List<ImpaItemData>(items.Count);
            foreach (var item in items)
            {
                var left = ImpaHelper.GetPbbLeft(item);
                if (item.IsReserved)
                {
                    item.Left = left;
                    placed.Add(item);
                }
                else
                {
                    item.Left = Math.Max(0, Math.Min(left, width - item.Pbb.Width));
                }
            }

            foreach (var item in items.Where(x => !x.IsReserved))
            {
                if (!item.TopIsCustom)
                {
                    var bottom = Math.Max(item.Bottom, item.MinBottom);
                    ImpaItemData obstacle;
                    // Each obstacle lies above the current bottom, so the bottom only rises and
                    // the loop ends.
                    while ((obstacle = placed.FirstOrDefault(p => Overlaps(p, item, bottom))) != null)
                    {
                        bottom = obstacle.Top;
                    }

                    item.Top = bottom + item.Pbb.Height;
                }

                placed.Add(item);
            }
        }

        private static bool Overlaps(ImpaItemData placed, ImpaItemData item, double bottom)
        {
            return placed.Left < item.Left + item.Pbb.Width && item.Left < placed.Left + placed.Pbb.Width &&
                   placed.Top - placed.Pbb.Height < bottom + item.Pbb.Height && bottom < placed.Top;
        }
    }
}
