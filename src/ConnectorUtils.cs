/*
 * Static helpers that answer questions about connectors lying on a given x: which connector has a
 * vertical segment near it, whether one or two non-hidden ones do, which colour to use there, and
 * which equal-weight duplicates can be dropped. Each near-x test compares only a segment's
 * Point1.X, and the distance must be strictly below the margin. A connector counts as hidden when
 * its LineWeight equals the value for ConnectorThickness.Hidden. Some tests read the keys of
 * FullSegments and others read VisibleSegments, so the same connector can match one test and not
 * another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom;

namespace LORBEREL.Core.Visuals
{
    public static class ConnectorUtils
    {
        /// <summary>
        /// Returns the first connector, in list order, whose FullSegments has a vertical key
        /// segment with Point1.X closer than the margin to x, or null when none does. LineWeight is
        /// not checked, so a hidden connector can be returned. Example: x = 100 and margin 2 match
        /// a vertical segment at X = 101.5 but not one at X = 102.
        /// </summary>
        public static ConnectorVisual GetFirstVisualConnectorOnX(List<ConnectorVisual> verticalConnectors, double x, double maxDistanceToCompressTwoConnectors)
        {
            foreach (var connector in verticalConnectors)
            {
                if (connector.FullSegments.Count(p =>
                                                 {
                                                     if ((Math.Abs(p.Key.Point1.X - x) < maxDistanceToCompressTwoConnectors) && p.Key.IsVertical)
                                                         return true;
                                                     return false;
                                                 }) > 0)
                {
                    return connector;
                }
            }

            return default(ConnectorVisual);
        }

        /// <summary>
        /// Extension form that returns true at the first non-hidden connector with a vertical
        /// visible segment near x. An empty list gives false.
        /// </summary>
        public static bool ExistsVisibleVerticalConnectorWithTheSameX(this List<ConnectorVisual> verticalConnectors, double x, double maxDistanceToCompressTwoConnectors)
        {
            foreach (var connector in verticalConnectors)
            {
                if (connector.LineWeight != ExtensionMethods.ConnectorThicknessToValue(ConnectorThickness.Hidden) && connector.VisibleSegments.Count(p =>
                                                                                                {
                                                                                                    if ((Math.Abs(p.Point1.X - x) < maxDistanceToCompressTwoConnectors) && p.IsVertical)
                                                                                                        return true;
                                                                                                    return false;
                                                                                                }) > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when at least two non-hidden connectors have a vertical FullSegments key
        /// near x. Each connector counts once however many of its segments match, and the whole
        /// list is scanned even after the second hit.
        /// </summary>
        public static bool Exists2VisibleVerticalConnectorWithTheSameX(List<ConnectorVisual> verticalConnectors, double x, double maxDistanceToCompressTwoConnectors)
        {
            int count = 0;

            foreach (var connector in verticalConnectors)
            {
                if (connector.LineWeight != ExtensionMethods.ConnectorThicknessToValue(ConnectorThickness.Hidden) && connector.FullSegments.Count(p =>
                                                                                            {
                                                                                                if ((Math.Abs(p.Key.Point1.X - x) < maxDistanceToCompressTwoConnectors) && p.Key.IsVertical)
                                                                                                    return true;
                                                                                                return false;
                                                                                            }) > 0)
                {
                    count++;
                }
            }

            return count > 1;
        }

        /// <summary>
        /// Compares only the larger Y of each segment's ends: (0,10)-(0,50) against (0,20)-(0,40)
        /// gives 50 &gt; 40, so true.
        /// </summary>
        public static bool IsFirstSegmentBigger(Segment segment1, Segment segment2)
        {
            return Math.Max(segment1.Point1.Y, segment1.Point2.Y) > Math.Max(segment2.Point1.Y, segment2.Point2.Y);
        }

        public static SolidColorBrush GetIntersectionConnectorColor(this List<ConnectorVisual> verticalConnectors, double x, double maxDistanceToCompressTwoConnectors)
        {
            ConnectorVisual firstVisualConnectorOnX = GetFirstVisualConnectorOnX(verticalConnectors, x, maxDistanceToCompressTwoConnectors);
            // Null when no connector lies near x. The connector comes from
            // GetFirstVisualConnectorOnX, so a hidden connector's background can be used.
            return firstVisualConnectorOnX?.Background.AsLocalColor();
        }

        public static bool AreSegmentsEqualAndFirstElementThicker(Segment segment1, Segment segment2, ConnectorThickness thickness1, ConnectorThickness thickness2)
        {
            // Only the larger Y of each segment is compared, by exact equality, so segments with
            // different tops can still count as equal.
            return Math.Max(segment1.Point1.Y, segment1.Point2.Y) == Math.Max(segment2.Point1.Y, segment2.Point2.Y)
                && thickness1 > thickness2;
        }

        /// <summary>
        /// Every connector whose position lies within the margin of x, the one at x included.
        /// </summary>
        internal static List<ConnectorVisual> GetConnectorsAtSimilarXPosition(List<ConnectorVisual> connectorVisuals, double x, double margin)
        {
            // The margin test is strict and uses the connector's Position.X, not its segments.
            return connectorVisuals.Where(p => Math.Abs(p.Position.X - x) < margin).ToList();
        }

        /// <summary>
        /// The second parameter is the x position to match.
        /// </summary>
        internal static List<ConnectorVisual> GetConnectorsOnlyWithTheSameThickness(List<ConnectorVisual> connectorVisualsAllHaveTheSameX, double x, double maximalPointDifference)
        {
            // The filter is lazy and runs again at each Count, Select and OrderBy below.
            var newItems = connectorVisualsAllHaveTheSameX.Where(p => p.LineWeight != ExtensionMethods.ConnectorThicknessToValue(ConnectorThickness.Hidden) && p.VisibleSegments.Count(s => (Math.Abs(s.Point1.X - x) < maximalPointDifference) && s.IsVertical) > 0);
            var result = new List<ConnectorVisual>();
            // With fewer than two matching connectors there is nothing to drop, so the result is
            // empty.
            if (newItems.Count() <= 1)
            {
                return result;
            }

            // Mixed line weights also give an empty result.
            if (newItems.Select(p => p.LineWeight).Distinct().Count() > 1)
            {
                return result;
            }
            // The longest connector by total visible length is left out of the result, and the
            // rest are returned. Example: equal weights and lengths 30, 50 and 20 sort to 50, 30,
            // 20, so the list returned holds the 30 and 20 connectors.
            result = newItems.OrderByDescending(p => p.VisibleSegments.Sum(s => s.Length)).ThenByDescending(p =>p.LineWeight).ToList();
            result.Remove(result.First());
            return result;
        }
    }
}
