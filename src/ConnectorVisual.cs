/*
 * Holds a connector's line settings and its segments. FullSegments maps a segment to a list of
 * segments, and VisibleSegments is the flat list that gets drawn. SetSegmentsAsVisualChildren
 * copies the connector's background, foreground colour and line type onto each visible segment and
 * adds it as a visual child.
 */
using System.Collections.Generic;
using LORBEREL.Common.Dom;

namespace LORBEREL.Core.Visuals
{
	public class ConnectorVisual : Visual
	{
		public ConnectorVisual()
		{
			FullSegments = new Dictionary<Segment, List<Segment>>();
			VisibleSegments = new List<Segment>();
		}

		public ConnectedTimelineElement ConnectedElement { get; set; }

		public float LineWeight { get; set; }

		public LineType LineType { get; set; }

		public Dictionary<Segment, List<Segment>> FullSegments
		{
			get { return _fullSegments; }
			set { _fullSegments = value; }
		}

		public List<Segment> VisibleSegments
		{
			get { return _visibleSegments; }
			set { _visibleSegments = value; }
		}

		public bool IsFlagConnector
		{
			get { return _isFlagConnector; }
			set { _isFlagConnector = value; }
		}

		/// <summary>
		/// Colours and line type are copied when this runs, so set them on the connector first.
		/// Only VisibleSegments are used; FullSegments is not read here.
		/// </summary>
		public void SetSegmentsAsVisualChildren()
		{
			foreach (var segment in VisibleSegments)
			{
				segment.Background = Background;
				segment.ForegroundColor = ForegroundColor;
				// A segment already marked Dashed stays Dashed; any other segment takes the
				// connector's LineType.
				segment.LineType = segment.LineType == LineType.Dashed ? LineType.Dashed : LineType;

				AddVisualChild(segment);
			}
		}

		private Dictionary<Segment, List<Segment>> _fullSegments;

		private List<Segment> _visibleSegments;

		private bool _isFlagConnector;
	}
}
