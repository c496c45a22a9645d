using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;

namespace LORBEREL.Core.Impa
{
    public static class ImpaHelper
    {
        /// <summary>
        /// Merges reserved items whose boxes overlap horizontally into one reserved item covering
        /// both; other items are kept as they are. For example, markers 10 wide centred at 100
        /// and 106 become one area 16 wide centred at 103.
        /// </summary>
        public static List<ImpaItemData> ConsolidateOverlappingReservedAreas(List<ImpaItemData> items)
        {
            var result = new List<ImpaItemData>(items.Count);
            ImpaItemData current = null;
            foreach (var item in items.Where(x => x.IsReserved).OrderBy(GetPbbLeft))
            {
                if (current != null && GetPbbLeft(item) < GetPbbLeft(current) + current.Pbb.Width)
                {
                    current = Merge(current, item);
                    continue;
                }

                if (current != null)
                    result.Add(current);
                current = item;
            }

            if (current != null)
                result.Add(current);
            result.AddRange(items.Where(x => !x.IsReserved));
            return result;
        }

        /// <summary>
        /// Left x of the item's box from its milestone x and Position.
        /// </summary>
        internal static double GetPbbLeft(ImpaItemData item)
        {
            switch (item.Position)
            {
                case PbbPosition.Left:
                    return item.MilestoneXPosition - item.Pbb.Width;
                case PbbPosition.Right:
                    return item.MilestoneXPosition;
                default:
                    return item.MilestoneXPosition - item.Pbb.Width / 2;
            }
        }

        private static ImpaItemData Merge(ImpaItemData a, ImpaItemData b)
        {
            var left = Math.Min(GetPbbLeft(a), GetPbbLeft(b));
            var right = Math.Max(GetPbbLeft(a) + a.Pbb.Width, GetPbbLeft(b) + b.Pbb.Width);
            var top = Math.Max(a.Top, b.Top);
            var bottom = Math.Min(a.Top - a.Pbb.Height, b.Top - b.Pbb.Height);
            return new ImpaItemData
            {
                Pbb = new Size(right - left, top - bottom),
                MilestoneXPosition = (left + right) / 2,
                Position = PbbPosition.Centered,
                MilestoneId = a.MilestoneId,
                Bottom = Math.Min(a.Bottom, b.Bottom),
                TopIsCustom = true,
                Top = top,
                Visual = a.Visual,
                IsReserved = true
            };
        }
    }
}
