/*
 * A shape visual that carries a FillParentHeight flag; its arrange step defers entirely to the
 * base ShapeVisual.
 */
using LORBEREL.Common;

namespace LORBEREL.Core.Visuals
{
	public class ElapsedTimeVisual : ShapeVisual
	{
		public ElapsedTimeVisual() { }

		public bool FillParentHeight
		{
			get { return _fillParentHeight; }
			set { _fillParentHeight = value; }
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			return base.ArrangeOverride(finalSize);
		}

		private bool _fillParentHeight;
	}
}
