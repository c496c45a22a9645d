/*
 * Lays out a milestone cluster as a marker plus a details block. Measure asks for the two parts'
 * summed width and summed height. Arrange places the marker at the bottom of the final height and
 * the details at the top, just right of the marker's centre. The class also carries an id and
 * connector styling, and converts to and from Rectangle by position and size.
 */
using System;
using System.Collections.Generic;
using LORBEREL.Common;
using LORBEREL.Common.Dom;

namespace LORBEREL.Core.Visuals
{
	public class MilestonesClusterVisual : BaseMilestoneVisual<IList<Milestone>, ClusteredMilestoneDetails>
	{
		public MilestonesClusterVisual() { }

		public Guid Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public ConnectorThickness ConnectorThickness
		{
			get { return _connectorThickness; }
			set { _connectorThickness = value; }
		}

		public Color ConnectorColor
		{
			get { return _connectorColor; }
			set { _connectorColor = value; }
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			Marker.Arrange(Marker.DesiredSize);
			Details.Arrange(Details.DesiredSize);

			// For example, Position.X 100 and a marker 20 wide put the details' left edge at 100 +
			// 10 + 5 = 115.
			var detailsLeft = Position.X + Marker.Size.Width / 2 + 5d;

			Marker.Position = new Point(Position.X, Position.Y + finalSize.Height - Marker.Size.Height);
			Details.Position = new Point(detailsLeft, Position.Y);

			// DesiredSize is passed on rather than finalSize.
			return base.ArrangeOverride(DesiredSize);
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			Details.Measure(availableSize);
			Marker.Measure(availableSize);

			return base.MeasureOverride(new Size(Details.DesiredSize.Width +  Marker.DesiredSize.Width, Details.DesiredSize.Height + Marker.DesiredSize.Height));
		}

		public virtual Size GetPayloadBoundingBox()
		{
			return Details.DesiredSize;
		}

		public static implicit operator Rectangle(MilestonesClusterVisual x) => new Rectangle(x.Position, x.Size);

		/// <summary>
		/// The reverse conversion builds a new visual with only Size and Position set.
		/// </summary>
		public static implicit operator MilestonesClusterVisual(Rectangle x) => new MilestonesClusterVisual { Size = x.Size, Position = x.Position };

		private Guid _id;

		private ConnectorThickness _connectorThickness;

		private Color _connectorColor;
	}
}
