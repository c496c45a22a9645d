/*
 * Builds and clips connector lines for milestones. GetConnectors asks IConnectorOperations which
 * milestones show a connector, then hides any connector too short to draw. For the rest, it
 * collects where each full segment crosses a visible title or date box and rebuilds the visible
 * segments by splitting around those pieces. UpdateVisibleSegmentsForConnectors later splits the
 * visible pieces again against one rectangle. For clusters, ProcessConnectors builds a vertical
 * line from the first title to the marker plus a short tick to each title, dropping the line when
 * an existing connector already runs at that x. Each path finishes by making the visible segments
 * the connector's visual children.
 */
using System;
using System.Collections.Generic;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Core.Visuals.Connectors;
using System.Linq;

namespace LORBEREL.Core.Visuals
{
    public static class ProcessMilestoneConnectors
    {
        public static void CalculateIntersectionWithOtherMilestones(ConnectorVisual connector,
            List<MilestoneVisual> milestones, Guid milestoneId)
        {
            // Full segments are filled only when missing or empty. If they are still null
            // afterwards, the visible segments stay as they were and only the children are
            // refreshed.
            if (connector.FullSegments == null || connector.FullSegments.Count == 0)
            {
                ElementsIntersection.FillConnectorVisualFullSegmentsIfNeeded(connector);
            }
            if (connector.FullSegments != null)
            {
                // The pieces of every full segment are collected into one list.
                connector.VisibleSegments = new List<Segment>();
                // Each entry pairs a full segment with its list of cut pieces. Intersections are
                // appended to that list in place, so they remain in FullSegments after the call.
                foreach (var fullSegment in connector.FullSegments)
                {
                    // Every milestone in the list is tested, including the one owning this
                    // connector.
                    foreach (var each in milestones)
                    {
                        CalculateIntersectionWithDateAndTitle(each, fullSegment);
                    }
                    connector.VisibleSegments.AddRangeIfNotNull(ElementsIntersection.CreateSegmentsBySplittingSegment(fullSegment.Key, fullSegment.Value));
                    // The name depends only on milestoneId and the connected element, so every
                    // visible segment ends up with the same name, including pieces added in
                    // earlier passes.
                    var name = VisualMilestoneConnectorNameGenerator.GenerateSegmentName(milestoneId, connector.ConnectedElement);
                    SetVisibleSegmentNames(connector.VisibleSegments, name);
                }
            }
            connector.SetSegmentsAsVisualChildren();
        }

        private static void SetVisibleSegmentNames(List<Segment> visibleSegments, string name)
        {
            foreach (var segment in visibleSegments)
            {
                segment.Name = name;
            }
        }

        /// <summary>
        /// Only visible title and date boxes can cut the segment. Both elements are cast to
        /// Rectangle, which throws if either is another type.
        /// </summary>
        public static void CalculateIntersectionWithDateAndTitle(MilestoneVisual milestone, KeyValuePair<Segment, List<Segment>> segment)
        {
            var titleRectang = (Rectangle)milestone.Details.TitleTextElement;
            var dateRectang = (Rectangle)milestone.Details.DateTextElement;
            if (milestone.Details.TitleTextElement.Visibility == Visibility.Visible )
            {
                segment.Value
                    .AddIfNotNull(ElementsIntersection
                        .CalculateIntersectionSegment(titleRectang, segment.Key));
            }
            if (milestone.Details.DateTextElement.Visibility == Visibility.Visible)
            {
                segment.Value
                    .AddIfNotNull(ElementsIntersection
                        .CalculateIntersectionSegment(dateRectang, segment.Key));
            }
        }
        /// <summary>
        /// Cluster-details overload: both boxes are tested whatever their visibility.
        /// </summary>
        public static void CalculateIntersectionWithDateAndTitle(MilestoneDetailsVisual milestone, KeyValuePair<Segment, List<Segment>> segment)
        {
            var titleRectang = (Rectangle)milestone.TitleTextElement;
            var dateRectang = (Rectangle)milestone.DateTextElement;
            segment.Value
                .AddIfNotNull(ElementsIntersection
                    .CalculateIntersectionSegment(titleRectang, segment.Key));

            segment.Value
                .AddIfNotNull(ElementsIntersection
                    .CalculateIntersectionSegment(dateRectang, segment.Key));
        }
        public static List<ConnectorVisual> GetConnectors(List<MilestoneVisual> items, double connectorLimitNextToTheTimeband, IConnectorOperations connectorOperations, IConnectorLayoutParameters connectorLayoutParameters)
        {
            List<ConnectorVisual> connectorVisuals = new List<ConnectorVisual>();
            // The connector operations decide which milestones get a connector; only those are
            // processed.
            var milestonesWithVisibleConnectors = connectorOperations.GetMilestonesWithVisibleConnectors(items);

            foreach (var each in milestonesWithVisibleConnectors)
            {
                ConnectorVisual connectorVisual = connectorOperations.CreateConnectorVisual(each, connectorLimitNextToTheTimeband);

                // A connector judged too short is hidden and skips clipping, but it is still added
                // to the returned list.
                if (HasSmallConnector(connectorVisual, each, connectorLayoutParameters.MinConnectorSegmentLength))
                {
                    connectorVisual.Visibility = Visibility.Hidden;
                }
                else
                {
                    CalculateIntersectionWithOtherMilestones(connectorVisual, items, each.DataContext.Id);
                }

                connectorVisuals.AddIfNotNull(connectorVisual);
            }
            return connectorVisuals;
        }

        /// <summary>
        /// Flag connectors and connectors of hidden markers are never small. Otherwise the height
        /// minus half the marker height is compared, e.g. height 14, marker 10 and minimum 10 give
        /// 14 - 5 = 9 &lt; 10, so the connector is hidden.
        /// </summary>
        private static bool HasSmallConnector(ConnectorVisual connector, MilestoneVisual milestone, double minConnectorSegmentLength)
        {
            if (connector.IsFlagConnector || milestone.Marker.Visibility == Visibility.Hidden) return false;
            return (connector.Size.Height - milestone.Marker.Size.Height / 2) < minConnectorSegmentLength;
        }

        public static void UpdateVisibleSegmentsForConnectors(List<ConnectorVisual> connectors, Rectangle rectangle)
        {
            foreach (var connector in connectors)
            {
                // The list is replaced rather than edited, so the loop walks the previous pieces;
                // VisibleSegments must not be null here.
                var oldSegments = connector.VisibleSegments;
                connector.VisibleSegments = new List<Segment>();
                foreach (var segment in oldSegments)
                {
                    // A piece that overlaps the rectangle is split around the overlap; a piece
                    // that misses it is kept whole.
                    var newSegment = ElementsIntersection.CalculateIntersectionSegment(rectangle, segment);

                    if (newSegment != null)
                    {
                        connector.VisibleSegments.AddRangeIfNotNull(ElementsIntersection.CreateSegmentsBySplittingSegment(segment, new List<Segment>{newSegment}));
                    }
                    else
                    {
                        connector.VisibleSegments.Add(segment);
                    }
                }

                connector.SetSegmentsAsVisualChildren();
            }
        }

        /// <summary>
        /// Returns the first, vertical connector followed by one tick per milestone in
        /// MilestonesList order. The list must not be empty, because CreateFirstConnector reads its
        /// first entry.
        /// </summary>
        internal static List<ConnectorVisual> ProcessConnectors(MilestonesClusterVisual cluster, bool isBelowTimeband, List<ConnectorVisual> existingConnectors, double maxDistanceToCompressTwoConnectors)
        {
            var marker = cluster.Marker;
            var markerMiddleX = marker.Position.X + marker.Size.Width / 2;
            List<ConnectorVisual> newVisuals = new List<ConnectorVisual>
            {
                CreateFirstConnector(cluster, isBelowTimeband, existingConnectors, maxDistanceToCompressTwoConnectors)
            };
            // The cluster's connector color is the default for every tick.
            SolidColorBrush color = (SolidColorBrush)cluster.ConnectorColor;
            // When the first connector was dropped because an existing connector sits at the
            // same x, the ticks take that connector's color so they match the line they branch
            // from.
            if (newVisuals.First().VisibleSegments.Count == 0)
            {
                color = existingConnectors.GetIntersectionConnectorColor(newVisuals.First().Position.X, maxDistanceToCompressTwoConnectors) ?? color;
            }
            foreach (var details in cluster.Details.MilestonesList)
            {
                // isBelowTimeband is passed on but CreateTickConnector does not read it.
                var newVisual = CreateTickConnector(details, isBelowTimeband, markerMiddleX); 
                newVisual.ForegroundColor = (Color)color;
                newVisual.Background = color;
                newVisual.LineWeight = cluster.ConnectorThickness.ConnectorThicknessToValue();
                // The style color that CreateTickConnector set on each segment is overwritten with
                // the shared color.
                foreach (var segment in newVisual.VisibleSegments)
                {
                    segment.ForegroundColor = (Color)color;
                    segment.Background = color;
                }
                newVisuals.Add(newVisual);
            }

            newVisuals.ForEach(v => v.SetSegmentsAsVisualChildren());
            return newVisuals;
        }

        /// <summary>
        /// Horizontal tick 5 units long from the marker's middle x at the title's vertical middle.
        /// For example, a marker at x 100 with width 20 and a title at y 40 with height 16 give a
        /// tick from (110, 48) to (115, 48). Its full-segment dictionary is empty, so intersection
        /// clipping has nothing to work on.
        /// </summary>
        private static ConnectorVisual CreateTickConnector(MilestoneDetailsVisual details, bool isBelowTimeband, double markerMiddleX)
        {
            var positionY = details.TitleTextElement.Position.Y + details.TitleTextElement.Size.Height / 2;
            var segment = new Segment
            {
                Point1 = new Point(markerMiddleX, positionY),
                Point2 = new Point(markerMiddleX + 5, positionY),
                Name = VisualsIdGenerator.GenerateUniqueId(details.DataContext.Id, VisualTimelineElementType.Milestone, VisualClusterElementPart.Connector),
                LineType = details.DataContext.Style.ConnectorStyle.LineType,
                Background = details.DataContext.Style.ConnectorStyle.LineColor
            };

            var connector = new ConnectorVisual()
            {
                FullSegments = new Dictionary<Segment, List<Segment>>(),
                VisibleSegments = new List<Segment>()
                    {
                        segment
                    },
                Position = new Point(markerMiddleX, positionY),
                LineType = details.DataContext.Style.ConnectorStyle.LineType
            };

            return connector;
        }

        /// <summary>
        /// Vertical line at the marker's middle x, running from the first title's vertical middle
        /// to a marker edge, drawn solid in the cluster color.
        /// </summary>
        private static ConnectorVisual CreateFirstConnector(MilestonesClusterVisual cluster, bool isBelowTimeband, List<ConnectorVisual> existingConnectors, double maxDistanceToCompressTwoConnectors)
        {
            var marker = cluster.Marker;
            var markerMiddleX = marker.Position.X + marker.Size.Width / 2;
            var firstTitle = cluster.Details.MilestonesList.First().TitleTextElement;
            var positionY = firstTitle.Position.Y + firstTitle.Size.Height / 2;
            // Below the timeband the line ends at the marker's bottom edge, above it at the
            // marker's top edge, so it never crosses the marker.
            var markerEndY = isBelowTimeband ? marker.Position.Y + marker.Size.Height : marker.Position.Y;

            var visual = new ConnectorVisual()
            {
                Position = new Point(markerMiddleX, positionY),
                FullSegments = new Dictionary<Segment, List<Segment>>(),
                VisibleSegments = new List<Segment>()
                    {
                        new Segment()
                        {
                            Point1 = new Point(markerMiddleX, positionY),
                            Point2 = new Point(markerMiddleX, markerEndY),
                            Name = VisualsIdGenerator.GenerateUniqueId(cluster.Id, VisualTimelineElementType.Connector, VisualClusterElementPart.Connector),
                            LineType = LineType.Solid,
                            Background = new SolidColorBrush(cluster.ConnectorColor)
                        }
                    },
                LineWeight = cluster.ConnectorThickness.ConnectorThicknessToValue(),
                ForegroundColor = cluster.ConnectorColor,
                Background = new SolidColorBrush(cluster.ConnectorColor)
            };

            return CorrectFirstConnector(visual, existingConnectors, maxDistanceToCompressTwoConnectors);
        }

        /// <summary>
        /// Empties the first connector when a visible vertical existing connector sits at the
        /// same x, which avoids drawing the line twice.
        /// </summary>
        private static ConnectorVisual CorrectFirstConnector(ConnectorVisual visual, List<ConnectorVisual> existingConnectors, double maxDistanceToCompressTwoConnectors)
        {
            // Only the first point's x is tested; the segment is vertical, so both ends share it.
            var firstPnt = visual.VisibleSegments.First().Point1;
            if (existingConnectors.ExistsVisibleVerticalConnectorWithTheSameX(firstPnt.X, maxDistanceToCompressTwoConnectors))
            {
                visual.VisibleSegments = new List<Segment>();
                visual.FullSegments = new Dictionary<Segment, List<Segment>>();
            }
            return visual;
        }

    }
}
