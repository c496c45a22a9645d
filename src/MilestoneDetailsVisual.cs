/*
 * Lays out a milestone's title text and date text as two stacked lines, with the date on top when
 * ShowDateAboveTitle is set and the title on top otherwise. Assigning either text registers it as
 * a child through SetVisualChild, and both must be assigned before layout because each pass calls
 * into them. Measuring sizes both texts, then reports the wider width and a height built from both
 * heights, the four text margins and Spacing. Arranging places the first text below the top
 * padding and the second under the first, aligned by HorizontalContentAlignment.
 */
using System;
using LORBEREL.Common;
using LORBEREL.Common.Dom;

namespace LORBEREL.Core.Visuals
{
    public class MilestoneDetailsVisual : DataBoundVisual<Milestone>
    {
        private bool _showDateAboveTitle;
        private TextVisual _titleTextElement;
        private TextVisual _dateTextElement;
		private double _spacing;
		
        public bool ShowDateAboveTitle
        {
            get { return _showDateAboveTitle; }
            set { _showDateAboveTitle = value; }
        }


		public double Spacing
		{
			get { return _spacing; }
			set { _spacing = value; }
		}

        public TextVisual TitleTextElement
        {
            get
            {
                return _titleTextElement;
            }
            set
            {
                SetVisualChild(ref _titleTextElement, value);
            }
        }

        public TextVisual DateTextElement
        {
            get
            {
                return _dateTextElement;
            }
            set
            {
                SetVisualChild(ref _dateTextElement, value);
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            TitleTextElement.Measure(availableSize);
            DateTextElement.Measure(availableSize);

			TextVisual first = ShowDateAboveTitle ? DateTextElement : TitleTextElement;
            TextVisual second = ShowDateAboveTitle ? TitleTextElement : DateTextElement;

            double max = Math.Max(TitleTextElement.DesiredSize.Width, DateTextElement.DesiredSize.Width);
			double spacing = Spacing;
			// Spacing only separates two shown texts, so it drops to zero when either one is
			// collapsed.
			if (TitleTextElement.Visibility == Visibility.Collapsed || DateTextElement.Visibility == Visibility.Collapsed)
			{
				spacing = 0;
			}
			// E.g. heights 14 and 12 with spacing 4 give 30, or 26 when one text is collapsed.
			double height = TitleTextElement.DesiredSize.Height + DateTextElement.DesiredSize.Height + spacing;

            return base.MeasureOverride(new Size(max, first.Margin.Top + height + first.Margin.Bottom + second.Margin.Top + second.Margin.Bottom ));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Each text is arranged at its own measured size; the positions set below then place
            // it inside this visual.
            TitleTextElement.Arrange(TitleTextElement.DesiredSize);
            DateTextElement.Arrange(DateTextElement.DesiredSize);

			TextVisual first = ShowDateAboveTitle ? DateTextElement : TitleTextElement;
			TextVisual second = ShowDateAboveTitle ? TitleTextElement : DateTextElement;
			// As in measure, spacing only goes between two shown texts.
			double spacing = first.Visibility == Visibility.Collapsed || second.Visibility == Visibility.Collapsed ? 0 : Spacing;
			// Only Center, Left and Right set positions; any other alignment value leaves both
			// texts where they were.
			if (HorizontalContentAlignment == HorizontalAlignment.Center)
			{
				// Centring between the paddings moves the texts by half their difference, halved as
				// integers, e.g. left 10 and right 4 moves them 3 to the right.
				int delta = (Padding.Left - Padding.Right) / 2;
				first.Position = new Point(Position.X + first.DesiredSize.GetLeftOffset(finalSize.Width) + delta, Position.Y + Padding.Top + first.Margin.Top);
				// The second text hangs from first.Bottom, so the first text has to be positioned
				// before it.
				second.Position = new Point(Position.X + second.DesiredSize.GetLeftOffset(finalSize.Width) + delta, first.Bottom + first.Margin.Bottom + spacing + second.Margin.Top);
			}
			if (HorizontalContentAlignment == HorizontalAlignment.Left)
			{
				first.Position = new Point(Position.X, Position.Y + Padding.Top + first.Margin.Top);
				// Left alignment puts both texts at this visual's own X, with no left padding
				// added.
				second.Position = new Point(Position.X, second.Margin.Top + first.Bottom + first.Margin.Bottom + spacing);
			}
			if (HorizontalContentAlignment == HorizontalAlignment.Right)
			{
				// The right edges line up with finalSize's width, e.g. width 100 and a text 60
				// wide give Position.X + 40.
				first.Position = new Point(Position.X + finalSize.Width - first.DesiredSize.Width, Position.Y + Padding.Top + first.Margin.Top);
				second.Position = new Point(Position.X + finalSize.Width - second.DesiredSize.Width, second.Margin.Top + first.Bottom + first.Margin.Bottom + spacing);
			}
            // The base pass gets the size from measuring, not finalSize.
            return base.ArrangeOverride(DesiredSize);
		}
	}
}
