/*
 * Base class for the layout tree. Each visual holds its child list, position, size and layout
 * limits, and works out its size in two passes. Measure caps the available size by MaxWidth and
 * MaxHeight, removes padding, asks MeasureOverride for the content size, and adds the padding back
 * into DesiredSize. Arrange does the same with ArrangeOverride, then clamps the padded result
 * between the min and max limits into Size. Moving a visual moves its whole subtree, and
 * FlipVertical mirrors leaf positions inside a container height.
 */
using System;
using System.Collections.Generic;
using LORBEREL.Common;
using LORBEREL.Common.Dom.Styles;

namespace LORBEREL.Core.Visuals
{
    public class Visual
    {
        /// <summary>
        /// Measure does work only while this flag is set; the constructor sets it.
        /// </summary>
        private bool _isMeasureDirty = false;
        /// <summary>
        /// Set by the constructor and after each Measure that runs; Arrange returns at once while
        /// it is clear.
        /// </summary>
        private bool _isArrangeDirty;
        private Point _position;
        /// <summary>
        /// Created in InitializeLayout and replaced only through the private setter. Subclasses
        /// change it through SetVisualChild, AddVisualChild and RemoveVisualChild.
        /// </summary>
        private List<Visual> _visualChildren;
        private double _minWidth;
        private double _minHeight;
        private double _maxWidth;
        private double _maxHeight;
        private int _zIndex;
        private Size _size;
        private VisualOrigin _visualOrigin;
        private Size _desiredSize;
        private ThreeDEffects _threeDEffect;
        private bool _hasReflection;
        private Thickness _margin;
        private Thickness _padding;
        private Common.Dom.Brush _background;
        private Common.Dom.Color _foregroundColor;
        private Visibility _visibility;
        private HorizontalAlignment _horizontalContentAlignment;
        private VerticalAlignment _verticalContentAlignment;
        private double _left;
        private string _name;
        private LineStyle _borderStyle;

        public Visual()
        {
            // Both flags are set so that the first Measure and Arrange calls do real work.
            MarkArrangeDirty();
            MarkMeasureDirty();
            InitializeLayout();
        }

        protected internal List<Visual> VisualChildren
        {
            get { return _visualChildren; }
            private set { _visualChildren = value; }
        }

        public Point Position
        {
            get
            {
                return _position;
            }

            set
            {
                // The old position is captured before assignment so the handler can compute the
                // offset.
                Point oldPosition = _position;
                _position = value;
                this.HandlePositionChanged(oldPosition);
            }
        }

        /// <summary>
        /// Each child is shifted by the parent's offset, and each child's Position setter shifts
        /// its own children, so the whole subtree moves. Example: a parent moving from 10,10 to
        /// 15,30 has offset 5,20, so a child at 12,14 goes to 17,34.
        /// </summary>
        protected virtual void HandlePositionChanged(Point oldPosition)
        {
            double xOffset = _position.X - oldPosition.X;
            double yOffset = _position.Y - oldPosition.Y;
            foreach (Visual visual in this.VisualChildren)
            {
                Point originalPosition = visual.Position;
                visual.Position = new Point(originalPosition.X + xOffset, originalPosition.Y + yOffset);
            }
        }

        internal double MinWidth
        {
            get
            {
                return _minWidth;
            }

            set
            {
                _minWidth = value;
            }
        }

        internal double MinHeight
        {
            get
            {
                return _minHeight;
            }

            set
            {
                _minHeight = value;
            }
        }

        internal double MaxWidth
        {
            get
            {
                return _maxWidth;
            }

            set
            {
                _maxWidth = value;
            }
        }

        internal double MaxHeight
        {
            get
            {
                return _maxHeight;
            }

            set
            {
                _maxHeight = value;
            }
        }

        public int ZIndex
        {
            get
            {
                return _zIndex;
            }

            set
            {
                _zIndex = value;
            }
        }

        public Size Size
        {
            get
            {
                return _size;
            }

            set
            {
                _size = value;
            }
        }

        public VisualOrigin VisualOrigin
        {
            get
            {
                return _visualOrigin;
            }

            set
            {
                _visualOrigin = value;
            }
        }

        /// <summary>
        /// Set only by Measure: 0 by 0 for a collapsed visual, otherwise MeasureOverride's result
        /// plus padding. Unlike Size, the result is not clamped by the min or max limits.
        /// </summary>
        protected internal Size DesiredSize
        {
            get
            {
                return _desiredSize;
            }

            protected set
            {
                _desiredSize = value;
            }
        }

        public double DesiredHeight
        {
            get { return this.DesiredSize.Height; }
        }

        public double DesiredWidth
        {
            get
            {
                return this.DesiredSize.Width;
            }
        }

        public ThreeDEffects ThreeDEffect
        {
            get
            {
                return _threeDEffect;
            }

            set
            {
                _threeDEffect = value;
            }
        }

        public bool HasReflection
        {
            get
            {
                return _hasReflection;
            }

            set
            {
                this._hasReflection = value;
            }
        }

        public Thickness Margin
        {
            get
            {
                return _margin;
            }

            set
            {
                _margin = value;
            }
        }

        public Thickness Padding
        {
            get
            {
                return _padding;
            }

            set
            {
                _padding = value;
            }
        }

        public Common.Dom.Brush Background
        {
            get
            {
                return _background;
            }

            set
            {
                _background = value;
            }
        }

        public Common.Dom.Color ForegroundColor
        {
            get
            {
                return _foregroundColor;
            }

            set
            {
                _foregroundColor = value;
            }
        }

        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }

            set
            {
                _visibility = value;
            }
        }

        public HorizontalAlignment HorizontalContentAlignment
        {
            get
            {
                return this._horizontalContentAlignment;
            }

            set
            {
                _horizontalContentAlignment = value;
            }
        }

        public VerticalAlignment VerticalContentAlignment
        {
            get
            {
                return this._verticalContentAlignment;
            }

            set
            {
                this._verticalContentAlignment = value;
            }
        }

        public double Left
        {
            get
            {
                return this._left;
            }

            set
            {
                this._left = value;
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }

            set
            {
                this._name = value;
            }
        }

        public LineStyle BorderStyle
        {
            get
            {
                return this._borderStyle;
            }

            set
            {
                this._borderStyle = value;
            }
        }

        /// <summary>
        /// Computed from Position and Size, so it reflects layout only after Arrange has set Size.
        /// </summary>
        public double Bottom
        {
            get
            {
                return this.Position.Y + this.Size.Height;
            }
        }

        public double Right
        {
            get
            {
                return this.Position.X + this.Size.Width;
            }
        }

        private void InitializeLayout()
        {
            VisualChildren = new List<Visual>();
            // Fields are assigned directly instead of through Position, so HandlePositionChanged
            // does not run during construction.
            _position = new Point(0, 0);
            // Infinite maxima mean CalculateConstraintSize and ReviseArrangeSize cap nothing until
            // a limit is set; the minima stay at 0.
            _maxWidth = double.PositiveInfinity;
            _maxHeight = double.PositiveInfinity;
            _margin = new Thickness();
            _threeDEffect = ThreeDEffects.None;
            _padding = new Thickness(0, 0, 0, 0);
            _left = double.NaN;
        }

        private void MarkMeasureDirty()
        {
            _isMeasureDirty = true;
        }

        /// <summary>
        /// Replaces the child held in a subclass's backing field: the old child leaves
        /// VisualChildren and the new one is appended. Passing the current value again removes and
        /// re-adds it, which moves it to the end of the list.
        /// </summary>
        protected void SetVisualChild<T>(ref T backingField, T newVisual)
            where T : Visual
        {
            // Adding a visual that is already another child throws before anything changes, so
            // one visual cannot fill two backing fields of the same parent.
            if (newVisual != backingField && VisualChildren.Contains(newVisual))
            {
                throw new InvalidOperationException(G.Resources.PAI.Core.P_and_P_cannotHaveSameVisualChildTwice);
            }

            if (VisualChildren.Contains(backingField))
            {
                VisualChildren.Remove(backingField);
            }

            VisualChildren.Add(newVisual);
            backingField = newVisual;
        }

        /// <summary>
        /// A visual already present is ignored, so this call never adds a second copy.
        /// </summary>
        protected void AddVisualChild(Visual visual)
        {
            if (VisualChildren.Contains(visual))
            {
                return;
            }

            VisualChildren.Add(visual);
        }

        protected void RemoveVisualChild(Visual visual)
        {
            if (VisualChildren.Contains(visual))
            {
                VisualChildren.Remove(visual);
            }
        }

        public void Measure(Size availableSize)
        {
            if (!_isMeasureDirty)
            {
                return;
            }

            // A collapsed visual reports 0 by 0 without calling MeasureOverride, so its content is
            // not measured.
            if (Visibility == Visibility.Collapsed)
            {
                DesiredSize = new Size(0, 0);
            }
            else
            {
                DesiredSize = DesiredSizeWithinAvailableSize(availableSize);
            }

            // Marking arrange dirty after a measure makes the next Arrange recompute Size from the
            // new measurement.
            MarkArrangeDirty();
        }

        /// <summary>
        /// Example: available 200×100 with MaxWidth 150 and padding 10 on each side gives a
        /// constraint of 130×80. The default MeasureOverride returns that, and adding the padding
        /// back yields 150×100.
        /// </summary>
        private Size DesiredSizeWithinAvailableSize(Size suggestedSize)
        {
            Size constraintSize = CalculateConstraintSize(suggestedSize);
            Size measureSize = MeasureOverride(constraintSize);
            return new Size(
                measureSize.Width + Padding.Left + Padding.Right,
                measureSize.Height + Padding.Top + Padding.Bottom);
        }

        private void MarkArrangeDirty()
        {
            _isArrangeDirty = true;
        }

        /// <summary>
        /// Gives the content area a visual offers: the available size capped by MaxWidth and
        /// MaxHeight, minus padding on both sides. Measure and Arrange both use it before calling
        /// their overrides.
        /// </summary>
        public Size CalculateConstraintSize(Size availableSize)
        {
            double constrainedWidth = availableSize.Width;
            if (constrainedWidth > MaxWidth)
            {
                constrainedWidth = MaxWidth;
            }

            double constrainedHeight = availableSize.Height;
            if (constrainedHeight > MaxHeight)
            {
                constrainedHeight = MaxHeight;
            }

            return new Size(constrainedWidth - Padding.Left - Padding.Right,
                constrainedHeight - Padding.Top - Padding.Bottom);
        }

        /// <summary>
        /// The default claims all the space offered. Overrides return their content size without
        /// padding, since the caller adds it.
        /// </summary>
        protected virtual Size MeasureOverride(Size availableSize)
        {
            return availableSize;
        }

        public void Arrange(Size finalSize)
        {
            if (!_isArrangeDirty)
            {
                return;
            }

            // A collapsed visual gets a zero Size and skips ArrangeOverride and the min limits.
            if (Visibility == Visibility.Collapsed)
            {
                Size = new Size(0, 0);
                return;
            }

            var constraintSize = CalculateConstraintSize(finalSize);
            var arrangeSize = ArrangeOverride(constraintSize);
            ReviseArrangeSize(arrangeSize);
        }

        /// <summary>
        /// Padding is added back, then the min limits apply before the max limits, so when MinWidth
        /// exceeds MaxWidth the max wins. Example: content 30 wide with padding 5 and 5 gives 40,
        /// which is raised to a MinWidth of 50.
        /// </summary>
        private void ReviseArrangeSize(Size arrangeSize)
        {
            double width = arrangeSize.Width + Padding.Left + Padding.Right;
            double height = arrangeSize.Height + Padding.Top + Padding.Bottom;
            if (width < MinWidth)
            {
                width = MinWidth;
            }

            if (height < MinHeight)
            {
                height = MinHeight;
            }

            if (width > MaxWidth)
            {
                width = MaxWidth;
            }

            if (height > MaxHeight)
            {
                height = MaxHeight;
            }

            Size = new Size(width, height);
        }

        /// <summary>
        /// The Size set here is overwritten by ReviseArrangeSize, so overrides only need to return
        /// the content size.
        /// </summary>
        protected virtual Size ArrangeOverride(Size finalSize)
        {
            Size = finalSize;
            return finalSize;
        }

        /// <summary>
        /// Only leaf descendants move, each to rootContainerHeight minus its top minus its height;
        /// containers and this visual keep their positions. Example: a container 500 tall and a
        /// leaf 50 tall at 100 moves the leaf to 350. Leaves have no children, so the Position
        /// setter shifts nothing else.
        /// </summary>
        protected internal virtual void FlipVertical(double rootContainerHeight)
        {
            List<Visual> flatChildren = GetFlatVisualChildren();
            foreach (Visual child in flatChildren)
            {
                child.Position = new Point(
                    child.Position.X,
                    rootContainerHeight - child.Position.Y - child.Size.Height);
            }
        }

        /// <summary>
        /// Depth first: a child with no children is collected, and any other child is replaced by
        /// its own leaves, keeping child order.
        /// </summary>
        private List<Visual> GetFlatVisualChildren()
        {
            List<Visual> flatChildren = new List<Visual>();
            foreach (Visual child in this.VisualChildren)
            {
                if (child.VisualChildren.Count == 0)
                {
                    flatChildren.Add(child);
                }
                else
                {
                    flatChildren.AddRange(child.GetFlatVisualChildren());
                }
            }

            return flatChildren;
        }
    }
}
