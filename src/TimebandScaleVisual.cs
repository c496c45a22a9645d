/*
 * Holds the segment visuals of a timeband scale as a collection and keeps their visual-child
 * registration in step with every add, remove, clear and indexed set. Measure caps each segment's
 * MaxHeight at the available height and reports the tallest segment's height, clamped to what is
 * available. Arrange places each segment horizontally by mapping its date range through one of two
 * scale transformations, chosen per segment by IsActive, and positions it relative to this
 * visual's own Position. Both transformations must be set before arrange for whichever kinds of
 * segments are present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LORBEREL.Common;
using LORBEREL.Core.Impa.ScaleTransformation;

namespace LORBEREL.Core.Visuals
{
    public class TimebandScaleVisual : Visual, ICollection<TimebandScaleSegmentVisual>
    {
        private DateTimeRange _range;
        private List<TimebandScaleSegmentVisual> _scaleSegmentVisuals;
        private IScaleTransformation _activeScaleTransformation;
        private IScaleTransformation _inactiveScaleTransformation;

        public TimebandScaleVisual()
        {
            // The list exists from construction, so the collection members work before any segment
            // is added.
            ScaleSegmentVisuals = new List<TimebandScaleSegmentVisual>();
        }

        public DateTimeRange Range
        {
            get => _range;
            set => _range = value;
        }

        private List<TimebandScaleSegmentVisual> ScaleSegmentVisuals
        {
            get => _scaleSegmentVisuals;
            set => _scaleSegmentVisuals = value;
        }

        public IScaleTransformation ActiveScaleTransformation
        {
            get => _activeScaleTransformation;
            set => _activeScaleTransformation = value;
        }

        public IScaleTransformation InactiveScaleTransformation
        {
            get => _inactiveScaleTransformation;
            set => _inactiveScaleTransformation = value;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var maxHeight = 0d;
            foreach (var tbSegmentVisual in ScaleSegmentVisuals)
            {
                // Capping MaxHeight keeps a segment from asking for more height than the scale
                // has.
                tbSegmentVisual.MaxHeight = availableSize.Height;
                tbSegmentVisual.Measure(availableSize);
                maxHeight = Math.Max(maxHeight, tbSegmentVisual.DesiredSize.Height);
            }

            // Height is the tallest segment clamped to the available height; segments of 30 and 40
            // under a height of 50 give 40, and no segments give 0.
            return base.MeasureOverride(new Size(availableSize.Width, Math.Min(availableSize.Height, maxHeight)));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (var tbSegmentVisual in ScaleSegmentVisuals)
            {
                // A null transformation for a segment's kind causes a NullReferenceException in
                // the calls that follow.
                var transformation = tbSegmentVisual.IsActive ? ActiveScaleTransformation : InactiveScaleTransformation;

                var height = finalSize.Height;
                // Offset and width share finalSize.Width as the span, and the offset is added to
                // Position.X so segments are placed in this visual's coordinates.
                var offset = transformation.DateToSegmentPosition(tbSegmentVisual.Range.Start, finalSize.Width);
                var width = transformation.DateRangeToSegmentWidth(tbSegmentVisual.Range, finalSize.Width);

                tbSegmentVisual.Arrange(new Size(width, height));
                tbSegmentVisual.Position = new Point(Position.X + offset, Position.Y);
            }

            return base.ArrangeOverride(finalSize);
        }

        #region ICollection<TimebandScaleSegmentVisual> implementation

        public IEnumerator<TimebandScaleSegmentVisual> GetEnumerator()
        {
            return ScaleSegmentVisuals.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(TimebandScaleSegmentVisual item)
        {
            // The segment is added to the list and registered as a child; duplicates are not
            // rejected.
            ScaleSegmentVisuals.Add(item);
            AddVisualChild(item);
        }

        public void Clear()
        {
            // Every child is detached before the list is emptied, so no segment stays registered.
            foreach (var tbSegmentVisual in ScaleSegmentVisuals)
            {
                RemoveVisualChild(tbSegmentVisual);
            }

            ScaleSegmentVisuals.Clear();
        }

        public bool Contains(TimebandScaleSegmentVisual item)
        {
            return ScaleSegmentVisuals.Contains(item);
        }

        public void CopyTo(TimebandScaleSegmentVisual[] array, int arrayIndex)
        {
            ScaleSegmentVisuals.CopyTo(array, arrayIndex);
        }

        public bool Remove(TimebandScaleSegmentVisual item)
        {
            // The item is detached before the list removal; the return value reports whether the
            // list held it.
            RemoveVisualChild(item);
            return ScaleSegmentVisuals.Remove(item);
        }

        public int Count => ScaleSegmentVisuals.Count;
        public bool IsReadOnly => false;

        public TimebandScaleSegmentVisual this[int index]
        {
            // Reading uses List indexing, which throws ArgumentOutOfRangeException for a bad
            // index, while setting throws IndexOutOfRangeException.
            get => ScaleSegmentVisuals[index];
            set
            {
                if (index < 0 || index > ScaleSegmentVisuals.Count - 1)
                {
                    throw new IndexOutOfRangeException();
                }
                // The old segment is detached and the new one attached, so the children match the
                // list.
                RemoveVisualChild(ScaleSegmentVisuals[index]);
                ScaleSegmentVisuals[index] = value;
                AddVisualChild(ScaleSegmentVisuals[index]);
            }
        }

        #endregion
    }
}
