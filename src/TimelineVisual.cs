/*
 * Lays out a timeline around a central timeband, placing milestone, task, swimlane and gridline
 * panels above and below it, plus an optional elapsed-time gradient and the connectors linking
 * items to the band. Measure gives every panel the same marker rectangle derived from the
 * timeband's scale container, so all panels share one horizontal frame. Arrange runs in a fixed
 * order: each step reads positions set by earlier steps, working outward from the timeband through
 * milestones, tasks, swimlanes and gridlines. Connectors are built last and then tidied in the
 * same pass. The panels share one set of connector layout parameters passed in at construction.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Core.Visuals.Connectors;
using Thickness = LORBEREL.Common.Dom.Styles.Thickness;

#endregion

namespace LORBEREL.Core.Visuals
{
    public class TimelineVisual : DataBoundVisual<TimelineDocument>
    {
        /// <summary>
        /// Assigned from outside, not in the constructor, and used without a null check by measure
        /// and arrange, so it must be set before layout runs.
        /// </summary>
        private TimebandVisual _timeband;
        private MilestonePanel _topMilestonePanel;
        /// <summary>
        /// Assigned from outside; nothing in this class lays it out.
        /// </summary>
        private Visual _elapsedTime;
        private MilestonePanel _bottomMilestonePanel;
        private TaskPanel _topTaskPanel;
        private TaskPanel _bottomTaskPanel;
        private SwimlanesPanel _swimlanesPanelTop;
        private SwimlanesPanel _swimlanesPanelBottom;
        private GridlinesPanel _gridlinesPanelBottom;
        private GridlinesPanel _gridlinesPanelTop;
        /// <summary>
        /// Optional: measure and AdjustElapsedTimeGradient skip it when it is null.
        /// </summary>
        private ShapeVisual _elapsedTimeGradient;

        /// <summary>
        /// When false, AdjustTodaySection returns at once and the timeband's today marker keeps its
        /// own placement.
        /// </summary>
        private bool _autoPositionTodayMarker;

        /// <summary>
        /// The one parameter set handed to every panel and to the connector helpers; it also
        /// supplies the compression distance and minimum segment length used in ArrangeConnectors.
        /// </summary>
        private IConnectorLayoutParameters _connectorLayoutParameters;
        private ConnectorsPanel _topConnectorsPanel;
        private ConnectorsPanel _bottomConnectorsPanel;

        /// <summary>
        /// Builds every milestone, task, connector, swimlane and gridline panel as a top/bottom
        /// pair sharing the same layout parameters. The timeband and the elapsed-time visuals are
        /// not created here.
        /// </summary>
        public TimelineVisual(IConnectorLayoutParameters connectorLayoutParameters)
        {
            _connectorLayoutParameters = connectorLayoutParameters;
            // Top and bottom milestone and task panels get opposite vertical flows.
            TopMilestonePanel = new MilestonePanel(connectorLayoutParameters)
                                {VerticalFlow = VerticalFlow.TopToBottom};
            BottomMilestonePanel = new MilestonePanel(connectorLayoutParameters)
                                   {VerticalFlow = VerticalFlow.BottomToTop};
            TopTaskPanel = new TaskPanel(connectorLayoutParameters)
                           {VerticalFlow = VerticalFlow.TopToBottom};
            BottomTaskPanel = new TaskPanel(connectorLayoutParameters)
                              {VerticalFlow = VerticalFlow.BottomToTop};

            TopConnectorsPanel = new ConnectorsPanel(_connectorLayoutParameters);
            BottomConnectorsPanel = new ConnectorsPanel(_connectorLayoutParameters);
            TopSwimlanesPanel = new SwimlanesPanel(_connectorLayoutParameters);
            BottomSwimlanesPanel = new SwimlanesPanel(_connectorLayoutParameters);
            TopGridlinesPanel = new GridlinesPanel(_connectorLayoutParameters);
            BottomGridlinesPanel = new GridlinesPanel(_connectorLayoutParameters);
        }

        public ConnectorsPanel TopConnectorsPanel
        {
            get => _topConnectorsPanel;
            set => SetVisualChild(ref _topConnectorsPanel, value);
        }

        public ConnectorsPanel BottomConnectorsPanel
        {
            get => _bottomConnectorsPanel;
            set => SetVisualChild(ref _bottomConnectorsPanel, value);
        }

        public TimebandVisual Timeband
        {
            get => _timeband;
            set => SetVisualChild(ref _timeband, value);
        }

        public ShapeVisual ElapsedTimeGradient
        {
            get => _elapsedTimeGradient;
            set => SetVisualChild(ref _elapsedTimeGradient, value);
        }

        /// <summary>
        /// The private setter means only the constructor replaces this panel.
        /// </summary>
        public MilestonePanel TopMilestonePanel
        {
            get => _topMilestonePanel;
            private set => SetVisualChild(ref _topMilestonePanel, value);
        }

        public Visual ElapsedTime
        {
            get => _elapsedTime;
            set => SetVisualChild(ref _elapsedTime, value);
        }

        public MilestonePanel BottomMilestonePanel
        {
            get => _bottomMilestonePanel;
            set => SetVisualChild(ref _bottomMilestonePanel, value);
        }

        public TaskPanel TopTaskPanel
        {
            get => _topTaskPanel;
            set => SetVisualChild(ref _topTaskPanel, value);
        }

        public TaskPanel BottomTaskPanel
        {
            get => _bottomTaskPanel;
            set => SetVisualChild(ref _bottomTaskPanel, value);
        }

        public bool AutoPositionTodayMarker
        {
            get => _autoPositionTodayMarker;
            set => _autoPositionTodayMarker = value;
        }

        /// <summary>
        /// Swimlane and gridline panels are fixed at construction; only the constructor sets them.
        /// </summary>
        public SwimlanesPanel TopSwimlanesPanel
        {
            get => _swimlanesPanelTop;
            private set => SetVisualChild(ref _swimlanesPanelTop, value);
        }

        public SwimlanesPanel BottomSwimlanesPanel
        {
            get => _swimlanesPanelBottom;
            private set => SetVisualChild(ref _swimlanesPanelBottom, value);
        }
        
        public GridlinesPanel TopGridlinesPanel
        {
            get => _gridlinesPanelTop;
            private set => SetVisualChild(ref _gridlinesPanelTop, value);
        }

        public GridlinesPanel BottomGridlinesPanel
        {
            get => _gridlinesPanelBottom;
            private set => SetVisualChild(ref _gridlinesPanelBottom, value);
        }

        /// <summary>
        /// Measures the timeband first, because the marker rectangle comes from its left end caps
        /// and its scale container's desired size. The other panels are measured only after they
        /// all have that rectangle.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Timeband.Measure(availableSize);

            // the task and milestone panels should have their horizontal start starting at the position of the scale
            // start (used to be that way, and only for the multi project best fit we need it like that)
            var offSetContainerLeft = Timeband.CalculateTextVisualWidth(Timeband.LeftEndCaps) + Timeband.ScaleContainer.Margin.Left + Timeband.ScaleContainer.Padding.Left;
            // Runs before the panels are measured so any widened swimlane header widths take part
            // in their measure.
            EarlyAdjustSwimlanesHeaderWidth(offSetContainerLeft);
            // Example: a scale container with desired width 800 and left and right padding of 5
            // gives 790. If the left end caps text is 50 wide with left margin 10 and left padding
            // 5, the rectangle starts at x 65. Its height is the full available height.
            var scaleContainerSizeMinusPadding = new Size(Timeband.ScaleContainer.DesiredSize.Width - Timeband.ScaleContainer.Padding.Left - Timeband.ScaleContainer.Padding.Right, availableSize.Height);
            var markerRectangle = new Rectangle(new Point(offSetContainerLeft, 0), scaleContainerSizeMinusPadding);
            Timeband.MarkerRectangle = markerRectangle;
            TopMilestonePanel.MarkerRectangle = markerRectangle;
            BottomMilestonePanel.MarkerRectangle = markerRectangle;
            TopTaskPanel.MarkerRectangle = markerRectangle;
            BottomTaskPanel.MarkerRectangle = markerRectangle;
            TopSwimlanesPanel.MarkerRectangle = markerRectangle;
            BottomSwimlanesPanel.MarkerRectangle = markerRectangle;
            TopGridlinesPanel.MarkerRectangle = markerRectangle;
            BottomGridlinesPanel.MarkerRectangle = markerRectangle;

            TopMilestonePanel.Measure(availableSize);
            BottomMilestonePanel.Measure(availableSize);
            TopTaskPanel.Measure(availableSize);
            BottomTaskPanel.Measure(availableSize);

            TopSwimlanesPanel.Measure(availableSize);
            BottomSwimlanesPanel.Measure(availableSize);

            TopGridlinesPanel.Measure(availableSize);
            BottomGridlinesPanel.Measure(availableSize);

            if (ElapsedTimeGradient != null)
            {
                // Measured to the width of the timeband's elapsed-time part and the full timeband
                // height.
                ElapsedTimeGradient.Measure(new Size(Timeband.ElapsedTime.DesiredSize.Width, Timeband.DesiredSize.Height));
            }

            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// The order matters. Milestone panels are placed before AdjustTodaySection because its
        /// overlap test reads milestone positions. Task panels come next because their y depends on
        /// the milestone panels. Swimlanes read task panel positions. The swimlane milestones and
        /// the gridlines read swimlane positions.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Timeband.Arrange(finalSize);
            ArrangeTopMilestonePanel();
            ArrangeBottomMilestonePanel();
            AdjustTodaySection();
            ArrangeTopTaskPanel(finalSize);
            ArrangeBottomTaskPanel(finalSize);
            ArrangeSwimlanePanelsTop(finalSize);
            ArrangeSwimlanePanelsBottom(finalSize);

            AdjustDatesInMilestones();
            ArrangeGridlinesPanelTop(finalSize);
            ArrangeGridlinesPanelBottom(finalSize);

            // these blocks need to go last, after everything
            // has been positioned
            AdjustElapsedTimeGradient();
            ArrangeConnectors();

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Stretches the gradient from the scale container to the outermost content on one side.
        /// Top tasks win, then bottom tasks, then the milestone or today area above the band.
        /// </summary>
        private void AdjustElapsedTimeGradient()
        {
            if (ElapsedTimeGradient == null)
            {
                return;
            }

            var width = Timeband.ElapsedTime.Size.Width;
            var x = Timeband.ScaleContainer.Position.X;
            // Covers the span from the top task panel's top edge down to the scale container's top
            // edge.
            if (TopTaskPanel.Items.Count > 0)
            {
                // adjust to the top panel
                var height = Timeband.ScaleContainer.Position.Y - TopTaskPanel.Position.Y;
                ElapsedTimeGradient.Arrange(new Size(width, height));
                ElapsedTimeGradient.Position = new Point(x, TopTaskPanel.Position.Y);
            }
            else if (BottomTaskPanel.Items.Count > 0)
            {
                // adjust to the bottom panel
                var height = BottomTaskPanel.Position.Y + BottomTaskPanel.Size.Height - (Timeband.ScaleContainer.Position.Y + Timeband.ScaleContainer.Size.Height);
                ElapsedTimeGradient.Arrange(new Size(width, height));
                ElapsedTimeGradient.Position = new Point(x, Timeband.ScaleContainer.Position.Y + Timeband.ScaleContainer.Size.Height);
            }
            else
            {
                // No tasks on either side: height is built up from the space above the scale
                // container.
                double height = Timeband.ScaleContainer.Margin.Top;

                // adjust to the first milestone element
                if (TopMilestonePanel.Size.Height > 0)
                {
                    // the margin bottom is actually the top margin of the milestone here
                    height += TopMilestonePanel.Margin.Bottom + TopMilestonePanel.Size.Height + TopMilestonePanel.Margin.Top;
                }

                if (Timeband.TodayMarkerAboveTimeband)
                {
                    if (Timeband.TodayMarkerElement.Visibility != Visibility.Collapsed)
                    {
                        if (TopMilestonePanel.Size.Height <= 0)
                        {
                            height += Timeband.TodayMarkerElement.Size.Height + Timeband.TodayTextElement.Size.Height;
                        }
                    }
                }

                // With top milestones the gradient starts at the milestone panel's top and takes
                // the accumulated height. Otherwise it keeps its desired height and its bottom
                // edge sits on the scale container's top.
                if (TopMilestonePanel.Size.Height > 0)
                {
                    ElapsedTimeGradient.Arrange(new Size(width, height));
                    ElapsedTimeGradient.Position = new Point(x, TopMilestonePanel.Position.Y);
                }
                else
                {
                    ElapsedTimeGradient.Arrange(new Size(width, ElapsedTimeGradient.DesiredSize.Height));
                    ElapsedTimeGradient.Position = new Point(x, Timeband.ScaleContainer.Position.Y - ElapsedTimeGradient.Size.Height);
                }
            }
        }

        /// <summary>
        /// Places the bottom task panel below whichever ends lower, the timeband (or today text) or
        /// the bottom milestone panel, plus the panel's top margin.
        /// </summary>
        private void ArrangeBottomTaskPanel(Size finalSize)
        {
            var childSize = new Size(ScaleWidthMinusPaddings, finalSize.Height);
            // Moves the marker rectangle's origin to the arranged scale start: container x plus
            // left padding, at container y. The size set during measure is kept.
            BottomTaskPanel.MarkerRectangle = new Rectangle(new Point(Timeband.ScaleContainer.Position.X + Timeband.ScaleContainer.Padding.Left, Timeband.ScaleContainer.Position.Y), BottomTaskPanel.MarkerRectangle.Size);
            BottomTaskPanel.Arrange(childSize);

            var yPos = BottomTaskPanelYPosition();
            if (BottomTaskPanel.Visibility != Visibility.Collapsed)
            {
                yPos += BottomTaskPanel.Margin.Top;
            }

            // Horizontally the panel is placed at this visual's own x, not at the scale start.
            BottomTaskPanel.Position = new Point(Position.X, yPos);
        }

        /// <summary>
        /// Places the top task panel so that its bottom edge, plus its bottom margin, sits on the
        /// topmost point of the timeband, today text or top milestone panel.
        /// </summary>
        private void ArrangeTopTaskPanel(Size finalSize)
        {
            var childSize = new Size(ScaleWidthMinusPaddings, finalSize.Height);
            TopTaskPanel.MarkerRectangle = new Rectangle(new Point(Timeband.ScaleContainer.Position.X + Timeband.ScaleContainer.Padding.Left, Timeband.ScaleContainer.Position.Y), TopTaskPanel.MarkerRectangle.Size);
            TopTaskPanel.Arrange(childSize);

            // Example: a canvas top of 200, panel height 120 and bottom margin 8 put the panel at
            // y 72. A collapsed panel stays at 200.
            var yPos = TimelineCanvasYPosition();
            if (TopTaskPanel.Visibility != Visibility.Collapsed)
            {
                yPos -= TopTaskPanel.Size.Height;
                yPos -= TopTaskPanel.Margin.Bottom; //margin top is actually margin bottom
            }

            TopTaskPanel.Position = new Point(Position.X, yPos);
        }

        /// <summary>
        /// Returns the lowest of the timeband's lower boundary and the bottom milestone panel's
        /// bottom edge plus bottom margin. A collapsed milestone panel is ignored.
        /// </summary>
        private double BottomTaskPanelYPosition()
        {
            var top = ScaleContainerOrTodayMarkerYPosition();
            if (BottomMilestonePanel.Visibility != Visibility.Collapsed)
            {
                var bottomMilestonePanelBottom = BottomMilestonePanel.Position.Y + BottomMilestonePanel.Size.Height + BottomMilestonePanel.Margin.Bottom;
                top = Math.Max(top, bottomMilestonePanelBottom);
            }

            return top;
        }

        /// <summary>
        /// Returns the y position of the lower boundary of the timeband.
        /// </summary>
        /// <returns></returns>
        private double ScaleContainerOrTodayMarkerYPosition()
        {
            // Uses the scale container's bottom when the today marker sits above the band or is
            // collapsed. Otherwise the today text hangs below the band and its bottom edge is the
            // boundary.
            if (Timeband.TodayMarkerAboveTimeband || Timeband.TodayMarkerElement.Visibility == Visibility.Collapsed)
            {
                return Timeband.ScaleContainer.Position.Y + Timeband.ScaleContainer.Size.Height;
            }

            return Timeband.TodayTextElement.Position.Y + Timeband.TodayTextElement.Size.Height;
        }

        /// <summary>
        /// Lays out the swimlane rows of the bottom swimlanes.
        /// </summary>
        /// <param name="finalSize"></param>
        private void ArrangeSwimlanePanelsBottom(Size finalSize)
        {
            // Arranged at its own desired size rather than finalSize.
            BottomSwimlanesPanel.Arrange(BottomSwimlanesPanel.DesiredSize);
            // The bottom swimlanes start below the bottom task panel, or below the milestones or
            // timeband when the task panel is collapsed.
            var yPosition = BottomSwimlanesPanelYPosition();
            if (BottomSwimlanesPanel.Visibility != Visibility.Collapsed)
            {
                yPosition += BottomSwimlanesPanel.Margin.Top;
            }

            // Swimlane panels sit at x 0, unlike the task and milestone panels, which are placed
            // relative to the scale start.
            BottomSwimlanesPanel.Position = new Point(0, yPosition);
        }

        /// <summary>
        /// Builds on BottomTaskPanelYPosition and takes the larger of that and the bottom task
        /// panel's bottom edge plus bottom margin.
        /// </summary>
        private double BottomSwimlanesPanelYPosition()
        {
            var top = BottomTaskPanelYPosition();
            if (BottomTaskPanel.Visibility != Visibility.Collapsed)
            {
                var bottomTaskPanelBottom = BottomTaskPanel.Position.Y + BottomTaskPanel.Size.Height + BottomTaskPanel.Margin.Bottom;
                top = Math.Max(top, bottomTaskPanelBottom);
            }

            return top;
        }

        /// <summary>
        /// Lays out the swimlane rows of the top swimlanes.
        /// </summary>
        /// <param name="finalSize"></param>
        private void ArrangeSwimlanePanelsTop(Size finalSize)
        {
            TopSwimlanesPanel.Arrange(TopSwimlanesPanel.DesiredSize);
            // The panel's bottom edge, plus its bottom margin, is aligned with the upper boundary
            // computed below.
            var yPosition = TopSwimlanesPanelYPosition() - TopSwimlanesPanel.Size.Height;
            if (TopSwimlanesPanel.Visibility != Visibility.Collapsed)
            {
                yPosition -= TopSwimlanesPanel.Margin.Bottom;
            }

            TopSwimlanesPanel.Position = new Point(0, yPosition);
        }

        /// <summary>
        /// Returns the higher (smaller y) of the canvas top and the top task panel's top edge.
        /// Collapsed task panels are ignored.
        /// </summary>
        private double TopSwimlanesPanelYPosition()
        {
            var top = TimelineCanvasYPosition();
            if (TopTaskPanel.Visibility != Visibility.Collapsed)
            {
                var topTaskPanelTop = TopTaskPanel.Position.Y;
                top = Math.Min(top, topTaskPanelTop);
            }

            return top;
        }

        /// <summary>
        /// Arranges the top gridlines panel.
        /// </summary>
        private void ArrangeGridlinesPanelTop(Size finalSize)
        {
            // The height runs from the top swimlanes panel's top edge down to the scale
            // container's top, so the gridlines fill everything above the band. This requires the
            // swimlanes to be arranged already.
            var gridlinesSize = new Size(ScaleWidthMinusPaddings, Timeband.ScaleContainer.Position.Y - TopSwimlanesPanel.Position.Y);
            // The same size also caps the panel through MaxWidth and MaxHeight.
            TopGridlinesPanel.MaxWidth = gridlinesSize.Width;
            TopGridlinesPanel.MaxHeight = gridlinesSize.Height;
            TopGridlinesPanel.Arrange(gridlinesSize);
            TopGridlinesPanel.Position = new Point(Timeband.ScaleContainer.Position.X + Timeband.ScaleContainer.Padding.Left, TopSwimlanesPanel.Position.Y);
        }

        private void ArrangeGridlinesPanelBottom(Size finalSize)
        {
            // The height runs from the scale container's bottom to the bottom swimlanes panel's
            // bottom.
            var gridlinesSize = new Size(ScaleWidthMinusPaddings, BottomSwimlanesPanel.Bottom - Timeband.ScaleContainer.Bottom);
            BottomGridlinesPanel.Arrange(gridlinesSize);
            // Bottom minus height gives back the scale container's bottom, so the panel starts
            // right under the band.
            var topPos = BottomSwimlanesPanel.Bottom - gridlinesSize.Height;
            BottomGridlinesPanel.Position = new Point(Timeband.ScaleContainer.Position.X + Timeband.ScaleContainer.Padding.Left, topPos);
        }

        /// <summary>
        /// Returns the topmost point of the timeband area: the scale top, or the today text top
        /// when it sits above. A visible top milestone panel, including its top margin, can raise
        /// it.
        /// </summary>
        private double TimelineCanvasYPosition()
        {
            var top = ScaleContainerOrTodayTextTopYPosition();
            if (TopMilestonePanel.Visibility != Visibility.Collapsed)
            {
                var topMilestonePanelTop = TopMilestonePanel.Position.Y - TopMilestonePanel.Margin.Top;
                top = Math.Min(top, topMilestonePanelTop);
            }

            return top;
        }

        /// <summary>
        /// The today text counts only when the marker is above the band and not collapsed.
        /// Otherwise the scale container's top is used.
        /// </summary>
        private double ScaleContainerOrTodayTextTopYPosition()
        {
            if (Timeband.TodayMarkerAboveTimeband && Timeband.TodayMarkerElement.Visibility != Visibility.Collapsed)
            {
                return Timeband.TodayTextElement.Position.Y;
            }

            return Timeband.ScaleContainer.Position.Y;
        }

        /// <summary>
        /// Sized to the scale width without padding and its desired height. It is placed at the
        /// scale start, below the container's bottom plus the container's bottom margin and the
        /// panel's top margin.
        /// </summary>
        private void ArrangeBottomMilestonePanel()
        {
            var availableWidth = ScaleWidthMinusPaddings;
            var childSize = new Size(availableWidth, BottomMilestonePanel.DesiredSize.Height);
            BottomMilestonePanel.Arrange(childSize);

            BottomMilestonePanel.Position = new Point(
                Timeband.ScaleContainer.Position.X + Timeband.ScaleContainer.Padding.Left,
                Timeband.ScaleContainer.Position.Y + Timeband.ScaleContainer.Size.Height + Timeband.ScaleContainer.Margin.Bottom + BottomMilestonePanel.Margin.Top
            );
        }
        private void ArrangeTopMilestonePanel()
        {
            //Arrange the milestone panel to the top so it is above the markers
            var availableWidth = ScaleWidthMinusPaddings;
            var childSize = new Size(availableWidth, TopMilestonePanel.DesiredSize.Height);
            TopMilestonePanel.Arrange(childSize);
            // The panel's bottom edge lands above the scale container, separated by the
            // container's top margin and the panel's bottom margin.
            var yPosition = Timeband.ScaleContainer.Position.Y - Timeband.ScaleContainer.Margin.Top - TopMilestonePanel.Margin.Bottom - TopMilestonePanel.Size.Height;
            TopMilestonePanel.Position = new Point(Timeband.ScaleContainer.Position.X + Timeband.ScaleContainer.Padding.Left, yPosition);
        }

        /// <summary>
        /// Example: a scale container 800 wide with left and right padding of 10 gives 780. This
        /// uses the arranged Size, whereas measure uses DesiredSize.
        /// </summary>
        private double ScaleWidthMinusPaddings
        {
            get
            {
                return Timeband.ScaleContainer.Size.Width - Timeband.ScaleContainer.Padding.Left - Timeband.ScaleContainer.Padding.Right;
            }
        }

        /// <summary>
        /// Tries to put the today marker and label below the band first, then above it. Each
        /// candidate is accepted only if no milestone on that side overlaps it.
        /// </summary>
        private void AdjustTodaySection()
        {
            if (!AutoPositionTodayMarker)
            {
                return;
            }

            // Any visibility other than Visible, hidden or collapsed, skips the adjustment.
            if (Timeband.TodayMarkerElement.Visibility != Visibility.Visible)
            {
                return;
            }

            // Stays null when both placements overlap milestones, and is passed on as null in that
            // case.
            bool? positionBelow = null;
            Thickness todayMarkerThickness, todayTextThickness;

            ComputeTodayMarkerBoundaries(out todayMarkerThickness, out todayTextThickness, true);

            if (!AreMilestonesOverlappingTodayMarker(todayMarkerThickness, todayTextThickness, BottomMilestonePanel))
            {
                positionBelow = true;
            }
            else
            {
                // Recomputes the boxes for the placement above the band and tests them against the
                // top milestones.
                ComputeTodayMarkerBoundaries(out todayMarkerThickness, out todayTextThickness, false);

                if (!AreMilestonesOverlappingTodayMarker(todayMarkerThickness, todayTextThickness, TopMilestonePanel))
                {
                    positionBelow = false;
                }
            }

            Timeband.AutoArrangeTodayMarker(positionBelow);
        }

        /// <summary>
        /// Computes the boundariers of the today marker and label either above or below the marker.
        /// </summary>
        /// <param name="todayMarkerThickness"></param>
        /// <param name="todayTextThickness"></param>
        /// <param name="belowMarker"></param>
        private void ComputeTodayMarkerBoundaries(out Thickness todayMarkerThickness, out Thickness todayTextThickness,bool belowMarker)
        {
            if (belowMarker)
            {
                // Below the band the marker box spans the marker's width and starts at the scale
                // container's bottom. The text box starts where the marker box ends and is as tall
                // as the text.
                var l = (int)Timeband.TodayMarkerElement.Position.X;
                var t = (int)(Timeband.ScaleContainer.Position.Y + Timeband.ScaleContainer.Size.Height);
                var r = (int)(Timeband.TodayMarkerElement.Position.X + Timeband.TodayMarkerElement.Size.Width);
                var b = (int)(Timeband.ScaleContainer.Position.Y + Timeband.ScaleContainer.Size.Height + Timeband.TodayMarkerElement.Size.Height);

                todayMarkerThickness = new Thickness(l, t, r, b);
                l = (int)Timeband.TodayTextElement.Position.X;
                t = (int)(Timeband.ScaleContainer.Position.Y + Timeband.ScaleContainer.Size.Height + Timeband.TodayMarkerElement.Size.Height);
                r = (int)(Timeband.TodayTextElement.Position.X + Timeband.TodayTextElement.Size.Width);
                b = (int)(Timeband.ScaleContainer.Position.Y + Timeband.ScaleContainer.Size.Height + Timeband.TodayMarkerElement.Size.Height + Timeband.TodayTextElement.Size.Height);

                todayTextThickness = new Thickness(l, t, r, b);
                return;
            }

            // Above the band the marker box takes the text element's left and right edges.
            // Vertically it runs from the combined marker-plus-text height above the scale top
            // down to the scale top.
            var l1 = (int)Timeband.TodayTextElement.Position.X;
            var t1 = (int)(Timeband.ScaleContainer.Position.Y - Timeband.TodayMarkerElement.Size.Height - Timeband.TodayTextElement.Size.Height);
            var r1 = (int)(Timeband.TodayTextElement.Position.X + Timeband.TodayTextElement.Size.Width);
            var b1 = (int)Timeband.ScaleContainer.Position.Y;
            todayMarkerThickness = new Thickness(l1, t1, r1, b1);

            // The text box shares that left, right and top but ends one marker height above the
            // scale top.
            var l2 = (int)Timeband.TodayTextElement.Position.X;
            var t2 = (int)(Timeband.ScaleContainer.Position.Y - Timeband.TodayMarkerElement.Size.Height - Timeband.TodayTextElement.Size.Height);
            var r2 = (int)(Timeband.TodayTextElement.Position.X + Timeband.TodayTextElement.Size.Width);
            var b2 = (int)(Timeband.ScaleContainer.Position.Y - Timeband.TodayMarkerElement.Size.Height);

            todayTextThickness = new Thickness(l2, t2, r2, b2);
        }

        /// <summary>
        /// Tests each milestone's marker, title and date boxes against both today boxes and returns
        /// true on the first hit. A panel with no milestones returns false.
        /// </summary>
        private bool AreMilestonesOverlappingTodayMarker(Thickness todayMarkerThickness, Thickness todayTextThickness, MilestonePanel milestones)
        {
            //we compute all the boundaries of the milestones and we check they don't overlap the marker and label
            foreach (var milestoneVisual in milestones)
            {
                // Marker bounds are truncated to ints, like the today boxes, so both sides are
                // compared on the same whole-number grid.
                var markerLeft = (int)milestoneVisual.Marker.Position.X;
                var markerTop = (int)milestoneVisual.Marker.Position.Y;
                var markerRight = (int)(milestoneVisual.Marker.Position.X + milestoneVisual.Marker.Size.Width);
                var markerBottom = (int)(milestoneVisual.Marker.Position.Y + milestoneVisual.Marker.Size.Height);
                var thicknessMarker = new Thickness(markerLeft, markerTop, markerRight, markerBottom);

                if (DoBoxesOverlap(todayMarkerThickness, thicknessMarker) || DoBoxesOverlap(todayTextThickness, thicknessMarker))
                {
                    return true;
                }

                var titleLeft = (int)milestoneVisual.Details.TitleTextElement.Position.X;
                var titleTop = (int)milestoneVisual.Details.TitleTextElement.Position.Y;
                var titleRight = (int)(milestoneVisual.Details.TitleTextElement.Position.X + milestoneVisual.Details.TitleTextElement.Size.Width);
                var titleBottom = (int)(milestoneVisual.Details.TitleTextElement.Position.Y + milestoneVisual.Details.TitleTextElement.Size.Height);
                var thicknessText = new Thickness(titleLeft, titleTop, titleRight, titleBottom);

                if (DoBoxesOverlap(todayMarkerThickness, thicknessText) || DoBoxesOverlap(todayTextThickness, thicknessText))
                {
                    return true;
                }

                var dateLeft = (int)milestoneVisual.Details.DateTextElement.Position.X;
                var dateTop = (int)milestoneVisual.Details.DateTextElement.Position.Y;
                var dateRight = (int)(milestoneVisual.Details.DateTextElement.Position.X + milestoneVisual.Details.DateTextElement.Size.Width);
                var dateBottom = (int)(milestoneVisual.Details.DateTextElement.Position.Y + milestoneVisual.Details.DateTextElement.Size.Height);
                var thicknessDate = new Thickness(dateLeft, dateTop, dateRight, dateBottom);

                if (DoBoxesOverlap(todayMarkerThickness, thicknessDate) || DoBoxesOverlap(todayTextThickness, thicknessDate))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Treats each Thickness as left, top, right, bottom edges. The comparisons are strict, so
        /// boxes that only touch do not overlap: a box whose right is 100 and one whose left is 100
        /// give false.
        /// </summary>
        private bool DoBoxesOverlap(Thickness box1, Thickness box2)
        {
            if (box1.Right > box2.Left &&
                box1.Left < box2.Right &&
                box1.Bottom > box2.Top &&
                box1.Top < box2.Bottom)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Widens all swimlane headers so that a header plus its left and right margins matches the
        /// width of the timeband elements before the scale. Headers are only ever widened here,
        /// never narrowed.
        /// </summary>
        private void EarlyAdjustSwimlanesHeaderWidth(double widthOfPreElementsInTimebandScale)
        {
            // Returns without changes when the bound document has no swimlanes.
            if (!DataContext.Swimlanes.Any())
            {
                return;
            }

            // The first bottom swimlane, or else the first top one, serves as the template for the
            // current header width and margins.
            var swimlaneVisual = BottomSwimlanesPanel.Items.FirstOrDefault();
            if (swimlaneVisual == null)
            {
                swimlaneVisual = TopSwimlanesPanel.Items.FirstOrDefault();
            }

            var headerTextBlock = swimlaneVisual.HeaderText;

            var headerWidth = headerTextBlock.MinWidth + headerTextBlock.Margin.Right + headerTextBlock.Margin.Left;
            // Example: a pre-scale width of 120, MinWidth 80 and margins of 5 and 5 give a header
            // width of 90, which is less than 120. Every header is then fixed at 110.
            if (widthOfPreElementsInTimebandScale > headerWidth)
            {
                var width = widthOfPreElementsInTimebandScale - headerTextBlock.Margin.Right - headerTextBlock.Margin.Left;
                foreach (var swimlane in TopSwimlanesPanel.Items)
                {
                    swimlane.HeaderText.MinWidth = width;
                    swimlane.HeaderText.MaxWidth = width;
                }

                foreach (var swimlane in BottomSwimlanesPanel.Items)
                {
                    swimlane.HeaderText.MinWidth = width;
                    swimlane.HeaderText.MaxWidth = width;
                }
            }
        }

        /// <summary>
        /// Repositions the milestones attached to tasks inside both swimlane panels. It must run
        /// after the swimlanes are arranged.
        /// </summary>
        private void AdjustDatesInMilestones()
        {
            var milestonesTop = GetMilestones(TopSwimlanesPanel);
            var milestonesBottom = GetMilestones(BottomSwimlanesPanel);

            var milestonesFromSwimlanes = new List<MilestoneVisual>(milestonesTop);
            milestonesFromSwimlanes.AddRange(milestonesBottom);

            foreach (var milestone in milestonesFromSwimlanes)
            {
                AdjustDateInMilestone(milestone);
            }
        }

        /// <summary>
        /// Only x is recomputed; y keeps the value the milestone already has. Top and bottom
        /// milestones alike are mapped with the top swimlanes panel's rectangle and scale
        /// transformation.
        /// </summary>
        private void AdjustDateInMilestone(MilestoneVisual milestoneVisual)
        {
            var translationRectangle = TopSwimlanesPanel.MarkerRectangle;
            var scaleTransformation = TopSwimlanesPanel.ScaleTransformation;
            // The date is mapped to an offset within the rectangle's width, then shifted by the
            // rectangle's left edge.
            var leftPosition = translationRectangle.Position.X + scaleTransformation.DateToSegmentPosition(milestoneVisual.DataContext.Date, translationRectangle.Size.Width);
            double x;
            var y = milestoneVisual.Position.Y;

            // Example: a date position of 300 and a milestone 40 wide give x 300 for a right flag
            // or void item, 260 for a left flag, and 280 for any other item, which is centred on
            // the date.
            if (milestoneVisual.DataContext.IsRightFlag || milestoneVisual.DataContext.IsVoid)
            {
                x = leftPosition;
            }
            else if (milestoneVisual.DataContext.IsLeftFlag)
            {
                x = leftPosition - milestoneVisual.Size.Width;
            }
            else
            {
                x = leftPosition - milestoneVisual.Size.Width / 2;
            }

            milestoneVisual.Position = new Point(x, y);
        }

        /// <summary>
        /// Collects the top and then the bottom related milestones of each task item, walking
        /// panels, rows and items in order. Items that are not tasks, or whose legacy task is not a
        /// TaskVisualExtended, are skipped.
        /// </summary>
        private List<MilestoneVisual> GetMilestones(SwimlanesPanel swimlanesPanel)
        {
            var milestoneVisuals = new List<MilestoneVisual>();

            foreach (var swimlane in swimlanesPanel)
            {
                foreach (var row in swimlane.ItemsPanel)
                {
                    foreach (var swimlaneItemVisual in row.Items)
                    {
                        if (swimlaneItemVisual.VisualType != SwimlaneItemType.Task)
                        {
                            continue;
                        }

                        var taskVisual = swimlaneItemVisual.Task.LegacyTask as TaskVisualExtended;

                        if (taskVisual == null)
                        {
                            continue;
                        }

                        milestoneVisuals.AddRange(taskVisual.TopRelatedMilestonesPanel.Items);
                        milestoneVisuals.AddRange(taskVisual.BottomRelatedMilestonesPanel.Items);
                    }
                }
            }

            return milestoneVisuals;
        }

        /// <summary>
        /// Searches the top task panel first, then the bottom one. It returns the first match, or
        /// null when neither panel holds the id.
        /// </summary>
        public TaskVisual GetTaskVisualById(Guid id)
        {
            var task = GetTaskAboveTimeband(id);
            if (task == null)
            {
                task = GetTaskBelowTimeband(id);
            }
            return task;
        }

        private TaskVisual GetTaskAboveTimeband(Guid id)
        {
            return TopTaskPanel.Items.FirstOrDefault(x => x.DataContext.Id == id);
        }

        private TaskVisual GetTaskBelowTimeband(Guid id)
        {
            return BottomTaskPanel.Items.FirstOrDefault(x => x.DataContext.Id == id);
        }

        /// <summary>
        /// Same lookup order as GetTaskVisualById, but over the swimlane panels' task items.
        /// </summary>
        public SwimlaneTaskVisual GetSwimlaneTaskVisualById(Guid id)
        {
            var swimlaneTask = GetSwimlaneTaskAboveTimeband(id);
            if (swimlaneTask == null)
            {
                swimlaneTask = GetSwimlaneTaskBelowTimeband(id);
            }

            return swimlaneTask;
        }

        private SwimlaneTaskVisual GetSwimlaneTaskAboveTimeband(Guid id)
        {
            return FindSwimlaneTaskVisual(TopSwimlanesPanel, id);
        }

        private SwimlaneTaskVisual GetSwimlaneTaskBelowTimeband(Guid id)
        {
            return FindSwimlaneTaskVisual(BottomSwimlanesPanel, id);
        }

        /// <summary>
        /// Walks swimlanes, then rows, and returns the Task of the first task item whose Id
        /// matches. It returns null if none matches.
        /// </summary>
        private SwimlaneTaskVisual FindSwimlaneTaskVisual(SwimlanesPanel swimlanesPanel, Guid id)
        {
            foreach (var swimlaneVisual in swimlanesPanel.Items)
            {
                foreach (var swimlaneRowVisual in swimlaneVisual.ItemsPanel.Items)
                {
                    var swimlaneItemVisual = swimlaneRowVisual.Items.FirstOrDefault(p => p.VisualType == SwimlaneItemType.Task && p.Id == id);
                    if (swimlaneItemVisual != null)
                    {
                        return swimlaneItemVisual.Task;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds connectors in stages. Task, milestone and swimlane-task connectors are added
        /// first, and cluster connectors are then added against those.
        /// </summary>
        private void ArrangeConnectors()
        {
            ArrangeTaskConnectors();
            ArrangeMilestoneConnectors();
            ArrangeSwimlaneTaskConnectors();
            HandleCollisionsWithExistingConnectors(_connectorLayoutParameters.MaxDistanceToCompressTwoConnectors);
            // The snapshots are taken after the cluster connectors are added, so weighting and
            // pruning cover every connector in the panels.
            var topConnectors = TopConnectorsPanel.Items.ToList();
            var bottomConnectors = BottomConnectorsPanel.Items.ToList();
            ApplyMilestoneWeightToConnectorsAtSimilarX(topConnectors, _connectorLayoutParameters.MaxDistanceToCompressTwoConnectors);
            ApplyMilestoneWeightToConnectorsAtSimilarX(bottomConnectors, _connectorLayoutParameters.MaxDistanceToCompressTwoConnectors);
            RemoveSmallSegmentsProducedByClippingConnectorsWithTimeband(topConnectors, _connectorLayoutParameters.MinConnectorSegmentLength);
            RemoveSmallSegmentsProducedByClippingConnectorsWithTimeband(bottomConnectors, _connectorLayoutParameters.MinConnectorSegmentLength);

            // Naming comes last so the numbering reflects the segments left after short ones are
            // removed.
            AssignNameToSegments();
        }

        private void ArrangeSwimlaneTaskConnectors()
        {
            ArrangeSwimlaneTaskConnectorsAboveTimeline();
            ArrangeSwimlaneTaskConnectorsBelowTimeline();
        }

        /// <summary>
        /// Flattens the top swimlanes into their rows' task items and keeps only those whose legacy
        /// task is a TaskVisualExtended. It then adds the milestone-on-task connectors for them to
        /// the top connectors panel.
        /// </summary>
        private void ArrangeSwimlaneTaskConnectorsAboveTimeline()
        {
            var tasks = TopSwimlanesPanel.Items
                .SelectMany(x => x.ItemsPanel)
                .SelectMany(x => x.Items)
                .Where(x => x.VisualType == SwimlaneItemType.Task && x.Task.LegacyTask is TaskVisualExtended)
                .Select(x => x.Task.LegacyTask)
                .Cast<TaskVisualExtended>()
                .ToList();
            var processTaskConnectors = new ProcessTaskConnectors();
            var connectors = GetMilestoneOnTaskConnectors(tasks, processTaskConnectors);
            TopConnectorsPanel.AddConnectors(connectors);
        }

        private void ArrangeSwimlaneTaskConnectorsBelowTimeline()
        {
            var tasks = BottomSwimlanesPanel.Items
                .SelectMany(x => x.ItemsPanel)
                .SelectMany(x => x.Items)
                .Where(x => x.VisualType == SwimlaneItemType.Task && x.Task.LegacyTask is TaskVisualExtended)
                .Select(x => x.Task.LegacyTask)
                .Cast<TaskVisualExtended>()
                .ToList();
            var processTaskConnectors = new ProcessTaskConnectors();
            var connectors = GetMilestoneOnTaskConnectors(tasks, processTaskConnectors);
            BottomConnectorsPanel.AddConnectors(connectors);
        }

        /// <summary>
        /// A single ProcessTaskConnectors instance and one result list are used for all tasks, and
        /// each call appends to that list.
        /// </summary>
        private List<ConnectorVisual> GetMilestoneOnTaskConnectors(List<TaskVisualExtended> tasks, ProcessTaskConnectors processTaskConnectors)
        {
            var connectors = new List<ConnectorVisual>();
            foreach (var task in tasks)
            {
                processTaskConnectors.ArrangeMilestoneOnTaskConnectors(task, _connectorLayoutParameters, connectors, true);
            }

            return connectors;
        }

        private void AssignNameToSegments()
        {
            AssignNameToTopSegments();
            AssignNameToBottomSegments();
        }

        private void AssignNameToBottomSegments()
        {
            foreach (var connectorVisual in BottomConnectorsPanel)
            {
                AssignNameToSegments(connectorVisual.VisibleSegments);
            }
        }

        private void AssignNameToTopSegments()
        {
            foreach (var connectorVisual in TopConnectorsPanel)
            {
                AssignNameToSegments(connectorVisual.VisibleSegments);
            }
        }

        /// <summary>
        /// Appends a 1-based position to each segment's existing name. The second segment of a list
        /// whose names are "A" becomes "A2".
        /// </summary>
        private static void AssignNameToSegments(List<Segment> segments)
        {
            var counter = 1;
            foreach (var seg in segments)
            {
                seg.Name += counter.ToString();
                counter++;
            }
        }

        /// <summary>
        /// Executes the logic of connectors collision with existing connectors for the milestone clusters.
        /// </summary>
        private void HandleCollisionsWithExistingConnectors(double maxDistanceToCompressTwoConnectors)
        {
            // These are copies made before any cluster connectors are added. Connectors produced
            // for one cluster are therefore not in the existing lists used for later clusters.
            var topExistingConnectors = new List<ConnectorVisual>(TopConnectorsPanel.Items);
            var bottomExistingConnectors = new List<ConnectorVisual>(BottomConnectorsPanel.Items);

            //handle milestone clusters in top panel
            foreach (var milestonesClusterVisual in TopMilestonePanel.MilestoneClusters)
            {
                // The boolean is false for the top panel and true for the bottom one.
                var connectors = ProcessMilestoneConnectors.ProcessConnectors(milestonesClusterVisual, false, topExistingConnectors, maxDistanceToCompressTwoConnectors);
                TopConnectorsPanel.AddConnectors(connectors);
            }

            //handle milestone clusters in bottom panel
            foreach (var milestonesClusterVisual in BottomMilestonePanel.MilestoneClusters)
            {
                var connectors = ProcessMilestoneConnectors.ProcessConnectors(milestonesClusterVisual, true, bottomExistingConnectors, maxDistanceToCompressTwoConnectors);
                BottomConnectorsPanel.AddConnectors(connectors);
            }
        }

        public void ArrangeTaskConnectors()
        {
            ArrangeTaskConnectorsAboveTimeline();
            ArrangeTaskConnectorsBelowTimeline();
        }

        /// <summary>
        /// Builds horizontal task-to-milestone connectors and vertical task-to-timeband connectors.
        /// The vertical ones use the timeband's top y as their end line.
        /// </summary>
        private void ArrangeTaskConnectorsAboveTimeline()
        {
            var processTaskConnectors = new ProcessTaskConnectors();
            var milestoneConnectors = processTaskConnectors.ProcessHorizontalConnectors(TopTaskPanel.Items, TopMilestonePanel.Items, TopMilestonePanel.MilestoneClusters,
                new ConnectorOperationsTopPanel(), _connectorLayoutParameters);
            var timebandConnectors = processTaskConnectors.ProcessVerticalConnectors(TopTaskPanel.Items, TopMilestonePanel.Items, TopMilestonePanel.MilestoneClusters,
                Timeband.Position.Y, new ConnectorOperationsTopPanel(), _connectorLayoutParameters);

            // Clipping applies only on the side where the today marker sits; here, above the band.
            if (Timeband.TodayMarkerAboveTimeband)
            {
                ClipConnectorsAroundToday(milestoneConnectors);
                ClipConnectorsAroundToday(timebandConnectors);
            }

            TopConnectorsPanel.AddConnectors(milestoneConnectors);
            TopConnectorsPanel.AddConnectors(timebandConnectors);
        }

        private void ArrangeTaskConnectorsBelowTimeline()
        {
            var processTaskConnectors = new ProcessTaskConnectors();
            var milestoneConnectors = processTaskConnectors.ProcessHorizontalConnectors(BottomTaskPanel.Items, BottomMilestonePanel.Items, BottomMilestonePanel.MilestoneClusters,
                new ConnectorOperationsBottomPanel(), _connectorLayoutParameters);
            // Below the band the end line is the timeband's y plus the scale container's height,
            // which is its lower edge.
            var timebandConnectors = processTaskConnectors.ProcessVerticalConnectors(BottomTaskPanel.Items, BottomMilestonePanel.Items, BottomMilestonePanel.MilestoneClusters,
                Timeband.Position.Y + Timeband.ScaleContainer.Size.Height, new ConnectorOperationsBottomPanel(), _connectorLayoutParameters);

            if (!Timeband.TodayMarkerAboveTimeband)
            {
                ClipConnectorsAroundToday(milestoneConnectors);
                ClipConnectorsAroundToday(timebandConnectors);
            }

            BottomConnectorsPanel.AddConnectors(milestoneConnectors);
            BottomConnectorsPanel.AddConnectors(timebandConnectors);
        }

        /// <summary>
        /// Compresses connectors who are too close (e.g. vertical segments have x too close), so an arrow, in cases
        /// when needed (sharp curve) doesn't overlap another connector.
        /// </summary>
        /// <param name="connectorVisuals">
        /// The connectors to be processed based on their position on the
        /// timelines.
        /// </param>
        /// <param name="margin">
        /// Defines how much separated in x need to be the connectors to avoid merge.
        /// </param>
        private void ApplyMilestoneWeightToConnectorsAtSimilarX(List<ConnectorVisual> connectorVisuals, double margin)
        {
            // The candidate x positions come from connectors that are neither flag connectors nor
            // already at milestone weight. Every non-flag connector that ConnectorUtils reports
            // near such an x then gets milestone weight.
            var distinctXsOfVerticalSegments = connectorVisuals.Where(x => !x.IsFlagConnector && x.LineWeight != ExtensionMethods.ConnectorThicknessToValue(ConnectorThickness.Milestone))
                .Select(x => x.Position.X).Distinct();
            var connectorsToProcess = connectorVisuals.Where(x => !x.IsFlagConnector).ToList();
            foreach (var distinctX in distinctXsOfVerticalSegments)
            {
                foreach (var connectorVisual in ConnectorUtils.GetConnectorsAtSimilarXPosition(connectorsToProcess, distinctX, margin))
                {
                    connectorVisual.LineWeight = ExtensionMethods.ConnectorThicknessToValue(ConnectorThickness.Milestone);
                }
            }
        }

        /// <summary>
        /// Removes segments too small generated from clipping connectors with the timeband or flag connectors.
        /// </summary>
        /// <param name="connectorVisuals">
        /// The connectors to be processed based on their position on the
        /// timelines.
        /// </param>
        /// <param name="minSegmentLength">
        /// The minimal length of a segment that is kept.
        /// </param>
        private void RemoveSmallSegmentsProducedByClippingConnectorsWithTimeband(
            List<ConnectorVisual> connectorVisuals, double minSegmentLength)
        {
            // Segments strictly shorter than the minimal length are dropped. One exactly equal to
            // it is kept.
            Predicate<Segment> predicate = x => x.Length < minSegmentLength;

            // Only visible non-flag connectors are pruned; the rest keep all their segments.
            foreach (var connectorVisual in connectorVisuals)
            {
                if (connectorVisual.Visibility == Visibility.Visible && !connectorVisual.IsFlagConnector)
                {
                    connectorVisual.VisibleSegments.RemoveAll(predicate);
                }
            }
        }

        public void ArrangeMilestoneConnectors()
        {
            ArrangeMilestoneConnectorsAboveTimeline();
            ArrangeMilestoneConnectorsBelowTimeline();
        }

        private void ArrangeMilestoneConnectorsAboveTimeline()
        {
            // Milestone connectors above the band end at the timeband's top y.
            var milestoneConnectors = ProcessMilestoneConnectors.GetConnectors(TopMilestonePanel.Items, Timeband.Position.Y, new ConnectorOperationsTopPanel(),
                _connectorLayoutParameters);

            if (Timeband.TodayMarkerAboveTimeband)
            {
                ClipConnectorsAroundToday(milestoneConnectors);
            }

            TopConnectorsPanel.AddConnectors(milestoneConnectors);
        }

        private void ArrangeMilestoneConnectorsBelowTimeline()
        {
            // When the scale container is null, a fixed height of 20 is used in place of its
            // height.
            var timebandHeight = Timeband.ScaleContainer != null
                ? Timeband.ScaleContainer.Size.Height
                : 20;
            var milestoneConnectors = ProcessMilestoneConnectors.GetConnectors(BottomMilestonePanel.Items, Timeband.Position.Y + timebandHeight,
                new ConnectorOperationsBottomPanel(), _connectorLayoutParameters);

            if (!Timeband.TodayMarkerAboveTimeband)
            {
                ClipConnectorsAroundToday(milestoneConnectors);
            }

            BottomConnectorsPanel.AddConnectors(milestoneConnectors);
        }

        /// <summary>
        /// Clips the connectors where they cross the today text and the today marker.
        /// </summary>
        /// <param name="connectors"></param>
        private void ClipConnectorsAroundToday(List<ConnectorVisual> connectors)
        {
            // The text element is passed as is, while the marker is first turned into a Rectangle
            // from its position and size. Each is used only when fully Visible.
            if (Timeband.TodayTextElement.Visibility == Visibility.Visible)
            {
                ProcessMilestoneConnectors.UpdateVisibleSegmentsForConnectors(connectors, Timeband.TodayTextElement);
            }

            if (Timeband.TodayMarkerElement.Visibility == Visibility.Visible)
            {
                var todayMarker = new Rectangle(Timeband.TodayMarkerElement.Position, Timeband.TodayMarkerElement.Size);
                ProcessMilestoneConnectors.UpdateVisibleSegmentsForConnectors(connectors, todayMarker);
            }
        }
    }
}
