/*
 * Builds the connector lines that link task bars on a timeline to their text and to a lane below
 * them. It makes horizontal lines from a task's centre-top text to its bar or centre-bottom
 * caption, and vertical lines from the bar down to a given Y. ProcessHorizontalConnectors and
 * ProcessVerticalConnectors are the entry points, and each stores the passed IConnectorOperations
 * in a field that the left and right vertical builders read, so those builders depend on an entry
 * point having run first. Each vertical segment collects the pieces where it crosses milestones,
 * other tasks and cluster milestones, and is then split into visible segments. Afterwards,
 * segments inside milestone clusters are forced solid, and tasks with related milestone panels get
 * upper and lower milestone connectors appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Core.Visuals.Connectors;

namespace LORBEREL.Core.Visuals
{
    /// <summary>
    /// Its only state is the operations field, which each Process call overwrites, so the last call
    /// decides which offsets the vertical builders use on this instance.
    /// </summary>
    public class ProcessTaskConnectors
    {
        /// <summary>
        /// Set at the start of both Process methods and null before then. The left and right
        /// segment builders add its offsets to Marker.Position.Y to find where a vertical line
        /// starts.
        /// </summary>
        private IConnectorOperations _connectorOperations;

        /// <summary>
        /// Draws a line at the bar's vertical middle from the right edge of the centre-top text
        /// slot to the left edge of the centre-bottom slot when that slot holds elements, or
        /// otherwise to the bar's left X. It returns a collapsed, named placeholder rather than
        /// null, so every hidden case still yields an entry carrying the same generated id.
        /// </summary>
        private static ConnectorVisual CreateTaskVisualStartHorizontalConnectorWithTaskText(TaskVisual taskVisual, double minHorizontalConnectorLength)
        {
            // Hairline weight is never drawn horizontally; the placeholder keeps the name a drawn
            // connector would have had.
            if (taskVisual.DataContext.Style.HorizontalConnectorStyle.LineWeight.LineWeightToThickness() == ConnectorThickness.Hairline)
            {
                return new ConnectorVisual
                {
                    Visibility = Visibility.Collapsed,
                    Name = VisualsIdGenerator.GenerateUniqueId(taskVisual.DataContext.Id, VisualTimelineElementType.Task, VisualTaskElementPart.HorizontalTaskVisualStartConnectorWithTaskText)
                };
            }

            TaskTextSlot centerTopSlot = taskVisual.TextSlotManager[TaskElementPositions.CenterTop];
            TaskTextSlot centerBottomSlot = taskVisual.TextSlotManager[TaskElementPositions.CenterBottom];
            // A caption in the centre-bottom slot moves the line's end from the bar's left edge to
            // that caption.
            var hasCenterBottomCaption = centerBottomSlot.GetTaskElements().Count > 0;

            // Example: a marker at Y 100 with height 20 puts the line at Y 110.
            var barMiddleY = taskVisual.Marker.Position.Y + (taskVisual.Marker.Size.Height / 2f);

            // Example: a centre-top slot at X 10 and width 40 starts the line at X 50; with no
            // centre-bottom caption and the marker at X 120, the line ends at X 120, a gap of 70.
            var start = new Point(centerTopSlot.Position.X + centerTopSlot.Size.Width, barMiddleY);
            var end = new Point(hasCenterBottomCaption ? centerBottomSlot.Position.X : taskVisual.Marker.Position.X, barMiddleY);

            var segment = new Segment
            {
                Point1 = start,
                Point2 = end,
                Name = VisualsIdGenerator.GenerateUniqueId(taskVisual.DataContext.Id, VisualTimelineElementType.Task, VisualTaskElementPart.HorizontalTaskVisualStartConnectorWithTaskText),
                LineType = taskVisual.DataContext.Style.HorizontalConnectorStyle.LineType,
                Background = taskVisual.DataContext.Style.HorizontalConnectorStyle.LineColor
            };

            //if segment isn't long enough then don't paint connector
            if (Math.Abs(end.X - start.X) < minHorizontalConnectorLength)
            {
                // The gap is an absolute X difference, so direction does not matter; with a
                // minimum length of 80, the 70-unit example above comes back collapsed.
                return new ConnectorVisual
                {
                    Visibility = Visibility.Collapsed,
                    Name = VisualsIdGenerator.GenerateUniqueId(taskVisual.DataContext.Id, VisualTimelineElementType.Task, VisualTaskElementPart.HorizontalTaskVisualStartConnectorWithTaskText)
                };
            }
            
            // The one full segment maps to an empty list of cut pieces, because horizontal
            // connectors skip the intersection pass that vertical connectors go through.
            var connector = new ConnectorVisual
            {
                FullSegments = new Dictionary<Segment, List<Segment>> { { segment, new List<Segment>() } },
                ForegroundColor = taskVisual.DataContext.Style.HorizontalConnectorStyle.LineColor.AsLocalColor(),
                Background = taskVisual.DataContext.Style.HorizontalConnectorStyle.LineColor,
                LineWeight = taskVisual.DataContext.Style.HorizontalConnectorStyle.LineWeight,
                LineType = taskVisual.DataContext.Style.HorizontalConnectorStyle.LineType,
                Visibility = Visibility.Visible,
                Name = VisualsIdGenerator.GenerateUniqueId(taskVisual.DataContext.Id, VisualTimelineElementType.Task, VisualTaskElementPart.HorizontalTaskVisualStartConnectorWithTaskText),
                Position = start
            };

            // Zero-length segments are left out of the visible list; after the length check above,
            // this only comes into play when the minimum length is zero or less.
            connector.VisibleSegments = connector.FullSegments.Where(item => item.Key.Point1 != item.Key.Point2).Select(item => item.Key).ToList();
            // Called after VisibleSegments is assigned, the same order every builder here follows.
            connector.SetSegmentsAsVisualChildren();
            return connector;
        }

        /// <summary>
        /// Wraps the left segment in a connector styled from the vertical connector style, with
        /// visibility taken from the style's IsVisible flag. VisibleSegments is not set here;
        /// ProcessIntersectedConnectorSegments fills it later.
        /// </summary>
        private ConnectorVisual CreateLeftVerticalConnector(TaskVisual taskVisual, double bottomLaneY)
        {
            Segment segment = CreateLeftVerticalConnectorSegment(taskVisual, bottomLaneY);
            var connector = new ConnectorVisual
            {
                FullSegments = new Dictionary<Segment, List<Segment>> { { segment, new List<Segment>() } },
                Background = taskVisual.DataContext.Style.VerticalConnectorStyle.LineColor,
                ForegroundColor = taskVisual.DataContext.Style.VerticalConnectorStyle.LineColor.AsLocalColor(),
                LineWeight = taskVisual.DataContext.Style.VerticalConnectorStyle.LineWeight,
                LineType = taskVisual.DataContext.Style.VerticalConnectorStyle.LineType,
                Visibility = taskVisual.DataContext.Style.IsVisible ? Visibility.Visible : Visibility.Collapsed,
                Position = segment.Point1
            };

            return connector;
        }

        /// <summary>
        /// Places the line at the marker's left X shifted right by the inset, running from the
        /// marker top plus the operations' left offset down to bottomLaneY. It needs
        /// _connectorOperations set by an entry point.
        /// </summary>
        private Segment CreateLeftVerticalConnectorSegment(TaskVisual taskVisual, double bottomLaneY)
        {
            float offset = GetConnectorInset(taskVisual);
            double connectorOffset = _connectorOperations.CalculateLeftConnectorOffset(taskVisual);
            var segment = new Segment
            {
                Point1 = new Point((taskVisual.Marker.Position.X + offset), taskVisual.Marker.Position.Y + connectorOffset),
                Point2 = new Point((taskVisual.Marker.Position.X + offset), bottomLaneY),
                Name = VisualsIdGenerator.GenerateUniqueId(taskVisual.DataContext.Id, VisualTimelineElementType.Task, VisualTaskElementPart.LeftLineVerticalConnector),
                LineType = taskVisual.DataContext.Style.VerticalConnectorStyle.LineType,
                Background = taskVisual.DataContext.Style.VerticalConnectorStyle.LineColor
            };

            return segment;
        }

        /// <summary>
        /// Returns half the line weight minus half a unit, so a thick line sits inside the marker
        /// edge rather than straddling it. Example: weight 3 gives 1.0, and weight 1 gives 0.
        /// </summary>
        private static float GetConnectorInset(TaskVisual taskVisual)
        {
            return taskVisual.DataContext.Style.VerticalConnectorStyle.LineWeight / 2f - 0.5f;
        }

        /// <summary>
        /// Right-side counterpart of CreateLeftVerticalConnector, with the same styling and the
        /// same IsVisible-based visibility.
        /// </summary>
        private ConnectorVisual CreateConnectorOnRightLine(TaskVisual taskVisual, double bottomLaneY)
        {
            Segment segment = CreateRightVerticalConnectorSegment(taskVisual, bottomLaneY);

            var connector = new ConnectorVisual
            {
                FullSegments = new Dictionary<Segment, List<Segment>> { { segment, new List<Segment>() } },
                Background = taskVisual.DataContext.Style.VerticalConnectorStyle.LineColor,
                ForegroundColor = taskVisual.DataContext.Style.VerticalConnectorStyle.LineColor.AsLocalColor(),
                LineWeight = taskVisual.DataContext.Style.VerticalConnectorStyle.LineWeight,
                LineType = taskVisual.DataContext.Style.VerticalConnectorStyle.LineType,
                Visibility = taskVisual.DataContext.Style.IsVisible ? Visibility.Visible : Visibility.Collapsed,
                Position = segment.Point1
            };

            return connector;
        }

        /// <summary>
        /// The start Y adds the operations' right offset to the marker top, and the line ends at
        /// bottomLaneY. Example: a marker at X 100 with width 60 and weight 3 gives X 159.
        /// </summary>
        private Segment CreateRightVerticalConnectorSegment(TaskVisual taskVisual, double bottomLaneY)
        {
            double connectorOffset = _connectorOperations.CalculateRightConnectorOffset(taskVisual);
            var segment = new Segment
            {
                Point1 = new Point(GetRightVerticalConnectorStartPositionX(taskVisual), taskVisual.Marker.Position.Y + connectorOffset),
                Point2 = new Point(GetRightVerticalConnectorEndPositionX(taskVisual), bottomLaneY),
                Name = VisualsIdGenerator.GenerateUniqueId(taskVisual.DataContext.Id, VisualTimelineElementType.Task, VisualTaskElementPart.RightLineVerticalConnector),
                LineType = taskVisual.DataContext.Style.VerticalConnectorStyle.LineType,
                Background = taskVisual.DataContext.Style.VerticalConnectorStyle.LineColor
            };

            return segment;
        }
        
        /// <summary>
        /// Returns two collapsed placeholders, right then left, named like the real connectors, so
        /// a hairline task still produces both ids.
        /// </summary>
        private static List<ConnectorVisual> CreateVerticalConnectorsForHairLineStyle(TaskVisual taskVisual)
        {
            return new List<ConnectorVisual>
                       {
                           new ConnectorVisual
                               {
                                   Visibility = Visibility.Collapsed,
                                   Name = VisualsIdGenerator.GenerateUniqueId(
                                       taskVisual.DataContext.Id,
                                       VisualTimelineElementType.Task,
                                       VisualTaskElementPart.RightLineVerticalConnector)
                               },
                           new ConnectorVisual
                               {
                                   Visibility = Visibility.Collapsed,
                                   Name = VisualsIdGenerator.GenerateUniqueId(
                                       taskVisual.DataContext.Id,
                                       VisualTimelineElementType.Task,
                                       VisualTaskElementPart.LeftLineVerticalConnector)
                               }
                       };
        }

        /// <summary>
        /// Bottom X of the right line: the marker's right edge minus the inset.
        /// </summary>
        private static double GetRightVerticalConnectorEndPositionX(TaskVisual taskVisual)
        {
            return taskVisual.Marker.Position.X + taskVisual.Marker.Size.Width - GetConnectorInset(taskVisual);
        }

        /// <summary>
        /// Top X is computed the same way as the bottom X, which keeps the right line vertical.
        /// </summary>
        private static double GetRightVerticalConnectorStartPositionX(TaskVisual taskVisual)
        {
            return taskVisual.Marker.Position.X + taskVisual.Marker.Size.Width - GetConnectorInset(taskVisual);
        }

        /// <summary>
        /// Adds one horizontal connector for each task whose centre-top slot rule includes task
        /// text, in task order.
        /// </summary>
        internal List<ConnectorVisual> ProcessHorizontalConnectors(
            List<TaskVisual> taskVisuals,
            List<MilestoneVisual> milestoneVisuals,
            List<MilestonesClusterVisual> milestonesClusterVisuals,
            IConnectorOperations connectorOperation,
            IConnectorLayoutParameters connectorLayout)
        {
            // Stored so that vertical builders later called on this instance see these operations.
            _connectorOperations = connectorOperation;
            var connectors = new List<ConnectorVisual>();

            foreach (var taskVisual in taskVisuals)
            {
                if (IsHorizontalTaskConnectorShown(taskVisual))
                {
                    // The builder returns a collapsed placeholder rather than null for hairline or
                    // short gaps, so those tasks still contribute an entry.
                    connectors.AddIfNotNull(CreateTaskVisualStartHorizontalConnectorWithTaskText(taskVisual, connectorLayout.MinHorizontalConnectorLength));
                }
            }

            return connectors;
        }

        /// <summary>
        /// For each task, this builds its vertical connectors, cuts them around whatever they
        /// cross, and then adds milestone-on-task connectors for extended tasks. The solid-line
        /// pass runs once after the loop so it also sees the milestone connectors.
        /// </summary>
        internal List<ConnectorVisual> ProcessVerticalConnectors(
            List<TaskVisual> taskVisuals,
            List<MilestoneVisual> milestoneVisuals,
            List<MilestonesClusterVisual> milestonesClusterVisuals,
            double bottomLaneY,
            IConnectorOperations connectorOperation,
            IConnectorLayoutParameters connectorLayout)
        {
            // Must be set before the loop, because the left and right segment builders read it.
            _connectorOperations = connectorOperation;
            var connectors = new List<ConnectorVisual>();

            foreach (var task in taskVisuals)
            {
                CreateTaskVisualVerticalConnectors(taskVisuals, milestoneVisuals, milestonesClusterVisuals, bottomLaneY, task, connectors, connectorLayout.MiniTaskWidthToShowSeparateVerticalConnectors);

                // Only tasks of the extended type carry top and bottom related-milestone panels.
                var taskWithMilestones = task as TaskVisualExtended;

                if (taskWithMilestones != null)
                {
                    // Passes false as the swimlane flag to both panel operation objects.
                    ArrangeMilestoneOnTaskConnectors(taskWithMilestones, connectorLayout, connectors, false);
                }                
            }

            MakeSegmentsInsideMilestoneClustersSolid(milestonesClusterVisuals, connectors);           

            return connectors;
        }

        /// <summary>
        /// Tests every connector against every cluster, so the work grows with clusters times
        /// connectors; a segment inside several clusters is simply set solid again.
        /// </summary>
        private void MakeSegmentsInsideMilestoneClustersSolid(List<MilestonesClusterVisual> milestonesClusterVisuals, List<ConnectorVisual> connectors)
        {
            foreach (MilestonesClusterVisual milestonesClusterVisual in milestonesClusterVisuals)
            {
                foreach (ConnectorVisual connector in connectors)
                {
                    MakeSegmentsInsideClusterSolid(connector, milestonesClusterVisual);
                }
            }
        }

        /// <summary>
        /// Only VisibleSegments are examined, so each connector in the list needs that list
        /// assigned. A segment found inside the cluster rectangle loses its dash pattern.
        /// </summary>
        private static void MakeSegmentsInsideClusterSolid(ConnectorVisual connector, MilestonesClusterVisual milestonesClusterVisual)
        {
            foreach (Segment seg in connector.VisibleSegments)
            {
                if (ElementsIntersection.IsSegmentInsideRectangle(milestonesClusterVisual, seg))
                {
                    seg.LineType = LineType.Solid;

                    if (seg.Background != null)
                    {
                        seg.Background.AsLocalColor().A = Byte.MaxValue;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses one of three shapes. Markers narrower than the threshold get a single line below
        /// the left text; hairline style gets two collapsed placeholders; otherwise the task gets
        /// separate lines at the left and right marker edges. Width is tested first, so a narrow
        /// hairline task gets one collapsed connector from the split builder, not two. Example:
        /// with a threshold of 30, a marker 20 wide takes the single-line path.
        /// </summary>
        private void CreateTaskVisualVerticalConnectors(List<TaskVisual> taskVisualList, List<MilestoneVisual> milestoneVisuals, List<MilestonesClusterVisual> milestoneClusterVisuals, double bottomLaneY, TaskVisual taskVisual, List<ConnectorVisual> connectors, double minTaskWidthToDrawSeparatedLinks)
        {
            var localConnectors = new List<ConnectorVisual>();

            if (taskVisual.Marker.Size.Width < minTaskWidthToDrawSeparatedLinks)
            {
                ConnectorVisual visibleCentralConnector = this.CreateSplittedVerticalConnectorWithoutTextAtTop(taskVisual, bottomLaneY);
                localConnectors.AddIfNotNull(visibleCentralConnector);
            }
            else if (taskVisual.DataContext.Style.VerticalConnectorStyle.LineWeight.LineWeightToThickness() == ConnectorThickness.Hairline)
            {
                localConnectors.AddRange(CreateVerticalConnectorsForHairLineStyle(taskVisual));
            }
            else
            {
                var leftVerticalConnector = this.CreateLeftVerticalConnector(taskVisual, bottomLaneY);
                localConnectors.AddIfNotNull(leftVerticalConnector);

                var rightVerticalConnector = this.CreateConnectorOnRightLine(taskVisual, bottomLaneY);
                localConnectors.AddIfNotNull(rightVerticalConnector);
            }

            // Each connector, placeholders included, goes through the intersection pass before it
            // joins the shared list.
            foreach (var connector in localConnectors)
            {
                ProcessIntersectedConnectorSegments(taskVisualList, milestoneVisuals, milestoneClusterVisuals, connector, taskVisual);
                connectors.Add(connector);
            }

        }

        /// <summary>
        /// For each full segment, milestones, other tasks and cluster milestones add their overlap
        /// pieces to the segment's cut list, and the segment is then split around them into visible
        /// pieces. The owning task is excluded, so a line is not cut by its own marker or text.
        /// </summary>
        private static void ProcessIntersectedConnectorSegments(List<TaskVisual> taskVisualList, List<MilestoneVisual> milestoneVisuals, List<MilestonesClusterVisual> milestoneClusterVisuals, ConnectorVisual connector, TaskVisual task)
        {
            // Replaces any list a builder set, such as the whole-segment list from the split
            // builder.
            connector.VisibleSegments = new List<Segment>();

            foreach (var connectorFullSegment in connector.FullSegments)
            {
                ProcessConnectorSegmentsOfMilestones(milestoneVisuals, connectorFullSegment);

                ProcessConnectorSegmentsOfOtherTasks(taskVisualList, task, connectorFullSegment);

                ProcessConnectorSegmentsOfMilestoneClusters(milestoneClusterVisuals, connectorFullSegment);

                // The cut pieces accumulate in the dictionary value and are not cleared here, so
                // the pass expects to run once per connector.
                connector.VisibleSegments.AddRangeIfNotNull(ElementsIntersection.CreateSegmentsBySplittingSegment(connectorFullSegment.Key, connectorFullSegment.Value));
            }

            connector.SetSegmentsAsVisualChildren();
        }

        /// <summary>
        /// Reference comparison skips the task that owns the connector being cut.
        /// </summary>
        private static void ProcessConnectorSegmentsOfOtherTasks(List<TaskVisual> taskVisualList, TaskVisual task, KeyValuePair<Segment, List<Segment>> segment)
        {
            foreach (TaskVisual otherTask in taskVisualList)
            {
                if (otherTask != task)
                {
                    CalculateIntersectionWithTextSlotsAndTaskMarker(otherTask, segment);
                }
            }
        }

        /// <summary>
        /// Each free milestone's date and title can add overlap pieces to the segment's cut list.
        /// </summary>
        private static void ProcessConnectorSegmentsOfMilestones(List<MilestoneVisual> milestoneVisuals, KeyValuePair<Segment, List<Segment>> segment)
        {
            foreach (var milestone in milestoneVisuals)
            {
                ProcessMilestoneConnectors.CalculateIntersectionWithDateAndTitle(milestone, segment);
            }
        }

        private static void ProcessConnectorSegmentsOfMilestoneClusters(List<MilestonesClusterVisual> milestoneClusterVisuals, KeyValuePair<Segment, List<Segment>> segment)
        {
            foreach (MilestonesClusterVisual milestoneClusterVisual in milestoneClusterVisuals)
            {
                CalculateIntersectionWithClusterMilestones(milestoneClusterVisual, segment);
            }
        }

        /// <summary>
        /// Milestones inside a cluster are tested one by one from the cluster's details list, using
        /// the same date-and-title check as free milestones.
        /// </summary>
        private static void CalculateIntersectionWithClusterMilestones(MilestonesClusterVisual milestoneClusterVisual, KeyValuePair<Segment, List<Segment>> segment)
        {
            foreach (var milestoneDetails in milestoneClusterVisual.Details.MilestonesList)
            {
                ProcessMilestoneConnectors.CalculateIntersectionWithDateAndTitle(milestoneDetails, segment);
            }
        }

        /// <summary>
        /// Only visible text elements cut the line, so hidden text leaves it whole; the task marker
        /// is tested after all slots.
        /// </summary>
        private static void CalculateIntersectionWithTextSlotsAndTaskMarker(TaskVisual taskVisual, KeyValuePair<Segment, List<Segment>> segment)
        {
            foreach (TaskTextSlot textSlot in taskVisual.TextSlotManager)
            {
                foreach (var textElement in textSlot.GetTaskElements())
                {
                    if (textElement.Visual.Visibility == Visibility.Visible)
                    {
                        segment.Value.AddIfNotNull(ElementsIntersection.CalculateIntersectionSegment(textElement.Visual, segment.Key));
                    }
                }
            }

            segment.Value.AddIfNotNull(ElementsIntersection.CalculateIntersectionSegment(taskVisual.Marker, segment.Key));
        }

        /// <summary>
        /// Used for markers narrower than the layout threshold: one vertical line at the left-top
        /// slot's X, running from the left-bottom slot's Y down to bottomLaneY, so it starts below
        /// the left text. A hairline style returns a collapsed placeholder under its own id.
        /// </summary>
        private ConnectorVisual CreateSplittedVerticalConnectorWithoutTextAtTop(TaskVisual taskVisual, double bottomLaneY)
        {
            if (taskVisual.DataContext.Style.VerticalConnectorStyle.LineWeight.LineWeightToThickness() == ConnectorThickness.Hairline)
            {
                return new ConnectorVisual
                {
                    Visibility = Visibility.Collapsed,
                    Name = VisualsIdGenerator.GenerateUniqueId(taskVisual.DataContext.Id, VisualTimelineElementType.Task, VisualTaskElementPart.VerticalTaskVisualStartConnectorForMiniTaskWithoutTaskText)
                };
            }

            TaskTextSlot leftTopSlot = taskVisual.TextSlotManager[TaskElementPositions.LeftTop];
            TaskTextSlot leftBottomSlot = taskVisual.TextSlotManager[TaskElementPositions.LeftBottom];

            // Example: a left-top slot at X 40, a left-bottom slot at Y 130 and a bottom lane at
            // 300 give a line from (40,130) to (40,300).
            var segment = new Segment
            {
                Point1 = new Point(leftTopSlot.Position.X, leftBottomSlot.Position.Y),
                Point2 = new Point(leftTopSlot.Position.X, bottomLaneY),
                Name = VisualsIdGenerator.GenerateUniqueId(taskVisual.DataContext.Id, VisualTimelineElementType.Task, VisualTaskElementPart.VerticalTaskVisualStartConnectorForMiniTaskWithoutTaskText),
                LineType = taskVisual.DataContext.Style.VerticalConnectorStyle.LineType,
                Background = taskVisual.DataContext.Style.VerticalConnectorStyle.LineColor
            };

            var connector = new ConnectorVisual
            {
                FullSegments = new Dictionary<Segment, List<Segment>> { { segment, new List<Segment>() } },
                ForegroundColor = taskVisual.DataContext.Style.VerticalConnectorStyle.LineColor.AsLocalColor(),
                Background = taskVisual.DataContext.Style.VerticalConnectorStyle.LineColor,
                LineWeight = taskVisual.DataContext.Style.VerticalConnectorStyle.LineWeight,
                LineType = taskVisual.DataContext.Style.VerticalConnectorStyle.LineType,
                Visibility = taskVisual.DataContext.Style.IsVisible ? Visibility.Visible : Visibility.Collapsed,
                Name = VisualsIdGenerator.GenerateUniqueId(taskVisual.DataContext.Id, VisualTimelineElementType.Task, VisualTaskElementPart.VerticalTaskVisualStartConnectorForMiniTaskWithoutTaskText),
                Position = segment.Point1
            };

            // The whole segment is set as visible here, but the intersection pass later replaces
            // this list.
            connector.VisibleSegments = connector.FullSegments.Select(item => item.Key).ToList();
            connector.SetSegmentsAsVisualChildren();
            return connector;
        }
        
        /// <summary>
        /// The answer comes from the centre-top slot's position rule allowing task text, not from
        /// whether that slot currently holds elements.
        /// </summary>
        private static bool IsHorizontalTaskConnectorShown(TaskVisual taskVisual)
        {
            TaskTextSlot centerTextSlot = taskVisual.TextSlotManager[TaskElementPositions.CenterTop];

            return centerTextSlot.PositionRule.HasElement(TaskElementType.TaskText);
        }

        /// <summary>
        /// Builds the top panel's connectors and then the bottom panel's, appending both to the
        /// caller's list; the flag goes to both panel operation objects.
        /// </summary>
        public void ArrangeMilestoneOnTaskConnectors(TaskVisualExtended taskVisual, IConnectorLayoutParameters connectorLayoutParameters, List<ConnectorVisual> connectorsList,
                                                     bool useSwimlaneMilestoneOnTaskConnectors)
        {
            UpperConnectors(taskVisual, connectorLayoutParameters, connectorsList, useSwimlaneMilestoneOnTaskConnectors);

            LowerConnectors(taskVisual, connectorLayoutParameters, connectorsList, useSwimlaneMilestoneOnTaskConnectors);
        }

        /// <summary>
        /// Top-panel milestone connectors are anchored at the marker's top Y.
        /// </summary>
        private void UpperConnectors(TaskVisualExtended taskVisual, IConnectorLayoutParameters connectorLayoutParameters, List<ConnectorVisual> connectorsList,
                                                     bool useSwimlaneMilestoneOnTaskConnectors)
        {
            var connectorOperationsWithAllMilestonesInTopPanel = new ConnectorOperationsTopPanel(useSwimlaneMilestoneOnTaskConnectors);

            List<MilestoneVisual> items = taskVisual.TopRelatedMilestonesPanel.Items;

            var connectors = ProcessMilestoneConnectors.GetConnectors(
                items,
                taskVisual.Marker.Position.Y,
                connectorOperationsWithAllMilestonesInTopPanel,
                connectorLayoutParameters);
            connectorsList.AddRange(connectors);
        }

        /// <summary>
        /// Bottom-panel milestone connectors are anchored at the marker's bottom edge; for example,
        /// a marker at Y 100 with height 20 anchors them at 120.
        /// </summary>
        private void LowerConnectors(TaskVisualExtended taskVisual, IConnectorLayoutParameters connectorLayoutParameters, List<ConnectorVisual> connectorsList,
                                                     bool useSwimlaneMilestoneOnTaskConnectors)
        {
            double taskHeight = taskVisual.Marker.Size.Height;

            var connectorOperationsWithAllMilestonesInBottomPanel = new ConnectorOperationsBottomPanel(useSwimlaneMilestoneOnTaskConnectors);

            List<MilestoneVisual> items = taskVisual.BottomRelatedMilestonesPanel.Items;

            var connectors = ProcessMilestoneConnectors.GetConnectors(
                items,
                taskVisual.Marker.Position.Y + taskHeight,
                connectorOperationsWithAllMilestonesInBottomPanel,
                connectorLayoutParameters);
            connectorsList.AddRange(connectors);
        }
    }
}
