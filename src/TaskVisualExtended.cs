/*
 * Lays out a task whose marker carries two milestone panels, one above it and one below. Measuring
 * pins the marker to its minimum height, hands the marker rectangle to both panels before they
 * measure, measures the text slots and grows the marker to fit the center slot. Arranging places
 * the top panel so its bottom edge sits at the marker's vertical middle and the bottom panel so
 * its top edge starts there. It then computes the task's height through a TaskLayoutExtended built
 * from the current slots and panels.
 */
using System.Linq;
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals
{
    /// <summary>
    ///     Visual control for Tasks, extended to have top and bottom
    ///     milestone panels as well as the marker rectangle
    /// </summary>
    public class TaskVisualExtended : TaskVisual
    {
        private MilestoneOnTaskPanel _topRelatedMilestonesPanel;
        private MilestoneOnTaskPanel _bottomRelatedMilestonesPanel;
        private Rectangle _markerRectangle;

        public TaskVisualExtended()
        {
        }

        public MilestoneOnTaskPanel TopRelatedMilestonesPanel
        {
            get => _topRelatedMilestonesPanel;
            set => SetVisualChild(ref _topRelatedMilestonesPanel, value);
        }

        public MilestoneOnTaskPanel BottomRelatedMilestonesPanel
        {
            get => _bottomRelatedMilestonesPanel;
            set => SetVisualChild(ref _bottomRelatedMilestonesPanel, value);
        }

        public Rectangle MarkerRectangle
        {
            get => _markerRectangle;
            set => _markerRectangle = value;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Setting MaxHeight to MinHeight fixes the marker at its minimum height for the first
            // measure; it is raised only below, when the center slot is taller.
            Marker.MaxHeight = Marker.MinHeight;
            Marker.Measure(availableSize);

            // The panels read MarkerRectangle in their own measure, so it must be assigned before
            // each Measure call.
            TopRelatedMilestonesPanel.MarkerRectangle = MarkerRectangle;
            TopRelatedMilestonesPanel.Measure(availableSize);

            BottomRelatedMilestonesPanel.MarkerRectangle = MarkerRectangle;
            BottomRelatedMilestonesPanel.Measure(availableSize);

            foreach (var pos in TextSlotManager.AllPositions)
            {
                TextSlotManager[pos].Measure(GetAvaliableSize(pos, availableSize));
            }

            // Only tasks without a group name may move their center elements; when a move happens,
            // every slot is measured again with its new placement.
            if (string.IsNullOrEmpty(DataContext.GroupName))
            {
                if (MoveCenterElementsIfWiderThanMarker(Marker.DesiredSize.Width - Marker.Padding.Left - Marker.Padding.Right,
                    Marker.DesiredSize.Height))
                {
                    foreach (var pos in TextSlotManager.AllPositions)
                    {
                        TextSlotManager[pos].Measure(GetAvaliableSize(pos, availableSize));
                    }
                }
            }

            var centerSlotHeight = CenterSlot.DesiredSize.Height;
            // Example: a marker minimum of 20 and a center slot needing 28 set both limits to 28,
            // and the marker is measured again at that height.
            if (Marker.DesiredSize.Height < centerSlotHeight)
            {
                Marker.MinHeight = centerSlotHeight;
                Marker.MaxHeight = centerSlotHeight;
                Marker.Measure(availableSize);
            }

            if (TextSlotManager[TaskElementPositions.Center].PositionRule.HasElement(TaskElementType.PercentageCompleted))
            {
                double percentageShapeWidth = CalculatePercentageShapeWidth(Marker.DesiredSize.Width, true);

                PercentageCompleteShapeElement.Measure(new Size(percentageShapeWidth, Marker.DesiredSize.Height));
            }

            // Returns the available size unchanged; the task's real height is worked out during
            // arrange.
            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            ArrangeMarkers();
            // DesiredSize is replaced here, during arrange, by the layout's result, and the base
            // class is arranged with that size.
            DesiredSize = CalculateDesiredTaskSize(finalSize);

            return base.ArrangeOverride(DesiredSize);
        }

        private void ArrangeMarkers()
        {
            ArrangeTopMarker();
            ArrangeBottomMarker();
        }

        private void ArrangeBottomMarker()
        {
            var panelSize = new Size(MarkerRectangle.Size.Width, BottomRelatedMilestonesPanel.DesiredSize.Height);
            BottomRelatedMilestonesPanel.TaskHeight = Marker.DesiredHeight;
            // Before it is arranged, the bottom panel also receives, as AdditionalItems, those
            // top-panel milestones whose style asks for both bottom and top placement.
            BottomRelatedMilestonesPanel.AdditionalItems = TopRelatedMilestonesPanel.Items
                .Where(x => x.DataContext.Style.PositionOnTask == MilestoneOnTaskPosition.BottomAndTopMilestoneIsGoingtThere)
                .ToList();
            BottomRelatedMilestonesPanel.Arrange(panelSize);
            BottomRelatedMilestonesPanel.Position = new Point(MarkerRectangle.Position.X,
                Marker.Position.Y + Marker.DesiredHeight / 2);
        }

        private void ArrangeTopMarker()
        {
            var panelSize = new Size(MarkerRectangle.Size.Width, TopRelatedMilestonesPanel.DesiredSize.Height);
            TopRelatedMilestonesPanel.TaskHeight = Marker.DesiredHeight;
            TopRelatedMilestonesPanel.Arrange(panelSize);
            // The panel's Size is read after Arrange, so arranging must come before positioning;
            // subtracting its height lines its bottom edge up with the marker's middle.
            TopRelatedMilestonesPanel.Position = new Point(MarkerRectangle.Position.X,
                Marker.Position.Y + Marker.DesiredHeight / 2 - TopRelatedMilestonesPanel.Size.Height);
        }

        public override Size CalculateDesiredTaskSize(Size availableSize)
        {
            // A fresh layout is built on each call so it refers to the current slot and panel
            // objects; the width comes from availableSize and only the height comes from the
            // layout.
            _taskLayout = new TaskLayoutExtended
            {
                FarLeft = FarLeftSlot,
                Left = LeftSlot,
                Right = RightSlot,
                Above = AboveSlot,
                Below = BelowSlot,
                Marker = Marker,
                Center = CenterSlot,
                TopRelatedMilestonePanel = TopRelatedMilestonesPanel,
                BottomRelatedMilestonePanel = BottomRelatedMilestonesPanel
            };
            _taskLayout.Initialize();

            var layoutSize = _taskLayout.Arrange(0, availableSize);
            return new Size(availableSize.Width, layoutSize.Height);
        }
    }
}
