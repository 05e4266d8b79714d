using System;
using Avalonia;
using App.Layout;
using App.Selection;

namespace Modifications
{
	/// <summary>
	/// The curve layer of a link: the curve with its length and its ends, whose changes are
	/// reported to the link by kind (Option1 the length, Option2 the start, Option3 the end).
	/// </summary>
	public class CurveStyle : CurveShape
	{
		public CurveStyle()
		{
			AddPointsChanged(new LayoutHandler(OnCurveChanged));
		}

		public event ItemEventHandler LinkChanged;

		/// <summary>
		/// The number of points of the curve.
		/// </summary>
		public int GetLength()
		{
			return GetCount();
		}

		public void SetLength(int value)
		{
			SetCount(value);
		}

		/// <summary>
		/// The first point of the curve, or the origin when it has none.
		/// </summary>
		public Point GetStart()
		{
			App.Panels.PointSequence points = GetPoints();
			return points.Count == 0 ? new Point() : new Point(points.GetX(0), points.GetY(0));
		}

		/// <summary>
		/// The last point of the curve, or the origin when it has none.
		/// </summary>
		public Point GetEnd()
		{
			App.Panels.PointSequence points = GetPoints();
			int last = points.Count - 1;
			return last < 0 ? new Point() : new Point(points.GetX(last), points.GetY(last));
		}

		protected virtual void OnLinkChanged(LinkKind kind)
		{
			if (LinkChanged != null)
			{
				LinkChanged(this, kind);
			}
		}

		private void OnCurveChanged(CurveShape shape, Weight member)
		{
			switch (member)
			{
				case Weight.Count:
					OnLinkChanged(LinkKind.Option1);
					return;
				case Weight.Points:
					OnLinkChanged(LinkKind.Option2);
					OnLinkChanged(LinkKind.Option3);
					return;
				default:
					OnLinkChanged(LinkKind.Default);
					return;
			}
		}
	}
}
