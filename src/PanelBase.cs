/*
 * Stores a panel's child visuals of type T in one list and exposes them through enumeration, an
 * index, a count and a read-only view. AddItem both records a child and attaches it to the visual
 * tree. The panel also carries the layout inputs that derived panels read while measuring and
 * arranging: the marker rectangle, the vertical flow and the scale transformation.
 */
using System.Collections;
using System.Collections.Generic;
using LORBEREL.Common;
using LORBEREL.Core.Impa.ScaleTransformation;

namespace LORBEREL.Core.Visuals
{
    /// <summary>
    ///     Holds a list of visual children and a method to add them to the visual tree
    ///     Provides standard functionality for visual panels
    /// </summary>
    public class PanelBase<T> : Visual, IEnumerable<T>
        where T : Visual
    {
        private Rectangle _markerRectangle;
        private VerticalFlow _verticalFlow;
        private IScaleTransformation _scaleTransformation;

        public PanelBase(IConnectorLayoutParameters connectorLayoutParameters, IArrangeStrategy arrangeStrategy = null)
        {
            _items = new List<T>();
            _connectorLayoutParameters = connectorLayoutParameters;
            _arrangeStrategy = arrangeStrategy;
        }

        internal Rectangle MarkerRectangle
        {
            get => _markerRectangle;
            set => _markerRectangle = value;
        }

        public int Count => _items.Count;

        /// <summary>
        /// Indexes straight into the list, so an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public T this[int index] => _items[index];

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        /// <summary>
        /// AsReadOnly wraps the live list without copying it, so later AddItem calls show through
        /// the view.
        /// </summary>
        public IReadOnlyList<T> Items => _items.AsReadOnly();

        public VerticalFlow VerticalFlow
        {
            get => _verticalFlow;
            set => _verticalFlow = value;
        }

        public IScaleTransformation ScaleTransformation
        {
            get => _scaleTransformation;
            set => _scaleTransformation = value;
        }

        public virtual void AddItem(T visual)
        {
            _items.Add(visual);
            AddVisualChild(visual);
        }

        /// <summary>
        /// Protected so derived panels can iterate children directly during layout; the list is
        /// created once in the constructor.
        /// </summary>
        protected List<T> _items;
        protected readonly IConnectorLayoutParameters _connectorLayoutParameters;
        protected readonly IArrangeStrategy _arrangeStrategy;
    }
}
