using System.Collections.Generic;
using ZedGraph;
using System.Drawing;

namespace RalneLio
{
	/// <summary>
	/// This class holds parameters for the graph statistics
	/// </summary>
	public class ChartStats
	{
		private PointPairList _ppList;
		private LineItem _lineItem;
		private double _originX;
		private double _originY;
		private Color _color;

		/// <summary>
		/// List of points
		/// </summary>
		public PointPairList PPList {
			get { return _ppList; }
			// A new list is taken as unshifted, so both origins return to 0 without moving any
			// point.
			set { _ppList = value; _originX = 0; _originY = 0; }
		}

		/// <summary>
		/// Line item to stats
		/// </summary>
		public LineItem LineItem {
			get { return _lineItem; }
			set { _lineItem = value; }
		}

		/// <summary>
		/// Start point for the line item
		/// </summary>
		public double OriginX {
			get { return _originX; }
			set { 
				if (_originX != value) {
					// Only the difference from the current origin is applied. Example: moving
					// OriginX from 0 to 5 adds 5 to every X, then 5 to 3 subtracts 2. PPList must
					// be set before this runs.
					double off = value - _originX;
					foreach (PointPair pp in _ppList)
						pp.X += off;
					_originX = value;
				}
			}
		}

		/// <summary>
		/// Start point for the line item
		/// </summary>
		public double OriginY {
			get { return _originY; }
			set {
				if (_originY != value) {
					// Same relative shift as OriginX, applied to Y values; the stored origin
					// always equals the total offset added since PPList was set.
					double off = value - _originY;
					foreach (PointPair pp in _ppList)
						pp.Y += off;
					_originY = value;
				}
			}
		}

		/// <summary>
		/// Color of the line
		/// </summary>
		public Color LineColor {
			get { return _color; }
			set { _color = value; }
		}
	}
}
