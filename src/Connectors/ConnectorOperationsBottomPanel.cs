/*
 * Builds the milestone connector lines and the task connector offsets for the layout where
 * milestone content sits below the timeband line. For a milestone with a pole, the line starts at
 * the timeband limit and runs down to the bottom of the marker, or to the title text less its font
 * descent when the marker is collapsed. For a milestone without a pole, the line runs from the
 * marker centre down to the top of its visible text, less the bottom padding. The flag fixed at
 * construction chooses both the connector name and the ConnectedElement value given to every
 * connector built here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals.Connectors
{
    public class ConnectorOperationsBottomPanel : IConnectorOperations
    {
        #region Private Interests

        /// <summary>
        /// Set only in the constructors. When true, connectors are named with the swimlane-attached
        /// milestone scheme and tagged SwimlaneMilestoneOnTask; otherwise they use the plain
        /// milestone scheme.
        /// </summary>
        private readonly bool _useSwimlaneMilestoneOnTaskConnectors;

        #endregion

        #region Public Externals

        public ConnectorOperationsBottomPanel()
        {
            _useSwimlaneMilestoneOnTaskConnectors = false;
        }

        public ConnectorOperationsBottomPanel(bool useSwimlaneMilestoneOnTaskConnectors)
        {
            _useSwimlaneMilestoneOnTaskConnectors = useSwimlaneMilestoneOnTaskConnectors;
        }

        public bool UseSwimlaneMilestoneOnTaskConnectors
        {
            get { return _useSwimlaneMilestoneOnTaskConnectors; }
        }

        #endregion

        #region Add Connectors to bottom panel

        /// <summary>
        /// Returns half the marker height for the six listed shapes, a quarter for
        /// RoundedArrowhead, and 0 for any other shape. For example, a marker 20 high gives 10, 5
        /// or 0.
        /// </summary>
        public double CalculateLeftConnectorOffset(TaskVisual task)
        {
            if (task.Marker.ShapeType == ShapeTypes.ArrowRight ||
                task.Marker.ShapeType == ShapeTypes.ShaftDown ||
                task.Marker.ShapeType == ShapeTypes.Chevron ||
                task.Marker.ShapeType == ShapeTypes.FlatNotchBottom ||
                task.Marker.ShapeType == ShapeTypes.RoundedGap ||
                task.Marker.ShapeType == ShapeTypes.HexagonUp)
            {
                return task.Marker.Size.Height / 2;
            }
            if (task.Marker.ShapeType == ShapeTypes.RoundedArrowhead)
            {
                return task.Marker.Size.Height / 4;
            }
            return 0;
        }

        /// <summary>
        /// The shape set differs from the left side: PennantDown and RoundedArrowhead give half the
        /// height, while RoundedGap falls through to 0. A marker 20 high gives 10 or 0.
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
            {
                return task.Marker.Size.Height / 2;
            }

            return 0;
        }

        public ConnectorVisual CreateConnectorVisual(MilestoneVisual milestoneVisual, double connectorLimitNextToTheTimeband)
        {
            double height;
            Point position;
            string visualId;
            ConnectedTimelineElement connectedElement;

            // Pole case. The connector's top is the timeband limit, and its height reaches down to
            // the marker or the title. For example, with limit 100, marker Y 130 and marker height
            // 12, the height is 30 + 12 = 42, so the line spans 100 to 142.
            if (milestoneVisual.DataContext.HasPole)
            {
                // The descent is needed only when the marker is collapsed. Subtracting it ends the
                // line above the title's descender area rather than at the full text box bottom.
                var fontDescent = GetDescent(milestoneVisual.Details.TitleTextElement.FontFamily, milestoneVisual.Details.TitleTextElement.FontSize);
                height = (milestoneVisual.Marker.Visibility != Visibility.Collapsed) ?
                    Math.Abs(connectorLimitNextToTheTimeband - milestoneVisual.Marker.Position.Y) + milestoneVisual.Marker.Size.Height :
                    Math.Abs(connectorLimitNextToTheTimeband - milestoneVisual.Details.TitleTextElement.Position.Y) + milestoneVisual.Details.TitleTextElement.Size.Height - fontDescent;

                // Face markers put the line at the milestone's right edge. Every other shape
                // offsets the line by half its weight from the left edge.
                var connectorCenter = milestoneVisual.Marker.ShapeType != ShapeTypes.Face
                ? milestoneVisual.Position.X + milestoneVisual.DataContext.Style.ConnectorStyle.LineWeight / 2F
                : milestoneVisual.Position.X + milestoneVisual.Size.Width;

                position = new Point(connectorCenter, connectorLimitNextToTheTimeband);
            }
            else
            {
                // The date text is used when it is visible; otherwise the title text is used,
                // whatever its visibility.
                var baseElement = milestoneVisual.Details.DateTextElement.Visibility == Visibility.Visible ? milestoneVisual.Details.DateTextElement : milestoneVisual.Details.TitleTextElement;
                var markerCenterVertical = milestoneVisual.Marker.Position.Y + milestoneVisual.Marker.Size.Height / 2;
                var baseElementTopPosition = baseElement.Position.Y - milestoneVisual.Details.Padding.Bottom;
                // For example, marker Y 40 with height 10 gives a centre of 45, and text Y 70 with
                // padding 5 gives 65, so the height is 20. A negative height results if the text
                // sits above the marker centre.
                height = baseElementTopPosition - markerCenterVertical;
                // This reduces to markerCenterVertical. The line starts at the marker center and spans
                // down to the text minus the bottom padding.
                var connectorTopPosition = baseElementTopPosition - height;
                var connectorLeft = milestoneVisual.Position.X;
                // The line is centred horizontally on the milestone's width.
                position = new Point(connectorLeft + milestoneVisual.Size.Width / 2, connectorTopPosition);
            }

            visualId = VisualMilestoneConnectorNameGenerator.GetConnectorName(milestoneVisual.DataContext.Id,
                UseSwimlaneMilestoneOnTaskConnectors);
            connectedElement = UseSwimlaneMilestoneOnTaskConnectors ? ConnectedTimelineElement.SwimlaneMilestoneOnTask :
                ConnectedTimelineElement.Milestone;
 
            // The line's width is its weight and its height is the span computed above. A style
            // marked not visible yields Hidden rather than Collapsed.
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
            // Span text - bottom position rule
            return items.Where(milestone => milestone.DataContext.HasPole || (milestone.Details.DateTextElement.Visibility == Visibility.Visible || milestone.Details.TitleTextElement.Visibility == Visibility.Visible) &&
                                    ((milestone.Details.DateTextElement.Visibility == Visibility.Visible ? milestone.Details.DateTextElement.Position.Y : milestone.Details.TitleTextElement.Position.Y) -
                                     (milestone.Marker.Position.Y + milestone.Marker.Size.Height) > 1)).ToList();
        }

        /// <summary>
        /// Scales the font family's cell descent from design units to the font size (size * descent
        /// / emHeight). For example, size 10, em height 2048 and descent 512 give 2.5. The
        /// temporary Font is disposed by the using declaration.
        /// </summary>
        public static float GetDescent(string fontFamilyName, int fontSize)
        {
            using var font = new System.Drawing.Font(fontFamilyName, fontSize);
            var fontFamily = font.FontFamily;
            var emHeight = fontFamily.GetEmHeight(font.Style);
            var lineDescentBase = font.Size * fontFamily.GetCellDescent(font.Style) / emHeight;
            return lineDescentBase;
        }

        #endregion
    }
}
