/*
 * Stacks text visuals vertically for layout: the content height is the sum of the items' desired
 * heights, and the width is that of the widest item.
 */
namespace LORBEREL.Core.Visuals
{
    using System.Collections.Generic;
    using System.Linq;
    using LORBEREL.Common;

    public class VerticalStackPanel : Visual
    {
        private List<TextVisual> _items = new List<TextVisual>();

        public VerticalStackPanel()
        {

        }

        public IReadOnlyList<TextVisual> Items
        {
            get
            {
                return _items.AsReadOnly();
            }
        }

        /// <summary>
        /// A visual added twice appears twice in _items, and its height counts twice, but only once
        /// in VisualChildren because AddVisualChild skips duplicates.
        /// </summary>
        public void AddItem(TextVisual visual)
        {
            this._items.Add(visual);
            AddVisualChild(visual);
        }

        /// <summary>
        /// Each item is measured against the full available size, not the space earlier items
        /// leave. The Count check matters because Max throws on an empty list; with no items the
        /// result is 0 by 0. Example: items 80×20 and 120×30 give 120×50.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (TextVisual item in this._items)
            {
                item.Measure(availableSize);
            }

            double height = 0;
            double width = 0;
            if (this._items.Count > 0)
            {
                height = this._items.Sum(x => x.DesiredHeight);
                width = this._items.Max(x => x.DesiredWidth);
            }

            return new Size(width, height);
        }

    }
}
