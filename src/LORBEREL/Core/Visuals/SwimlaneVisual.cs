/*
 * Lays out a swimlane as header text on the left and its items panel to the right, each offset by
 * its own top margin. Measuring gives the panel the width left beside the header, including the
 * header's margins, and passes the marker rectangle down first. Arranging puts the panel at the
 * header's right edge. The height is the taller of header and panel with their vertical margins,
 * and the width is all of the available or final width.
 */
using System;
using LORBEREL.Common;
using LORBEREL.Common.Dom;
using LORBEREL.Core.BuildersV2;

namespace LORBEREL.Core.Visuals
{
    /// <summary>
    /// One swimlane: the header text with the rows beside it. TimelineVisual widens the headers so
    /// that the rows start where the scale starts.
    /// </summary>
    public class SwimlaneVisual : Visual
    {
        private TextVisual _headerText;
        private SwimlaneItemsPanel _itemsPanel;

        public TextVisual HeaderText
        {
            get => _headerText;
            set => SetVisualChild(ref _headerText, value);
        }

        public SwimlaneItemsPanel ItemsPanel
        {
            get => _itemsPanel;
            set => SetVisualChild(ref _itemsPanel, value);
        }

        public Rectangle MarkerRectangle { get; set; }

        /// <summary>
        /// Min sizes count already here (they apply only at arrange), so the rows get only the
        /// width beside the header.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            HeaderText.Measure(availableSize);
            // Example: header text measuring 60 wide with MinWidth 80 and side margins of 5 gives
            // a header width of 90, so the panel is measured with the available width less 90.
            var headerWidth = GetHeaderWidth(Math.Max(HeaderText.DesiredWidth, HeaderText.MinWidth));

            // Set before the panel is measured so that the panel already holds it.
            ItemsPanel.MarkerRectangle = MarkerRectangle;
            ItemsPanel.Measure(new Size(availableSize.Width - headerWidth, availableSize.Height));

            // The width is the full available width, whatever the content measures.
            return new Size(availableSize.Width, GetHeight(Math.Max(HeaderText.DesiredHeight, HeaderText.MinHeight), Math.Max(ItemsPanel.DesiredHeight, ItemsPanel.MinHeight)));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Both children are arranged at their desired sizes, whatever finalSize is.
            HeaderText.Arrange(HeaderText.DesiredSize);
            ItemsPanel.Arrange(ItemsPanel.DesiredSize);

            HeaderText.Position = new Point(HeaderText.Margin.Left, HeaderText.Margin.Top);
            // The panel's x is the arranged header width including both header margins, and its y
            // is the panel's own top margin.
            ItemsPanel.Position = new Point(GetHeaderWidth(HeaderText.Size.Width), ItemsPanel.Margin.Top);

            return new Size(finalSize.Width, GetHeight(HeaderText.Size.Height, ItemsPanel.Size.Height));
        }

        private double GetHeaderWidth(double headerTextWidth)
        {
            return HeaderText.Margin.Left + headerTextWidth + HeaderText.Margin.Right;
        }

        private double GetHeight(double headerTextHeight, double itemsPanelHeight)
        {
            // Example: a header 20 tall with margins of 2 against a panel 30 tall with margins of
            // 4 gives max(24, 38) = 38.
            return Math.Max(HeaderText.Margin.Top + headerTextHeight + HeaderText.Margin.Bottom,
                ItemsPanel.Margin.Top + itemsPanelHeight + ItemsPanel.Margin.Bottom);
        }

        public class Builder : TimelineElementVisualBuilder
        {
            private readonly Swimlane _swimlane;
            private readonly BuilderParameters _builderParameters;

            public Builder(Swimlane swimlane, BuilderParameters builderParameters)
            {
                _swimlane = swimlane;
                _builderParameters = builderParameters;
            }

            public SwimlaneVisual CreateVisual()
            {
                // The header takes its text, colour, margin and alignment from the swimlane's
                // title style; the shared helper below adds the rest.
                var headerText = new TextVisual
                {
                    Text = _swimlane.Title,
                    ForegroundColor = _swimlane.TitleStyle.Foreground.Color,
                    Margin = _swimlane.TitleStyle.Margin,
                    HorizontalContentAlignment = _swimlane.TitleStyle.HorizontalAlignment
                };
                PopulateTextVisualStyleAndDataContext(_builderParameters, headerText, _swimlane.TitleStyle);

                return new SwimlaneVisual
                {
                    HeaderText = headerText,
                    ItemsPanel = new SwimlaneItemsPanel.Builder(_swimlane.Tasks, _swimlane.Milestones, _builderParameters).CreateVisual()
                };
            }
        }
    }
}
