/*
 * Turns a list of dates into gridline visuals, one per date and in the same order, all sharing the
 * panel's line weight, colour and visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORBEREL.Common;
using LORBEREL.Common.Dom.Styles;

namespace LORBEREL.Core.Visuals
{
    public class GridlinesPanelBuilder
    {
        public List<GridlineVisual> CreateVisual(List<DateTime> gridlinesDates, GridlinePanelStyle panelStyle, VisualGridlineElementPart visualGridlineElementPart)
        {
            var gridlineStyle = panelStyle.GridlineStyle;
            // The list index is appended to the generated id, so the first gridline's name ends in
            // 0 and the third in 2, keeping names distinct within one call.
            return gridlinesDates.Select(
                (d, inx) =>
                    new GridlineVisual
                    {
                        Thickness = gridlineStyle.LineWeight,
                        ForegroundColor = new Common.Dom.Color(gridlineStyle.LineColor.AsLocalColor()),
                        Visibility = (panelStyle.IsVisible).AsVisibility(),
                        Name =
                            VisualsIdGenerator.GenerateUniqueId(Guid.Empty, VisualTimelineElementType.GridlinesPanel,
                                visualGridlineElementPart) + inx.ToString(),
                        DateAsHorizontalPosition = d
                    }).ToList();
        }
    }
}
