/*
 * Builds the milestone connector lines and the task connector offsets for the layout where
 * milestone content sits above the timeband line. For a milestone with a pole, the line starts at
 * the marker top, or just below the title's internal leading when the marker is collapsed, and
 * runs down to the timeband limit. For a milestone without a pole, the line starts under the
 * visible text plus the bottom padding and runs down to the marker centre. The constructor flag
 * chooses the connector name and the ConnectedElement value given to every connector built here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals.Connectors
{
    public class ConnectorOperationsTopPanel : IConnectorOperations
    {
        #region Private Interests

        /// <summary>
        /// Set only in the constructors. When true, connectors are named with the swimlane-attached
        /// milestone scheme and tagged SwimlaneMilestoneOnTask.
        /// </summary>
        private readonly bool _useSwimlaneMilestoneOnTaskConnectors;

        #endregion

        #region Public Externals

        public ConnectorOperationsTopPanel()
        {
            _useSwimlaneMilestoneOnTaskConnectors = false;
        }

        public ConnectorOperationsTopPanel(bool useSwimlaneMilestoneOnTaskConnectors)
        {
            _useSwimlaneMilestoneOnTaskConnectors = useSwimlaneMilestoneOnTaskConnectors;
        }

        public bool UseSwimlaneMilestoneOnTaskConnectors
        {
            get { return _useSwimlaneMilestoneOnTaskConnectors; }
        }

        #endregion

        #region Calculate Task Connectors Vertical Offset

        /// <summary>
        /// Unlike the bottom-panel version, unlisted shapes get the full marker height rather than
        /// 0. A marker 20 high gives 10 for the six listed shapes, 15 for RoundedArrowhead and 20
        /// otherwise.
        /// </summary>
        public double CalculateLeftConnectorOffset(TaskVisual task)
        {
            if (task.Marker.ShapeType == ShapeTypes.ArrowRight ||
                task.Marker.ShapeType == ShapeTypes.ShaftDown ||
                task.Marker.ShapeType == ShapeTypes.Chevron ||
                task.Marker.ShapeType == ShapeTypes.FlatNotchBottom ||
                task.Marker.ShapeType == ShapeTypes.RoundedGap ||
                task.Marker.ShapeType == ShapeTypes.HexagonUp)
            {//center
                return task.Marker.Size.Height / 2;
            }
            if (task.Marker.ShapeType == ShapeTypes.RoundedArrowhead)
            {//three quarters
                return task.Marker.Size.Height * 3 / 4;
            }
            return task.Marker.Size.Height;
        }

        /// <summary>
        /// Same shape set as the bottom-panel right offset. A marker 20 high gives 10 for the
        /// listed shapes and 20 for any other.
        /// </summary>
        public double CalculateRightConnectorOffset(TaskVisual task)
        {
            if (task.Marker.ShapeType == ShapeTypes.ArrowRight ||
                task.Marker.ShapeType == ShapeTypes.ShaftDown ||
                task.Marker.ShapeType == ShapeTypes.Chevron ||
                task.Marker.ShapeType == ShapeTypes.FlatNotchBottom ||
                task.Marker.ShapeType == ShapeTypes.PennantDown ||
                task.Marker.ShapeType == ShapeTypes.HexagonUp ||
                task.Marker.ShapeType == ShapeTypes.RoundedArrowhead)
            {//center
                return task.Marker.Size.Height / 2;
            }

            return task.Marker.Size.Height;//None ante non existing cases will have the height of the shape
        }
        #endregion

        #region Add Connectors to top panel

        public ConnectorVisual CreateConnectorVisual(MilestoneVisual milestoneVisual, double connectorLimitNextToTheTimeband)
        {
            double height;
            Point position;
            string visualId;
            ConnectedTimelineElement connectedElement;

            // Pole case. The line's top is the element it hangs from, and Math.Abs makes the
            // height the distance to the timeband whichever side the limit lies on.
            if (milestoneVisual.DataContext.HasPole)
            {
                double baseElementTopPosition;

                // With the marker collapsed, the title stands in for it, pushed down by the font's
                // internal leading so the line starts near the glyph tops rather than at the text
                // box top.
                if (milestoneVisual.Marker.Visibility == Visibility.Collapsed)
                {
                    var fontLeading = GetInternalLeading(milestoneVisual.Details.TitleTextElement.FontFamily, milestoneVisual.Details.TitleTextElement.FontSize);
                    baseElementTopPosition = milestoneVisual.Details.TitleTextElement.Position.Y + fontLeading; //The Internal Leading (between the Horizontal Axis and HAscend) of the Font.
                }
                else
                {
                    baseElementTopPosition = milestoneVisual.Marker.Position.Y;
                }

                // For example, marker Y 40 and limit 100 give height 60, and the position's Y is
                // 40, so the line spans 40 to 100.
                height = Math.Abs(connectorLimitNextToTheTimeband - baseElementTopPosition);
               
                // Face markers put the line at the milestone's right edge. Every other shape
                // offsets the line by half its weight from the left edge.
                var connectorCenter = milestoneVisual.Marker.ShapeType != ShapeTypes.Face
                ? milestoneVisual.Position.X + milestoneVisual.DataContext.Style.ConnectorStyle.LineWeight / 2F
                : milestoneVisual.Position.X + milestoneVisual.Size.Width;
                
                position = new Point(connectorCenter, baseElementTopPosition);
            }
            else
            {
                var baseElement = milestoneVisual.Details.DateTextElement.Visibility == Visibility.Visible ? milestoneVisual.Details.DateTextElement : milestoneVisual.Details.TitleTextElement;
                var markerCenterVertical = (milestoneVisual.Marker.Position.Y + milestoneVisual.Marker.Size.Height / 2);
                // This is the bottom of the date text (or the title when the date is hidden) plus
                // the bottom padding, and it becomes the line's top.
                var baseElementTopPosition = baseElement.Position.Y + baseElement.Size.Height + milestoneVisual.Details.Padding.Bottom;
                // For example, text Y 10, height 20 and padding 5 give a top of 35, and marker Y
                // 50 with height 10 gives a centre of 55, so the height is 20.
                height = markerCenterVertical - baseElementTopPosition;
                position = new Point(milestoneVisual.Position.X + milestoneVisual.Size.Width / 2, baseElementTopPosition);
            }
            visualId = VisualMilestoneConnectorNameGenerator.GetConnectorName(milestoneVisual.DataContext.Id,
                UseSwimlaneMilestoneOnTaskConnectors);
            connectedElement = UseSwimlaneMilestoneOnTaskConnectors ? ConnectedTimelineElement.SwimlaneMilestoneOnTask :
                ConnectedTimelineElement.Milestone;

            // The line's width equals its weight. A style marked not visible yields Hidden rather
            // than Collapsed.
            var connector = new ConnectorVisual
            {
                IsFlagConnector = milestoneVisual.DataContext.HasPole,
                Position = position,
                Size =
                    new Size(milestoneVisual.DataContext.Style.ConnectorStyle.LineWeight, height),
                Visibility = milestoneVisual.DataContext.Style.IsVisible ? Visibility.Visible : Visibility.Hidden,
                Background = milestoneVisual.DataContext.Style.ConnectorStyle.LineColor,
                ForegroundColor =
                    milestoneVisual.DataContext.Style.ConnectorStyle.LineColor.AsLocalColor(),
                LineWeight = milestoneVisual.DataContext.Style.ConnectorStyle.LineWeight,
                LineType = milestoneVisual.DataContext.Style.ConnectorStyle.LineType,
                Name = visualId,
                ConnectedElement = connectedElement
            };

            return connector;
        }

        /// <summary>
        /// Keeps milestones with a pole, and poleless ones whose visible text stands more than 1
        /// unit clear of the marker.
        /// </summary>
        public List<MilestoneVisual> GetMilestonesWithVisibleConnectors(List<MilestoneVisual> items)
        {
            //IsPoleless element can add a connector
            // Span Text - Top Position Rule
            return items.Where(milestone => milestone.DataContext.HasPole ||
                      (milestone.Details.DateTextElement.Visibility == Visibility.Visible || milestone.Details.TitleTextElement.Visibility == Visibility.Visible) &&
                      (milestone.Marker.Position.Y - (milestone.Details.DateTextElement.Visibility == Visibility.Visible ? milestone.Details.DateTextElement.Position.Y + milestone.Details.DateTextElement.Size.Height : milestone.Details.TitleTextElement.Position.Y + milestone.Details.TitleTextElement.Size.Height) > 1)).ToList();
        }

        /// <summary>
        /// Sums the scaled cell ascent and descent and subtracts the font size. For example, size
        /// 10, em height 1000, ascent 900 and descent 250 give 11.5 - 10 = 1.5. The temporary Font
        /// is disposed by the using declaration.
        /// </summary>
        public static float GetInternalLeading(string fontFamilyName, int fontSize)
        {
            using var font = new System.Drawing.Font(fontFamilyName, fontSize);
            var fontFamily = font.FontFamily;
            var emHeight = fontFamily.GetEmHeight(font.Style);
            var lineSpacingWithoutLeading = font.Size * fontFamily.GetCellAscent(font.Style) / emHeight + font.Size * fontFamily.GetCellDescent(font.Style) / emHeight;
            var lineLeading = lineSpacingWithoutLeading - font.Size;
            return lineLeading;
        }

        #endregion
    }
}
