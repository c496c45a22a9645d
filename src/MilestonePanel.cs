/*
 * Lays out milestone visuals and milestone cluster visuals in one row. Measuring sets each
 * milestone's horizontal Left from its date and measures every child. Arranging first sizes the
 * clusters. It then builds placement records: reserved marker footprints for pole-less milestones,
 * one record per milestone and one per cluster. ImpaImpl.PlaceMilestones places these records, the
 * resulting upward Tops are turned into downward offsets, and those offsets are applied to the
 * visuals. Clusters are centered between their first and last dates, and the row is flipped at the
 * end when the vertical flow is bottom-to-top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Core.ArrangeStrategy;
using LORBEREL.Core.Impa;

namespace LORBEREL.Core.Visuals
{
    /// <summary>
    ///     Holds data rows Milestone visuals
    /// </summary>
    public class MilestonePanel : PanelBase<MilestoneVisual>
    {
        /// <summary>
        /// Clusters are kept apart from the milestone items in _items, so measure and arrange walk
        /// both lists; the list is created once in the constructor and filled through AddCluster.
        /// </summary>
        private readonly List<MilestonesClusterVisual> _milestoneClusters;
        /// <summary>
        /// Passed unchanged to ImpaImpl.PlaceMilestones during arrange; it stays null until a
        /// caller sets it.
        /// </summary>
        private ImpaOptions _impaOptions;
        private bool _isPlusEdition;

        public MilestonePanel(IConnectorLayoutParameters connectorLayoutParameters, IArrangeStrategy arrangeStrategy = null) : base(connectorLayoutParameters,
            arrangeStrategy)
        {
            _milestoneClusters = new List<MilestonesClusterVisual>();
        }

        public ImpaOptions ImpaOptions
        {
            get => _impaOptions;
            set => _impaOptions = value;
        }

        public List<MilestonesClusterVisual> MilestoneClusters => _milestoneClusters;
        /// <summary>
        /// Returns the live list rather than the base class's read-only wrapper; TaskVisualExtended
        /// reads it to pick milestones for the bottom panel.
        /// </summary>
        public List<MilestoneVisual> Items => _items;

        /// <summary>
        /// Linear search over the milestone items by data-context id; returns null when nothing
        /// matches and the first match when ids repeat.
        /// </summary>
        public MilestoneVisual this[Guid id] => _items.FirstOrDefault(x => x.DataContext.Id == id);

        public bool IsPlusEdition
        {
            get => _isPlusEdition;
            set => _isPlusEdition = value;
        }

        protected override Common.Size MeasureOverride(Size availableSize)
        {
            var desiredHeight = 0d;

            // Measure MilestoneVisuals
            foreach (var milestoneVisual in _items)
            {
                // Left is the marker rectangle's X plus the date's offset within a segment as wide
                // as that rectangle, so milestones line up with the rectangle the owner assigned.
                milestoneVisual.Left = MarkerRectangle.Position.X
                                        + ScaleTransformation.DateToSegmentPosition(milestoneVisual.DataContext.Date, MarkerRectangle.Size.Width);

                milestoneVisual.Measure(availableSize);
                desiredHeight = Math.Max(desiredHeight, milestoneVisual.DesiredSize.Height);
            }

            // Measure MilestoneClusterVisuals
            if (MilestoneClusters != null)
            {
                foreach (var milestonesClusterVisual in MilestoneClusters)
                {
                    milestonesClusterVisual.Measure(availableSize);
                    desiredHeight = Math.Max(desiredHeight, milestonesClusterVisual.DesiredSize.Height);
                }
            }

            return base.MeasureOverride(availableSize);
        }

        protected override Common.Size ArrangeOverride(Size finalSize)
        {
            // With no milestones and no clusters the placement pass is skipped entirely; past this
            // point at least one list is non-empty.
            if (_items.Count == 0 && MilestoneClusters.Count == 0)
                return base.ArrangeOverride(finalSize);

            var totalHeight = 0.0;

            foreach (var cluster in MilestoneClusters)
            {
                // Clusters are arranged at their desired size before placement, so their
                // Size.Height can seed totalHeight and later fix their y.
                cluster.Arrange(cluster.DesiredSize);
                totalHeight = Math.Max(totalHeight, cluster.Size.Height);
            }

            var impaList = CreateImpaList(finalSize.Width, finalSize.Height);
            ImpaImpl impa = new ImpaImpl();

            impa.PlaceMilestones(impaList, finalSize.Width, ImpaOptions);

            // The row height is the tallest cluster or the highest placed Top, whichever is
            // larger; the Count guard keeps Max from throwing on an empty sequence.
            totalHeight = Math.Max(totalHeight, impaList.Count == 0 ? 0 : impaList.Max(x => x.Top));
            // Turn the upward Tops into downward offsets from the panel top
            foreach (var item in impaList)
            {
                item.Top = totalHeight - item.Top;
            }

            // Arrange milestones
            var desiredHeight = totalHeight;
            var desiredSize = new Size(DesiredSize.Width, desiredHeight);

            // Reserved records carry the MilestoneId of their milestone, so without the IsReserved
            // filter a pole-less milestone would join twice and be arranged twice; only real
            // placements drive the visuals.
            foreach (var pair in
                from visual in _items
                join c in impaList
                    on visual.DataContext.Id
                    equals c.MilestoneId
                where !c.IsReserved
                select new {Visual = visual, ImpaData = c}
            )
            {
                // Each milestone stretches from its flipped Top down to the row bottom. Example: a
                // row height of 50 and a placed Top of 30 give a flipped Top of 20, so the height
                // is 50 - 20 = 30.
                var height = desiredHeight - pair.ImpaData.Top;
                var size = new Size(pair.Visual.DesiredSize.Width, height);
                pair.Visual.Arrange(size);
                pair.Visual.Position = new Point(pair.ImpaData.Left, pair.ImpaData.Top);
            }

            // Arrange clusters
            foreach (var cluster in MilestoneClusters)
            {
                // Clusters sit on the bottom edge of the panel's own coordinate space before any
                // flip, as the milestones do.
                var y = desiredHeight - cluster.Size.Height;
                var x1 = ScaleTransformation.DateToSegmentPosition(cluster.DataContext.First().Date, finalSize.Width);
                var x2 = ScaleTransformation.DateToSegmentPosition(cluster.DataContext.Last().Date, finalSize.Width);
                var x = x1 + x2;
                
                // x1 + x2 is twice the midpoint, so subtracting the marker width and halving
                // centers the marker between the first and last dates. Example: x1 100, x2 200 and
                // marker width 20 give x0 = (300 - 20) / 2 = 140, so the marker spans 140 to 160
                // around 150.
                var x0 = (x - cluster.Marker.DesiredSize.Width) / 2;
                cluster.Position = new Point(x0, y);
            }

            // The flip runs last so it works on positions already given to milestones and
            // clusters, using the same row height.
            if (VerticalFlow == VerticalFlow.BottomToTop)
                FlipVertical(desiredHeight);

            // The base class receives the measured width and the computed row height, not
            // finalSize.
            return base.ArrangeOverride(desiredSize);
        }

        /// <summary>
        /// Clusters must be added through this method so they join both the list that measure and
        /// arrange walk and the visual tree.
        /// </summary>
        public void AddCluster(MilestonesClusterVisual visual)
        {
            _milestoneClusters.Add(visual);
            AddVisualChild(visual);
            
        }

        /// <summary>
        /// Builds the single placement record for one milestone from its payload bounding box and
        /// its date x. MinBottom is 20 when the milestone has a pole and the marker height
        /// otherwise. A custom position fixes Top to the absolute offset within canvasHeight plus
        /// the details' top padding and flags it TopIsCustom. The payload side is chosen opposite
        /// the marker's alignment, and center alignment leaves Position at its default.
        /// </summary>
        private List<ImpaItemData> CreateImpaList(MilestoneVisual visual, double width, double canvasHeight)
        {
            var payloadSize = visual.GetPayloadBoundingBox();

            var position = ScaleTransformation.DateToSegmentPosition(visual.DataContext.Date, width);
            var item = new ImpaItemData
            {
                Pbb = payloadSize,
                MilestoneXPosition = position,
                MilestoneId = visual.DataContext.Id,
                Bottom = 0,
                Visual = visual
            };

            item.MinBottom = visual.DataContext.HasPole
                ? 20d
                : visual.Marker.DesiredHeight;

            if (visual.DataContext.Position.IsCustom)
            {
                item.Top = visual.DataContext.Position.GetAbsoluteOffset(canvasHeight) +
                           visual.Details.Padding.Top;
                item.TopIsCustom = true;
            }

            if (visual.MarkerHorizontalAlignment == HorizontalAlignment.Left)
                item.Position = PbbPosition.Right;
            if (visual.MarkerHorizontalAlignment == HorizontalAlignment.Right)
                item.Position = PbbPosition.Left;

            return new List<ImpaItemData> {item};
        }

        /// <summary>
        /// Reserved areas come first, then one record per milestone, then one per cluster; the
        /// capacity covers up to two records per milestone plus one per cluster.
        /// </summary>
        private List<ImpaItemData> CreateImpaList(double width, double canvasHeight)
        {
            var result = new List<ImpaItemData>(_items.Count * 2 + _milestoneClusters.Count);

            var tbReservedAreas = CreateTimebandReservedAreas(width);
            result.AddRange(tbReservedAreas);

            foreach (var visual in _items)
            {
                var list = CreateImpaList(visual, width, canvasHeight);
                result.AddRange(list);
            }

            foreach (var visual in _milestoneClusters)
            {
                var item = CreateClusterItem(visual, width);
                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Each milestone without a pole reserves its marker footprint, centered on its date x with
        /// Top fixed at the marker height. Overlapping footprints are merged by ImpaHelper. Marked
        /// IsReserved, these records take part in placement but are never applied to a visual in
        /// ArrangeOverride.
        /// </summary>
        private List<ImpaItemData> CreateTimebandReservedAreas(double width)
        {
            var result = new List<ImpaItemData>(_items.Count + _milestoneClusters.Count);

            foreach (var visual in _items)
            {
                if (visual.DataContext.HasPole)
                    continue;

                var position = ScaleTransformation.DateToSegmentPosition(visual.DataContext.Date, width);
                var item = new ImpaItemData
                    {
                        Pbb = visual.Marker.DesiredSize,
                        MilestoneXPosition = position,
                        Position = PbbPosition.Centered,
                        MilestoneId = visual.DataContext.Id,
                        Bottom = 0,
                        TopIsCustom = true,
                        Top = visual.Marker.DesiredHeight,
                        Visual = visual,
                        IsReserved = true
                    }
                    ;

                result.Add(item);
            }

            // Consolidate overlapping reserved areas
            result = ImpaHelper.ConsolidateOverlappingReservedAreas(result);
            return result;
        }

        /// <summary>
        /// Uses the same centered left edge as cluster positioning in ArrangeOverride, and is keyed
        /// by the cluster's own Id.
        /// </summary>
        private ImpaItemData CreateClusterItem(MilestonesClusterVisual visual, double width)
        {
            var payloadSize = visual.GetPayloadBoundingBox();
            var x1 = ScaleTransformation.DateToSegmentPosition(visual.DataContext.First().Date, width);
            var x2 = ScaleTransformation.DateToSegmentPosition(visual.DataContext.Last().Date, width);
            var x = x1 + x2;
           
            var x0 = (x - visual.Marker.DesiredSize.Width) / 2;
           
            var item = new ImpaItemData
            {
                Pbb = payloadSize,
                MilestoneXPosition = x0,
                MilestoneId = visual.Id,
                Bottom = 0
            };

            return item;
        }
    }
}
