/*
 * Positions the visuals around a task marker, keyed by slot: far left, left, right, above, below
 * and centre. Initialize puts the marker at the origin and places each slot relative to it. Above
 * and Below move beside a tall Right slot when they would reach it. Arrange calls Initialize once,
 * then finds the vertical extent of all slots with the marker's own span as the starting bounds,
 * and adds the margins of the highest and lowest slots. Finally it shifts everything down so the
 * top lands at the top margin, and right by markerLeft, except FarLeft.
 */
using System.Collections.Generic;
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals
{
	public class TaskLayout
	{
		/// <summary>
		/// Nothing here resets this flag, so later Arrange calls skip Initialize and start from the
		/// positions the previous Arrange left.
		/// </summary>
		private bool _isInitialized;

		public TaskLayout()
		{
			Visuals = new Dictionary<TaskElementPositions, Visual>();
		}

		/// <summary>
		/// Reading a slot that was never assigned throws KeyNotFoundException, so every slot the
		/// layout reads must be assigned, to null if it is unused.
		/// </summary>
		protected Dictionary<TaskElementPositions, Visual> Visuals { get; set; }

		/// <summary>
		/// The marker is kept outside the dictionary, so the slot loops skip it and it is moved
		/// separately.
		/// </summary>
		public Visual Marker { get; set; }

		public Visual FarLeft
		{
			get { return Visuals[TaskElementPositions.FarLeft]; }
			set { Visuals[TaskElementPositions.FarLeft] = value; }
		}

		public Visual Above
		{
			get { return Visuals[TaskElementPositions.Above]; }
			set { Visuals[TaskElementPositions.Above] = value; }
		}

		public Visual Below
		{
			get { return Visuals[TaskElementPositions.Below]; }
			set { Visuals[TaskElementPositions.Below] = value; }
		}

		public Visual Left
		{
			get { return Visuals[TaskElementPositions.Left]; }
			set { Visuals[TaskElementPositions.Left] = value; }
		}

		public Visual Right
		{
			get { return Visuals[TaskElementPositions.Right]; }
			set { Visuals[TaskElementPositions.Right] = value; }
		}

		public Visual Center
		{
			get { return Visuals[TaskElementPositions.Center]; }
			set { Visuals[TaskElementPositions.Center] = value; }
		}

		public virtual Size Arrange(double markerLeft, Size availableSize)
		{
			EnsureInitialized();

			var topOffset = 0d;
			// The bounds start as the marker's span from 0 to its height, so only slots above the
			// marker (negative Y) lower topOffset.
			var bottomOffset = Marker.DesiredSize.Height;

			TaskElementPositions? highestPositionedVisual = null;
			TaskElementPositions? lowestPositionedVisual = null;

			foreach (var visualEntry in Visuals)
			{
				var visual = visualEntry.Value;

				if (visual != null)
				{
					if (topOffset > visual.Position.Y)
					{
						topOffset = visual.Position.Y;
						highestPositionedVisual = visualEntry.Key;
					}

					var visualPositionBottom = visual.Position.Y + visual.DesiredSize.Height;

					if (bottomOffset < visualPositionBottom)
					{
						bottomOffset = visualPositionBottom;
						lowestPositionedVisual = visualEntry.Key;
					}
				}
			}

			// For example, Above at Y -20 and Below ending at 45 need 20 + 45 = 65.
			var verticalSpaceNeeded = topOffset * -1 + bottomOffset;

			// Margins come from the extreme slots; if no slot extends past the marker, the
			// marker's own margins are used.
			var topMargin = highestPositionedVisual != null ? Visuals[highestPositionedVisual.Value].Margin.Top : Marker.Margin.Top;
			var bottomMargin = lowestPositionedVisual != null ? Visuals[lowestPositionedVisual.Value].Margin.Bottom : Marker.Margin.Bottom;

			var layoutWidth = availableSize.Width;
			var layoutHeight = verticalSpaceNeeded + topMargin + bottomMargin;
			// This puts the topmost element at y = topMargin; with a top of -20 and a margin of 4,
			// everything moves down 24.
			var topOffsetByMargins = topOffset * -1 + topMargin;
			MoveElementsByOffset(markerLeft, topOffsetByMargins);

			return new Size(layoutWidth, layoutHeight);
		}

		protected virtual void MoveElementsByOffset(double offsetLeft, double offsetTop)
		{
			foreach (var visualEntry in Visuals)
			{
				var visual = visualEntry.Value;

				if (visual != null)
				{
					// FarLeft keeps its X, set from its own margin, while every other slot follows
					// markerLeft.
					MoveVisual(visual, visualEntry.Key == TaskElementPositions.FarLeft ? 0 : offsetLeft, offsetTop);
				}
			}

			MoveVisual(Marker, offsetLeft, offsetTop);
		}

		protected void MoveVisual(Visual visual, double offsetLeft, double offsetTop)
		{
			visual.Position = new Point(visual.Position.X + offsetLeft, visual.Position.Y + offsetTop);
		}

		protected void EnsureInitialized()
		{
			if (_isInitialized == false)
			{
				Initialize();
			}
		}

		/// <summary>
		/// Right goes before Above and Below because those two read Right's position (and may call
		/// InitializeRight).
		/// </summary>
		public void Initialize()
		{
			// The marker at the origin is the reference for every slot, so Left and Above can end
			// up at negative coordinates.
			Marker.Position = new Point(0, 0);

			InitializeCenter();
			InitializeFarLeft();
			InitializeLeft();
			InitializeRight();
			InitializeAbove();
			InitializeBelow();

			_isInitialized = true;
		}

		protected virtual void InitializeCenter()
		{
			if (Center == null) return;

			// For example, a marker 100 by 20 and a centre label 40 by 10 put the label at (30,
			// 5).
			var centerX = Marker.Position.X + (Marker.DesiredSize.Width - Center.DesiredSize.Width) / 2;
			var centerY = Marker.Position.Y + (Marker.DesiredSize.Height - Center.DesiredSize.Height) / 2;

			Center.Position = new Point(centerX, centerY);
		}

		protected virtual void InitializeBelow()
		{
			if (Below == null) return;

			var belowX = Marker.Position.X + Below.Margin.Left;
			// Below starts under the marker, past the marker's bottom margin and its own top
			// margin.
			var belowY = Marker.Position.Y + Marker.DesiredSize.Height + Marker.Margin.Bottom + Below.Margin.Top;

			// Without a Right slot the label stays directly under the marker.
			if (Right != null && Below.Margin.Left + Below.DesiredSize.Width > Marker.DesiredSize.Width + Marker.Margin.Right + Right.Margin.Left
				&& Right.DesiredSize.Height > Marker.DesiredSize.Height)
			{
				// Right's position is refreshed before it is read. Below then goes under Right
				// when Below's width would reach Right's column and Right is taller than the
				// marker.
				InitializeRight();
				belowY = Right.Position.Y + Right.DesiredSize.Height + Below.Margin.Top;
			}

			Below.Position = new Point(belowX, belowY);
		}

		protected virtual void InitializeAbove()
		{
			if (Above == null) return;

			var aboveX = Marker.Position.X + Above.Margin.Left;
			// Above sits on top of the marker, clear of both margins; for example, a label 12 tall
			// with margins 2 and 3 gets Y -17.
			var aboveY = Marker.Position.Y - Marker.Margin.Top - Above.Margin.Bottom - Above.DesiredSize.Height;

			// Same overlap rule as Below, mirrored upward.
			if (Right != null && Above.DesiredSize.Width + Above.Margin.Left > Marker.DesiredSize.Width + Marker.Margin.Right + Right.Margin.Left
				&& Right.DesiredSize.Height > Marker.DesiredSize.Height)
			{
				InitializeRight();
				aboveY = Right.Position.Y - Above.DesiredSize.Height - Above.Margin.Bottom;
			}

			Above.Position = new Point(aboveX, aboveY);
		}

		protected virtual void InitializeRight()
		{
			if (Right == null) return;

			// Right starts past the marker's width and the two margins between them.
			var rightX = Marker.Position.X + Marker.DesiredSize.Width + Marker.Margin.Right + Right.Margin.Left;
			var rightY = AlignVerticallyCenteredOnMarker(Right);

			Right.Position = new Point(rightX, rightY);
		}

		protected virtual void InitializeFarLeft()
		{
			if (FarLeft == null) return;

			var farLeftY = AlignVerticallyCenteredOnMarker(FarLeft);

			// X depends only on FarLeft's own margin, so it stays at the layout's left edge,
			// unlike the marker-relative slots.
			FarLeft.Position = new Point(FarLeft.Margin.Left, farLeftY);
		}

		protected virtual void InitializeLeft()
		{
			if (Left == null) return;

			// Left ends where the marker's left margin begins, so its X is negative.
			var leftX = Marker.Position.X - Marker.Margin.Left - Left.Margin.Right - Left.DesiredSize.Width;
			var leftY = AlignVerticallyCenteredOnMarker(Left);

			Left.Position = new Point(leftX, leftY);
		}

		protected double AlignVerticallyCenteredOnMarker(Visual visual)
		{
			// The result is relative to the marker's top at 0, not to Marker.Position.Y; a marker
			// 20 tall and a label 30 tall give -5.
			return (Marker.DesiredSize.Height - visual.DesiredSize.Height) / 2d;
		}
	}
}
