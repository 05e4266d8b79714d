/*
 * Keeps a connector path between a source and a target node as parallel x and y arrays. Index 0
 * and the last index hold the node origins, and 1 and nPoints-2 hold the points where the path
 * meets the nodes; only points 1 to nPoints-2 are measured, hit-tested and enumerated as segments.
 * DragSpan takes both nodes and either slides the whole path or rebuilds or re-attaches its ends.
 * It then runs Normalize, adds offset points with OffsetEnds and restores the nested PathEditor's
 * position. The handles and the PathEditor edit the arrays directly, fill the shared dirtyRegions
 * list through Invalidate around each change, and refresh the cached bounds and length. The saved
 * node boxes limit how far edits may move the end segments.
 */
using System;
using System.Collections;
using System.Reflection;
using Adapters;
using App.Core;
using Hosting;

namespace Wrappers
{
	/// <summary>
	/// Represents a simple path or polyline.
	/// </summary>
	public class EditablePolyline : Segment, ICloneable
	{
		/// <summary>
		/// Spacing unit for OffsetEnds: the inserted points sit this value times the
		/// ObservableState index away from each border point, so index 3 gives 21.
		/// </summary>
		private const double EndOffsetStep = 7d;

		/// <summary>
		/// Count of used entries in pointsX and pointsY; the arrays may be longer, and Insert grows
		/// them only when they are full.
		/// </summary>
		private int nPoints;
		private double[] pointsX;
		private double[] pointsY;
		/// <summary>
		/// Cached length of the measured part. Length() returns it without recomputing, so every
		/// edit of the arrays must be followed by UpdateLength.
		/// </summary>
		private double length;
		/// <summary>
		/// Source node box saved by SaveSourceBounds, or a zero-size box at the origin for nodes
		/// without bounds. TrimEnd, the handles and the PathEditor shifts clamp end-segment moves
		/// into it, and Slide moves it together with the path.
		/// </summary>
		private double sourcePointBoundsWestEnd;
		private double sourcePointBoundsEastEnd;
		private double sourcePointBoundsNorthEnd;
		private double sourcePointBoundsSouthEnd;
		/// <summary>
		/// Target node box, kept the same way as the source box above.
		/// </summary>
		private double targetPointBoundsWestEnd;
		private double targetPointBoundsEastEnd;
		private double targetPointBoundsNorthEnd;
		private double targetPointBoundsSouthEnd;
		private bool isClosed;
		private PathEditor editor;
		/// <summary>
		/// Areas to redraw. Invalidate appends one rectangle per touched segment, and every handle
		/// and the editor expose this same list.
		/// </summary>
		private BoundsList dirtyRegions;
		/// <summary>
		/// Cached bounding box, rebuilt by UpdateBounds and shifted by Slide.
		/// </summary>
		private RectangleD bounds = RectangleD.Empty;

		/// <summary>
		/// Starts empty with room for five points. The editor starts on segment 1, halfway along
		/// it, which only refers to real points once at least four exist.
		/// </summary>
		public EditablePolyline()
		{
			nPoints = 0;
			pointsX = new double[5];
			pointsY = new double[5];
			isClosed = false;
			editor = new PathEditor(this);
			dirtyRegions = new BoundsList();
		}

		/// <summary>
		/// The arrays from data are assigned here, not copied. The caches are rebuilt at the end
		/// because they are not part of the data.
		/// </summary>
		public EditablePolyline(PolylineData data)
		{
			nPoints = data.Count;
			pointsX = data.XValues;
			pointsY = data.YValues;
			isClosed = data.IsClosed;
			editor = new PathEditor(this);
			// For a closed path the stored pair (data.Tension, data.Offset) is taken as a point,
			// and the editor is moved to the nearest spot on the nearest measured segment.
			if (isClosed)
			{
				PointD point = new PointD(data.Tension, data.Offset);
				editor.MoveTo(point);
			}
			dirtyRegions = new BoundsList();
			UpdateBounds();
			UpdateLength();
		}

		/// <summary>
		/// Clone the object.
		/// </summary>
		[Obfuscation(Exclude = true, ApplyToMembers = true)]
		public EditablePolyline Clone()
		{
			// MemberwiseClone copies field references, so the arrays, the editor and the dirty
			// list are replaced below. An editor shared with this instance would keep editing this
			// instance's points.
			EditablePolyline c = ((EditablePolyline)this.MemberwiseClone());
			c.pointsX = (double[])pointsX.Clone();
			c.pointsY = (double[])pointsY.Clone();
			// The new editor is bound to the clone and takes over this editor's tolerance, mode
			// and position through a snapshot. Because the clone has identical points, the editor
			// lands on the same spot.
			c.editor = new PathEditor(c);
			c.editor.Restore(editor.Capture());
			c.dirtyRegions = (BoundsList)dirtyRegions.Clone();
			return c;
		}

		/// <summary>
		/// Create a snapshot.
		/// </summary>
		public PolylineData ToState()
		{
			// Only a closed path stores the editor position; an open one stores zeros in those two
			// places. The count and point arrays are passed as they are.
			if (isClosed) {
				PointD l = editor.GetPoint();
				return new PolylineData(
					nPoints,
					pointsX, pointsY,
					true, l.GetX(), l.GetY());
			} else {
				return new PolylineData(
					nPoints,
					pointsX, pointsY,
					false, 0.0, 0.0);
			}
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Test whether the path is not empty.
		/// </summary>
		public bool HasMinimumPoints
		{
			get {
				// Four points are the fewest that hold both origins and both border points. Below
				// that there is no measured segment, and DragSpan builds a new route.
				return nPoints >= 4;
			}
		}

		public bool IsClosed
		{
			get {
				return isClosed;
			}
		}

		public void SetClosed(bool value)
		{
			// Only a real change runs OnClosedChanged, so setting the same value again does not
			// move the editor.
			if (isClosed != value) {
				isClosed = value;
				OnClosedChanged(EventArgs.Empty);
			}
		}

		private void OnClosedChanged(EventArgs e)
		{
			// When the path becomes closed, the editor goes to the middle of the segment that
			// holds the path's halfway point.
			if (isClosed)
				editor.MoveTo(editor.GetMidPoint());
		}

		/// <summary>
		/// Intersects segment p1-p2 with the ray that starts at p3 and runs along direction p4.
		/// Both lines are written as A*x + B*y = C and solved by Cramer's rule; a determinant below
		/// 1e-6 means the lines are parallel and there is no hit. The solution is written to point
		/// before the checks, so point can change even when false is returned. Example: segment
		/// (10,0)-(10,10) and a ray from (5,5) along (1,0) give k = -10 and the hit (10,5).
		/// </summary>
		private static bool Intersect(PointD p1, PointD p2, PointD p3, PointD p4, ref PointD point)
		{
			double A1, B1, C1, A2, B2, C2;
			double k, x, y;
			double lnx, lny, hnx, hny;

			A1 = (p2.GetY() - p1.GetY());
			B1 = (p1.GetX() - p2.GetX());
			C1 = p1.GetX() * p2.GetY() - p2.GetX() * p1.GetY();
			A2 = p4.GetY();
			B2 = -p4.GetX();
			C2 = p4.GetY() * p3.GetX() - p4.GetX() * p3.GetY();

			k = A1 * B2 - A2 * B1;
			if (Math.Abs(k) < 1e-6)
				return false;

			x = (C1 * B2 - C2 * B1) / k;
			y = (C2 * A1 - C1 * A2) / k;
			point.SetX(x);
			point.SetY(y);

			lnx = Math.Min(p1.GetX(), p2.GetX()) - 1e-6;
			hnx = Math.Max(p1.GetX(), p2.GetX()) + 1e-6;
			lny = Math.Min(p1.GetY(), p2.GetY()) - 1e-6;
			hny = Math.Max(p1.GetY(), p2.GetY()) + 1e-6;

			if (!(lnx <= point.GetX() && point.GetX() <= hnx && lny <= point.GetY() && point.GetY() <= hny))
				return false;

			// Rejects hits behind the ray start on each axis. A zero component counts as positive,
			// which still passes on an axis-parallel ray because the hit then shares p3's
			// coordinate.
			if (p4.GetY() >= 0.0)
			{
				if (point.GetY() < p3.GetY() - 1e-6)
					return false;
			}
			else
			{
				if (point.GetY() > p3.GetY() + 1e-6)
					return false;
			}

			if (p4.GetX() >= 0.0)
			{
				if (point.GetX() < p3.GetX() - 1e-6)
					return false;
			}
			else
			{
				if (point.GetX() > p3.GetX() + 1e-6)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Tests the ray from p1 along p2 against the edges at GetTop, GetRight, GetBottom and
		/// GetLeft, in that order. Each hit becomes the new ray start, so a later edge counts only
		/// if it lies further along, and the last hit is returned. Example: rectangle (0,0)-(10,10)
		/// and a ray from (5,5) along (1,0) give (10,5) on the right edge; the left edge then lies
		/// behind the start and is rejected.
		/// </summary>
		private static bool Intersect(RectangleD p, PointD p1, PointD p2, ref PointD point)
		{
			bool found = false;
			PointD p11 = new PointD(p.GetLeft(), p.GetTop());
			PointD p12 = new PointD(p.GetRight(), p.GetTop());
			PointD p21 = new PointD(p.GetLeft(), p.GetBottom());
			PointD p22 = new PointD(p.GetRight(), p.GetBottom());
			if (Intersect(p11, p12, p1, p2, ref point))
			{
				p1 = point;
				found = true;
			}
			if (Intersect(p12, p22, p1, p2, ref point))
			{
				p1 = point;
				found = true;
			}
			if (Intersect(p22, p21, p1, p2, ref point))
			{
				p1 = point;
				found = true;
			}
			if (Intersect(p21, p11, p1, p2, ref point))
			{
				p1 = point;
				found = true;
			}
			// point holds the result of the last test, which may be a rejected solve, so it is set
			// back to the last accepted hit.
			if (found)
				point = p1;
			return found;
		}

		/// <summary>
		/// Checks only whether one coordinate matches one of the side lines within 1e-6. The other
		/// coordinate is not compared with the rectangle's extent.
		/// </summary>
		private static bool InBorder(PointD p, ref RectangleD b)
		{
			bool found = false;
			if (Math.Abs(p.GetX() - b.GetLeft()) <= 1e-6)
				found = true;
			else if (Math.Abs(p.GetX() - b.GetRight()) <= 1e-6)
				found = true;
			else if (Math.Abs(p.GetY() - b.GetTop()) <= 1e-6)
				found = true;
			else if (Math.Abs(p.GetY() - b.GetBottom()) <= 1e-6)
				found = true;
			return found;
		}

		/// <summary>
		/// Decides whether a node change can be answered by shifting the whole path unchanged. Each
		/// bounded end must still have its border point, carried along with its origin, on a side
		/// line of its node. The origin-to-origin vector must equal the stored one, and the source
		/// must actually have moved. Example: stored ends (0,0) and (100,50), with the nodes now at
		/// (10,5) and (110,55), pass, and DragSpan slides the path by (10,5).
		/// </summary>
		private bool CanTranslate(INotifyTarget source, INotifyTarget target)
		{
			if (nPoints < 4)
				return false;
			PointD sourcePoint = source.Origin();
			PointD targetPoint = target.Origin();
			bool sourceDetached = false;
			bool targetDetached = false;
			if (source is IContextOwner)
			{
				RectangleD rect = ((IContextOwner)source).GetBounds();
				// Where the border point would be if it kept its stored offset from the source
				// origin.
				double x = sourcePoint.GetX() + (pointsX[1] - pointsX[0]);
				double y = sourcePoint.GetY() + (pointsY[1] - pointsY[0]);
				if (!InBorder(new PointD(x, y), ref rect))
					sourceDetached = true;
			}
			if (target is IContextOwner)
			{
				RectangleD rect = ((IContextOwner)target).GetBounds();
				double x = targetPoint.GetX() + (pointsX[nPoints - 2] - pointsX[nPoints - 1]);
				double y = targetPoint.GetY() + (pointsY[nPoints - 2] - pointsY[nPoints - 1]);
				if (!InBorder(new PointD(x, y), ref rect))
					targetDetached = true;
			}
			// Exact float comparison, so any change in the distance between the nodes, however
			// small, falls back to rerouting.
			return !sourceDetached && !targetDetached
				&& targetPoint.GetX() - sourcePoint.GetX() == pointsX[nPoints - 1] - pointsX[0]
				&& targetPoint.GetY() - sourcePoint.GetY() == pointsY[nPoints - 1] - pointsY[0]
				&& (sourcePoint.GetX() != pointsX[0] || sourcePoint.GetY() != pointsY[0]);
		}

		/// <summary>
		/// The snapshot is taken before any change so the editor can be put back on the final
		/// geometry. The first Normalize still trims with the previously saved node boxes; the new
		/// boxes are then saved for the trims and clamps that follow.
		/// </summary>
		public void DragSpan(INotifyTarget source, INotifyTarget target, ObservableState state)
		{
			bool translate = CanTranslate(source, target);
			PointD sourcePoint = source.Origin();
			PointD targetPoint = target.Origin();
			if (translate)
			{
				Slide(sourcePoint.GetX() - pointsX[0], sourcePoint.GetY() - pointsY[0]);
				return;
			}
			EditSnapshot snapshot = editor.Capture();
			Normalize();
			SaveSourceBounds(source);
			SaveTargetBounds(target);
			double dx = targetPoint.GetX() - sourcePoint.GetX();
			double dy = targetPoint.GetY() - sourcePoint.GetY();
			// With fewer than four points a border point and an origin are added at each end,
			// facing each other along the axis where the nodes are further apart. Elbows are then
			// added where an end leg is diagonal. The snapshot is moved to the middle of the new
			// path, since the old position does not apply to it.
			if (nPoints < 4)
			{
				// Uses the sign of the larger of dx and dy. For example dx = 30 and dy = -10 give
				// (1,0) for the source and, flipped, (-1,0) for the target; a tie goes to the
				// vertical axis.
				PointD direction = Math.Abs(dx) > Math.Abs(dy) ? new PointD(Math.Sign(dx), 0d) : new PointD(0d, Math.Sign(dy));
				ConnectSource(source, direction, target.Origin());
				direction.SetX(-direction.GetX());
				direction.SetY(-direction.GetY());
				ConnectTarget(target, direction, source.Origin());
				MakeSourceOrthogonal();
				MakeTargetOrthogonal();
				snapshot.Refresh();
			}
			else
			{
				// With a route already in place, only the end points are adjusted and the inner
				// points are kept.
				MoveSource(source, state);
				MoveTarget(target, state);
			}
			// OffsetEnds runs after this last Normalize because Simplify would drop the coincident
			// points it inserts, as they are collinear with their neighbours.
			Normalize();
			OffsetEnds(state.GetIndex());
			// The editor returns to its saved point or, if the geometry moved away from it, to the
			// same share of the path length.
			editor.Restore(snapshot);
		}

		/// <summary>
		/// Finds where a connector meets a node's border. For a IContextSource the side is chosen by
		/// which of the rectangle's two diagonals the reference point lies beyond, and the point
		/// keeps the origin's x or y. Other bounded nodes cast a ray from the origin along the
		/// direction, and nodes without bounds return their origin.
		/// </summary>
		private static PointD ConnectionPoint(INotifyTarget node, PointD direction, PointD reference)
		{
			PointD q = node.Origin();
			if (node is IContextSource)
			{
				RectangleD r = ((IContextSource)node).GetBounds();
				PointD s = PointD.Zero;
				// w is the cross product of (reference minus the left/bottom corner) with the
				// diagonal to the right/top corner, and t is the same for the other diagonal.
				// Their signs place the reference in one of four triangles. Example: rectangle
				// (0,0)-(10,10) and reference (15,5) give w = -100 and t = 100, so the right side
				// is chosen and the point keeps the origin's y.
				double w = (reference.GetX() - r.GetLeft()) * (r.GetTop() - r.GetBottom()) - (reference.GetY() - r.GetBottom()) * (r.GetRight() - r.GetLeft());
				double t = (reference.GetX() - r.GetLeft()) * (r.GetBottom() - r.GetTop()) - (reference.GetY() - r.GetTop()) * (r.GetRight() - r.GetLeft());
				if (w >= 0d)
				{
					if (t >= 0d)
					{
						s.SetX(q.GetX());
						s.SetY(r.GetTop());
					}
					else
					{
						s.SetX(r.GetLeft());
						s.SetY(q.GetY());
					}
				}
				else if (t >= 0d)
				{
					s.SetX(r.GetRight());
					s.SetY(q.GetY());
				}
				else
				{
					s.SetX(q.GetX());
					s.SetY(r.GetBottom());
				}
				return s;
			}
			if (node is IContextOwner)
			{
				RectangleD u = ((IContextOwner)node).GetBounds();
				PointD v = PointD.Zero;
				// With no edge hit, each coordinate is pushed to the side its direction component
				// points to. A component near zero keeps the origin's value, so (1,0) gives
				// (right, origin y).
				if (!Intersect(u, q, direction, ref v))
				{
					v.SetX(Math.Abs(direction.GetX()) <= 1e-6 ? q.GetX() : direction.GetX() > 0d ? u.GetRight() : u.GetLeft());
					v.SetY(Math.Abs(direction.GetY()) <= 1e-6 ? q.GetY() : direction.GetY() > 0d ? u.GetBottom() : u.GetTop());
				}
				return v;
			}
			return q;
		}

		/// <summary>
		/// Works out where the source end should now meet its node. The stored offset from the
		/// origin to the border point gives the direction, and a reference point for
		/// ConnectionPoint is derived from it.
		/// </summary>
		private PointD SourceConnectionPoint(INotifyTarget node)
		{
			PointD m = node.Origin();
			PointD n = new PointD(pointsX[2], pointsY[2]);
			PointD q = new PointD(pointsX[3], pointsY[3]);
			PointD r = new PointD(pointsX[1] - pointsX[0], pointsY[1] - pointsY[0]);
			// A zero offset means the border point sat on the origin, so the origin's displacement
			// is used as the direction instead. If there is no displacement either, the origin
			// itself is returned.
			if (r.IsZero())
			{
				r.SetX(pointsX[0] - m.GetX());
				r.SetY(pointsY[0] - m.GetY());
				if (r.IsZero())
					return m;
			}
			else
			{
				// An axis is flipped when the new and the stored origin lie on opposite sides of
				// point 3 on that axis. Example: point 3 at x = 50, stored x = 20 and new x = 80
				// give (80-50)*(20-50) < 0, so the x offset changes sign.
				bool flipX = (m.GetX() - q.GetX()) * (pointsX[0] - q.GetX()) < 0d;
				bool flipY = (m.GetY() - q.GetY()) * (pointsY[0] - q.GetY()) < 0d;
				if (flipX)
					r.SetX(-r.GetX());
				if (flipY)
					r.SetY(-r.GetY());
				// If the node moved, the reference is the origin plus the possibly flipped offset;
				// otherwise point 2 stays the reference.
				if (m.GetX() != pointsX[0] || m.GetY() != pointsY[0])
				{
					n.SetX(m.GetX() + r.GetX());
					n.SetY(m.GetY() + r.GetY());
				}
			}
			return ConnectionPoint(node, r, n);
		}

		/// <summary>
		/// Mirror of SourceConnectionPoint for the target end, using points nPoints-1 down to
		/// nPoints-4.
		/// </summary>
		private PointD TargetConnectionPoint(INotifyTarget node)
		{
			PointD m = node.Origin();
			PointD n = new PointD(pointsX[nPoints - 3], pointsY[nPoints - 3]);
			PointD q = new PointD(pointsX[nPoints - 4], pointsY[nPoints - 4]);
			PointD r = new PointD(pointsX[nPoints - 2] - pointsX[nPoints - 1], pointsY[nPoints - 2] - pointsY[nPoints - 1]);
			if (r.IsZero())
			{
				r.SetX(pointsX[nPoints - 1] - m.GetX());
				r.SetY(pointsY[nPoints - 1] - m.GetY());
				if (r.IsZero())
					return m;
			}
			else
			{
				bool flipX = (m.GetX() - q.GetX()) * (pointsX[nPoints - 1] - q.GetX()) < 0d;
				bool flipY = (m.GetY() - q.GetY()) * (pointsY[nPoints - 1] - q.GetY()) < 0d;
				if (flipX)
					r.SetX(-r.GetX());
				if (flipY)
					r.SetY(-r.GetY());
				if (m.GetX() != pointsX[nPoints - 1] || m.GetY() != pointsY[nPoints - 1])
				{
					n.SetX(m.GetX() + r.GetX());
					n.SetY(m.GetY() + r.GetY());
				}
			}
			return ConnectionPoint(node, r, n);
		}

		/// <summary>
		/// Records the node rectangle, or a zero-size box at its origin, for later clamps and
		/// trims. SaveTargetBounds does the same for the other end.
		/// </summary>
		private void SaveSourceBounds(INotifyTarget node)
		{
			if (node is IContextOwner)
			{
				RectangleD rect = ((IContextOwner)node).GetBounds();
				sourcePointBoundsWestEnd = rect.GetLeft();
				sourcePointBoundsEastEnd = rect.GetRight();
				sourcePointBoundsNorthEnd = rect.GetTop();
				sourcePointBoundsSouthEnd = rect.GetBottom();
				return;
			}
			PointD point = node.Origin();
			sourcePointBoundsWestEnd = point.GetX();
			sourcePointBoundsEastEnd = point.GetX();
			sourcePointBoundsNorthEnd = point.GetY();
			sourcePointBoundsSouthEnd = point.GetY();
		}

		private void SaveTargetBounds(INotifyTarget node)
		{
			if (node is IContextOwner)
			{
				RectangleD rect = ((IContextOwner)node).GetBounds();
				targetPointBoundsWestEnd = rect.GetLeft();
				targetPointBoundsEastEnd = rect.GetRight();
				targetPointBoundsNorthEnd = rect.GetTop();
				targetPointBoundsSouthEnd = rect.GetBottom();
				return;
			}
			PointD point = node.Origin();
			targetPointBoundsWestEnd = point.GetX();
			targetPointBoundsEastEnd = point.GetX();
			targetPointBoundsNorthEnd = point.GetY();
			targetPointBoundsSouthEnd = point.GetY();
		}

		/// <summary>
		/// Inserting the border point and then the origin at index 0 leaves the origin at 0 and the
		/// border point at 1, and moves the rest up by two.
		/// </summary>
		private void ConnectSource(INotifyTarget node, PointD direction, PointD reference)
		{
			PointD origin = node.Origin();
			PointD point = ConnectionPoint(node, direction, reference);
			Insert(point, 0);
			Insert(origin, 0);
			Invalidate(0, 2);
		}

		/// <summary>
		/// Appending the border point and then the origin leaves them at nPoints-2 and nPoints-1.
		/// </summary>
		private void ConnectTarget(INotifyTarget node, PointD direction, PointD reference)
		{
			PointD origin = node.Origin();
			PointD point = ConnectionPoint(node, direction, reference);
			Insert(point, nPoints);
			Insert(origin, nPoints);
			Invalidate(nPoints - 3, nPoints - 1);
		}

		/// <summary>
		/// Adds an elbow at index 2 when the leg from the source border point is diagonal. The leg
		/// touching the border point then runs along the longer component: from (0,0) to (10,4) the
		/// elbow is (10,0).
		/// </summary>
		private void MakeSourceOrthogonal()
		{
			if (nPoints > 2)
			{
				double dx = pointsX[2] - pointsX[1];
				double dy = pointsY[2] - pointsY[1];
				if (Math.Abs(dx) > 1e-6 && Math.Abs(dy) > 1e-6)
				{
					PointD nv;
					if (Math.Abs(dx) > Math.Abs(dy))
					{
						nv = new PointD(pointsX[2], pointsY[1]);
						Insert(nv, 2);
						return;
					}
					nv = new PointD(pointsX[1], pointsY[2]);
					Insert(nv, 2);
				}
			}
		}

		/// <summary>
		/// Mirror for the target end. The elbow goes just before the target border point, and the
		/// leg touching that point again runs along the longer component.
		/// </summary>
		private void MakeTargetOrthogonal()
		{
			if (nPoints > 2)
			{
				double dx = pointsX[nPoints - 3] - pointsX[nPoints - 2];
				double dy = pointsY[nPoints - 3] - pointsY[nPoints - 2];
				if (Math.Abs(dx) > 1e-6 && Math.Abs(dy) > 1e-6)
				{
					PointD nv;
					if (Math.Abs(dx) > Math.Abs(dy))
					{
						nv = new PointD(pointsX[nPoints - 3], pointsY[nPoints - 2]);
						Insert(nv, nPoints - 2);
						return;
					}
					nv = new PointD(pointsX[nPoints - 2], pointsY[nPoints - 3]);
					Insert(nv, nPoints - 2);
				}
			}
		}

		/// <summary>
		/// Re-attaches the source end after its node changed, and does nothing if the origin and
		/// border point already match. A four-point path, or a ForceConnectSource hit, goes through
		/// ReconnectToSource, which adds an elbow. Otherwise points 0 to 2 are rewritten in place.
		/// </summary>
		private void MoveSource(INotifyTarget node, ObservableState state)
		{
			PointD origin = node.Origin();
			PointD q = SourceConnectionPoint(node);
			if (pointsX[0] != origin.GetX() || pointsY[0] != origin.GetY() || pointsX[1] != q.GetX() || pointsY[1] != q.GetY())
			{
				if (nPoints == 4 || ForceConnectSource(state))
				{
					ReconnectToSource(node);
					return;
				}

				// Invalidating both before and after the rewrite covers the old and the new
				// extent.
				Invalidate(0, 3);

				// Point 2 is moved so that segment 2-3 keeps its orientation. Example: point 3 at
				// (50,80), border point at (10,20) and a vertical 2-3 give point 2 = (50,20).
				bool straightVPath = (Math.Abs(pointsX[2] - pointsX[3]) <= 1e-6);
				pointsX[0] = origin.GetX();
				pointsY[0] = origin.GetY();
				pointsX[1] = q.GetX();
				pointsY[1] = q.GetY();
				pointsX[2] = straightVPath ? pointsX[3] : q.GetX();
				pointsY[2] = straightVPath ? q.GetY() : pointsY[3];
				Invalidate(0, 3);
			}
		}

		/// <summary>
		/// Mirror of MoveSource for points nPoints-1 down to nPoints-3.
		/// </summary>
		private void MoveTarget(INotifyTarget node, ObservableState state)
		{
			PointD origin = node.Origin();
			PointD q = TargetConnectionPoint(node);
			if (pointsX[nPoints - 1] != origin.GetX() || pointsY[nPoints - 1] != origin.GetY() || pointsX[nPoints - 2] != q.GetX() || pointsY[nPoints - 2] != q.GetY())
			{
				if (nPoints == 4 || ForceConnectTarget(state))
				{
					ReconnectToTarget(node);
					return;
				}

				Invalidate(nPoints - 4, nPoints - 1);

				bool straightVPath = (Math.Abs(pointsX[nPoints - 3] - pointsX[nPoints - 4]) <= 1e-6);
				pointsX[nPoints - 1] = origin.GetX();
				pointsY[nPoints - 1] = origin.GetY();
				pointsX[nPoints - 2] = q.GetX();
				pointsY[nPoints - 2] = q.GetY();
				pointsX[nPoints - 3] = straightVPath ? pointsX[nPoints - 4] : q.GetX();
				pointsY[nPoints - 3] = straightVPath ? q.GetY() : pointsY[nPoints - 4];
				Invalidate(nPoints - 4, nPoints - 1);
			}
		}

		/// <summary>
		/// Rebuilds the source end around point 2. If segment 1-2 is vertical, the border point is
		/// sought horizontally toward point 2, otherwise vertically. An elbow matching point 2 on
		/// the old axis and the border point on the other axis is inserted at index 2, adding one
		/// point. Example: point 2 at (50,80) and new origin (20,30) give direction (30,0) and an
		/// elbow at (50, border y).
		/// </summary>
		private void ReconnectToSource(INotifyTarget node)
		{
			PointD q = node.Origin();
			bool reverseOrientationFlag = (Math.Abs(pointsX[1] - pointsX[2]) <= 1e-6);
			double n = reverseOrientationFlag ? pointsX[2] - q.GetX() : 0d;
			double v = reverseOrientationFlag ? 0d : pointsY[2] - q.GetY();
			PointD x = new PointD(n, v);
			PointD nextPoint2 = new PointD(pointsX[2], pointsY[2]);
			PointD fp = ConnectionPoint(node, x, nextPoint2);
			PointD nextPoint = PointD.Zero;
			nextPoint.SetX(reverseOrientationFlag ? pointsX[2] : fp.GetX());
			nextPoint.SetY(reverseOrientationFlag ? fp.GetY() : pointsY[2]);
			Invalidate(0, 2);
			pointsX[0] = q.GetX();
			pointsY[0] = q.GetY();
			pointsX[1] = fp.GetX();
			pointsY[1] = fp.GetY();
			Insert(nextPoint, 2);
			Invalidate(0, 3);
		}

		/// <summary>
		/// Mirror of ReconnectToSource; the elbow is inserted just before the target border point.
		/// </summary>
		private void ReconnectToTarget(INotifyTarget node)
		{
			PointD q = node.Origin();
			bool reverseOrientationFlag = (Math.Abs(pointsX[nPoints - 2] - pointsX[nPoints - 3]) <= 1e-6);
			double n = reverseOrientationFlag ? pointsX[nPoints - 3] - q.GetX() : 0d;
			double v = reverseOrientationFlag ? 0d : pointsY[nPoints - 3] - q.GetY();
			PointD x = new PointD(n, v);
			PointD nextPoint2 = new PointD(pointsX[nPoints - 3], pointsY[nPoints - 3]);
			PointD fp = ConnectionPoint(node, x, nextPoint2);
			PointD nextPoint = PointD.Zero;
			nextPoint.SetX(reverseOrientationFlag ? pointsX[nPoints - 3] : fp.GetX());
			nextPoint.SetY(reverseOrientationFlag ? fp.GetY() : pointsY[nPoints - 3]);
			Invalidate(nPoints - 3, nPoints - 1);
			pointsX[nPoints - 1] = q.GetX();
			pointsY[nPoints - 1] = q.GetY();
			pointsX[nPoints - 2] = fp.GetX();
			pointsY[nPoints - 2] = fp.GetY();
			Insert(nextPoint, nPoints - 2);
			Invalidate(nPoints - 4, nPoints - 1);
		}

		/// <summary>
		/// When the state is active and the first leg's x or y gap is within state.GetIndex()
		/// units, the state is switched off and true is returned. Later calls return false until
		/// the state is active again.
		/// </summary>
		private bool ForceConnectSource(ObservableState state)
		{
			int g = state.GetIndex();
			bool w = state.GetIsActive();
			bool t = w && (Math.Abs(pointsX[1] - pointsX[2]) <= g || Math.Abs(pointsY[1] - pointsY[2]) <= g);
			if (t)
				state.SetIsActive(false);
			return t;
		}

		private bool ForceConnectTarget(ObservableState state)
		{
			int g = state.GetIndex();
			bool w = state.GetIsActive();
			bool t = w && (Math.Abs(pointsX[nPoints - 2] - pointsX[nPoints - 3]) <= g || Math.Abs(pointsY[nPoints - 2] - pointsY[nPoints - 3]) <= g);
			if (t)
				state.SetIsActive(false);
			return t;
		}

		/// <summary>
		/// Slide on the polyline.
		/// </summary>
		/// <param name="dx">Slide x-offset.</param>
		/// <param name="dy">Slide y-offset.</param>
		private void Slide(double dx, double dy)
		{
			int i;
			Invalidate(0, nPoints - 1);
			for (i = 0; i < nPoints; i++)
			{
				pointsX[i] += dx;
				pointsY[i] += dy;
			}
			Invalidate(0, nPoints - 1);
			// The saved node boxes move with the path so later clamps still match the nodes, which
			// CanTranslate found moved by this same offset.
			sourcePointBoundsWestEnd += dx;
			sourcePointBoundsEastEnd += dx;
			sourcePointBoundsNorthEnd += dy;
			sourcePointBoundsSouthEnd += dy;
			targetPointBoundsWestEnd += dx;
			targetPointBoundsEastEnd += dx;
			targetPointBoundsNorthEnd += dy;
			targetPointBoundsSouthEnd += dy;
			// A translation leaves the length unchanged, so only the cached box is shifted.
			bounds.SetX(bounds.GetX() + dx);
			bounds.SetY(bounds.GetY() + dy);
		}

		public override PointD StartPoint()
		{
			// Returns the source border point, not the origin; EndPoint likewise returns the
			// target border point.
			return new PointD(pointsX[1], pointsY[1]);
		}

		public override PointD EndPoint()
		{
			return new PointD(pointsX[nPoints - 2], pointsY[nPoints - 2]);
		}

		public override RectangleD Bounds()
		{
			return bounds;
		}

		public override double Length()
		{
			return length;
		}

		public override double LengthTo(PointD v)
		{
			throw new InvalidOperationException("Not implemented yet");
		}

		/// <summary>
		/// Gets the regions to redraw.
		/// </summary>
		public BoundsList DirtyRegions
		{
			get {
				return dirtyRegions;
			}
		}

		private void Invalidate(int from, int to)
		{
			// Clamps the range to the array and queues one rectangle per segment, padded by one
			// unit on each side, so segment (0,0)-(10,0) gives (-1,-1,12,2). A single index queues
			// a 2x2 box around that point, and a range that ends before it starts queues nothing.
			from = Math.Max(0, from);
			to = Math.Min(nPoints - 1, to);
			if (from == to)
			{
				dirtyRegions.Add(new RectangleD(pointsX[from] - 1d, pointsY[from] - 1d, 2d, 2d));
				return;
			}
			for (int i = from; i < to; i++)
			{
				double minX = Math.Min(pointsX[i], pointsX[i + 1]);
				double maxX = Math.Max(pointsX[i], pointsX[i + 1]);
				double minY = Math.Min(pointsY[i], pointsY[i + 1]);
				double maxY = Math.Max(pointsY[i], pointsY[i + 1]);
				double width = maxX - minX;
				double height = maxY - minY;
				dirtyRegions.Add(new RectangleD(minX - 1d, minY - 1d, width + 2d, height + 2d));
			}
		}

		/// <summary>
		/// Adds segment lengths from point 1 until the total reaches k, then interpolates inside
		/// that segment. The last segment takes any k beyond the total and extrapolates past the
		/// end; a negative k extrapolates before the start. Example: lengths 10 and 5 with k = 12
		/// select the second segment with w = (12 - 10) / 5 = 0.4. With fewer than four points
		/// there is no segment, and the method throws.
		/// </summary>
		public override PointD PointAtLength(double k)
		{
			double W = 0.0;
			for (int i = 1; i < nPoints - 2; i++)
			{
				double dx = pointsX[i+1] - pointsX[i];
				double dy = pointsY[i+1] - pointsY[i];
				double len = Math.Sqrt(dx*dx + dy*dy);
				W += len;
				if (k <= W || i == nPoints - 3)
				{
					if (Math.Abs(len) > 1e-6)
					{
						double w = (k - (W - len)) / len;
						double x = pointsX[i] + w * dx;
						double y = pointsY[i] + w * dy;
						return new PointD(x, y);
					}
					else
					{
						return new PointD(pointsX[i], pointsY[i]);
					}
				}
			}
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Same walk as PointAtLength, but returns the unit direction of the segment found, or zero
		/// for a zero-length segment.
		/// </summary>
		public override PointD TangentAtLength(double k)
		{
			double W = 0.0;
			for (int i = 1; i < nPoints - 2; i++)
			{
				double dx = pointsX[i+1] - pointsX[i];
				double dy = pointsY[i+1] - pointsY[i];
				double len = Math.Sqrt(dx*dx + dy*dy);
				W += len;
				if (k <= W || i == nPoints - 3)
				{
					if (Math.Abs(len) > 1e-6)
					{
						dx = dx / len;
						dy = dy / len;
						return new PointD(dx, dy);
					}
					else
					{
						return PointD.Zero;
					}
				}
			}

			throw new InvalidOperationException();
		}

		/// <summary>
		/// Inserts v at index k, with 0 &lt;= k &lt;= nPoints, and moves later points up. When the
		/// arrays are full, new ones four slots longer than the old count are filled around k in
		/// one pass, so five full slots become nine.
		/// </summary>
		private void Insert(PointD v, int k)
		{
			int i;
			if (Math.Min(pointsX.Length, pointsY.Length) < nPoints + 1)
			{
				double[] arrX = new double[nPoints + 4];
				double[] arrY = new double[nPoints + 4];
				for (i = 0; i < k; i++)
				{
					arrX[i] = pointsX[i];
					arrY[i] = pointsY[i];
				}
				arrX[k] = v.GetX();
				arrY[k] = v.GetY();
				for (i = k; i < nPoints; i++)
				{
					arrX[i + 1] = pointsX[i];
					arrY[i + 1] = pointsY[i];
				}
				pointsX = arrX;
				pointsY = arrY;
				nPoints++;
			}
			else
			{
				for (i = nPoints; i > k; i--)
				{
					pointsX[i] = pointsX[i - 1];
					pointsY[i] = pointsY[i - 1];
				}
				pointsX[k] = v.GetX();
				pointsY[k] = v.GetY();
				nPoints++;
			}
		}

		/// <summary>
		/// Moves later points down over index k; the arrays keep their size. An index outside
		/// 0..nPoints-1 throws.
		/// </summary>
		private void Remove(int k)
		{
			if (k >= 0 && k < nPoints)
			{
				for (int i = k; i < nPoints - 1; i++)
				{
					pointsX[i] = pointsX[i + 1];
					pointsY[i] = pointsY[i + 1];
				}
				nPoints--;
			}
			else
				throw new System.InvalidOperationException();
		}

		/// <summary>
		/// Signed cross product of (v minus point k) with segment k, scaled by the segment's
		/// length. SegmentDragHandle compares only its sign, as a test of which side of the
		/// segment's line v lies on.
		/// </summary>
		private double Dist(PointD v, int k)
		{
			return (( v.GetX() - pointsX[k])*(pointsY[k + 1] - pointsY[k]) - (v.GetY() - pointsY[k])*(pointsX[k + 1] - pointsX[k]));
		}

		/// <summary>
		/// Projects v onto the infinite line through segment k with a unit direction and dot
		/// product. The result may lie beyond either end: segment (0,0)-(10,0) and v = (15,3) give
		/// (15,0).
		/// </summary>
		private PointD NearestPoint(PointD v, int k)
		{
			double r, vx, vy, v1x, v1y, p1x, p1y, kof;
			vx = pointsX[k+1] - pointsX[k];
			vy = pointsY[k+1] - pointsY[k];
			r = Math.Sqrt(vx*vx + vy*vy);
			v1x = vx / r;
			v1y = vy / r;

			p1x = v1x * (v.GetX() - pointsX[k]);
			p1y = v1y * (v.GetY() - pointsY[k]);
			kof = p1x + p1y;

			return new PointD(pointsX[k] + kof * v1x, pointsY[k] + kof * v1y);
		}

		/// <summary>
		/// Same projection clamped to the segment, so v = (15,3) on (0,0)-(10,0) gives (10,0).
		/// </summary>
		private PointD NearestPointOnSegment(PointD v, int k)
		{
			double r, vx, vy, v1x, v1y, p1x, p1y, kof;
			vx = pointsX[k+1] - pointsX[k];
			vy = pointsY[k+1] - pointsY[k];
			r = Math.Sqrt(vx*vx + vy*vy);
			v1x = vx / r;
			v1y = vy / r;

			p1x = v1x * (v.GetX() - pointsX[k]);
			p1y = v1y * (v.GetY() - pointsY[k]);
			kof = p1x + p1y;
			kof = Math.Max(0.0, Math.Min(r, kof));

			return new PointD(pointsX[k] + kof * v1x, pointsY[k] + kof * v1y);
		}

		/// <summary>
		/// True when v projects within segment k, with 1e-6 slack, and lies at most d2 from its
		/// line. Example: segment (0,0)-(10,0), v = (5,2) and d2 = 3 give kof = 5 and a squared
		/// offset of 4 &lt;= 9.
		/// </summary>
		private bool IsNear(PointD v, double d2, int k)
		{
			double r, vx, vy, v1x, v1y, kof, p2x, p2y;
			vx = pointsX[k+1] - pointsX[k];
			vy = pointsY[k+1] - pointsY[k];
			r = Math.Sqrt(vx*vx + vy*vy);
			v1x = vx / r;
			v1y = vy / r;

			kof = v1x * (v.GetX() - pointsX[k]) + v1y * (v.GetY() - pointsY[k]);
			if (-1e-6 <= kof && kof <= r + 1e-6)
			{
				p2x = v.GetX() - (pointsX[k] + kof * v1x);
				p2y = v.GetY() - (pointsY[k] + kof * v1y);
				if ((p2x*p2x + p2y*p2y) <= (d2 * d2) + 1e-6)
					return true;
			}
			return false;
		}

		public override bool IsPointOn(PointD v, double distance)
		{
			// Tests only the measured segments, so the stubs from the origins to the border points
			// cannot be hit.
			for (int i = 1; i < nPoints - 2; i++)
			{
				if (IsNear(v, distance, i))
					return true;
			}
			return false;
		}

		public IContextProvider GetEditor()
		{
			return editor;
		}

		/// <summary>
		/// Inner vertices 4 to nPoints-5 are checked first and get a SegmentDragHandle; that range
		/// keeps the handle's neighbours index-2 and index+2 inside the measured part. Next, a
		/// vertical segment near v gets a HorizontalHandle and a horizontal one a VerticalHandle. A
		/// diagonal segment or a miss gives a NullHandle.
		/// </summary>
		public new INotifyHandle IsNearStart(PointD v, double distance)
		{
			for (int i = 4; i < nPoints - 4; i++)
			{
				double dx = pointsX[i] - v.GetX();
				double dy = pointsY[i] - v.GetY();
				if (dx * dx + dy * dy < distance * distance + 1e-6)
					return new SegmentDragHandle(this, i);
			}
			for (int i = 1; i < nPoints - 2; i++)
			{
				if (IsNear(v, distance, i))
				{
					double dx = pointsX[i + 1] - pointsX[i];
					double dy = pointsY[i + 1] - pointsY[i];
					if (Math.Abs(dx) <= 1e-6)
						return new HorizontalHandle(this, i);
					if (Math.Abs(dy) <= 1e-6)
						return new VerticalHandle(this, i);
				}
			}
			return new NullHandle(this);
		}

		/// <summary>
		/// Puts a pair of coincident points on each end's first leg, offset = 7 * index from the
		/// border point, when the leg is at least about 2.1 times that long. Example: index 2 and
		/// source leg (0,0)-(40,0) give offset 14, and 40 &gt;= 29.4, so two points (14,0) go in at
		/// index 2. With index 0 the pair sits on the border point.
		/// </summary>
		private void OffsetEnds(int index)
		{
			if (nPoints >= 4)
			{
				double sx = pointsX[2] - pointsX[1];
				double sy = pointsY[2] - pointsY[1];
				double tx = pointsX[nPoints - 3] - pointsX[nPoints - 2];
				double ty = pointsY[nPoints - 3] - pointsY[nPoints - 2];
				double sourceLen = Math.Sqrt(sx * sx + sy * sy);
				double targetLen = Math.Sqrt(tx * tx + ty * ty);
				double offset = EndOffsetStep * index;
				if (sourceLen >= 2.0999999046325684 * offset && sourceLen > 1e-6)
				{
					double x = pointsX[1] + offset * sx / sourceLen;
					double y = pointsY[1] + offset * sy / sourceLen;
					PointD point = new PointD(x, y);
					Insert(point, 2);
					Insert(point, 2);
				}
				// Inserting twice at nPoints-2 puts both new points just before the target border
				// point, because nPoints grows by one between the calls.
				if (targetLen >= 2.0999999046325684 * offset && targetLen > 1e-6)
				{
					double x = pointsX[nPoints - 2] + offset * tx / targetLen;
					double y = pointsY[nPoints - 2] + offset * ty / targetLen;
					PointD point = new PointD(x, y);
					Insert(point, nPoints - 2);
					Insert(point, nPoints - 2);
				}
			}
		}

		private static bool Between(double x0, double x, double x1)
		{
			// Inclusive range test that accepts the two bounds in either order.
			return ((x0 <= x) && (x <= x1)) || ((x0 >= x) && (x >= x1));
		}

		/// <summary>
		/// While more than four points remain, a vertex next to the border point that lies inside
		/// the saved node box is absorbed: the border point moves onto it and the vertex is
		/// removed. After that, if the leg from the border point crosses the box edge at a
		/// different point within the leg, the border point moves to that crossing.
		/// </summary>
		private void TrimEnd(bool atSource)
		{
			RectangleD rect = atSource
				? new RectangleD(sourcePointBoundsWestEnd, sourcePointBoundsNorthEnd, sourcePointBoundsEastEnd - sourcePointBoundsWestEnd, sourcePointBoundsSouthEnd - sourcePointBoundsNorthEnd)
				: new RectangleD(targetPointBoundsWestEnd, targetPointBoundsNorthEnd, targetPointBoundsEastEnd - targetPointBoundsWestEnd, targetPointBoundsSouthEnd - targetPointBoundsNorthEnd);
			while (nPoints > 4)
			{
				double x = pointsX[atSource ? 2 : nPoints - 3];
				double y = pointsY[atSource ? 2 : nPoints - 3];
				if (!(rect.GetLeft() - 1e-6 <= x && x <= rect.GetRight() + 1e-6 && rect.GetTop() - 1e-6 <= y && y <= rect.GetBottom() + 1e-6))
					break;
				pointsX[atSource ? 1 : nPoints - 2] = x;
				pointsY[atSource ? 1 : nPoints - 2] = y;
				Remove(atSource ? 2 : nPoints - 3);
			}
			if (nPoints > 3)
			{
				PointD first = atSource ? new PointD(pointsX[1], pointsY[1]) : new PointD(pointsX[nPoints - 2], pointsY[nPoints - 2]);
				PointD second = atSource ? new PointD(pointsX[2], pointsY[2]) : new PointD(pointsX[nPoints - 3], pointsY[nPoints - 3]);
				PointD direction = new PointD(second.GetX() - first.GetX(), second.GetY() - first.GetY());
				double minX = Math.Min(first.GetX(), second.GetX());
				double maxX = Math.Max(first.GetX(), second.GetX());
				double minY = Math.Min(first.GetY(), second.GetY());
				double maxY = Math.Max(first.GetY(), second.GetY());
				PointD point = PointD.Zero;
				// The ray starts at the border point and follows its leg. The hit must differ from
				// the border point and lie within the leg's box, so a crossing beyond the next
				// vertex is ignored.
				if (Intersect(rect, first, direction, ref point)
					&& (Math.Abs(point.GetX() - first.GetX()) > 1e-6 || Math.Abs(point.GetY() - first.GetY()) > 1e-6)
					&& minX - 1e-6 <= point.GetX() && point.GetX() <= maxX + 1e-6
					&& minY - 1e-6 <= point.GetY() && point.GetY() <= maxY + 1e-6)
				{
					pointsX[atSource ? 1 : nPoints - 2] = point.GetX();
					pointsY[atSource ? 1 : nPoints - 2] = point.GetY();
				}
			}
		}

		/// <summary>
		/// Removes points that are collinear with the last kept point and the next point,
		/// compacting in place. The range is clamped to 2..nPoints-2, so the border points and
		/// origins stay. Example: border point (0,0), then (5,0), (10,0), (10,5): (5,0) lies on the
		/// line from (0,0) to (10,0) and is dropped, while (10,0) is kept.
		/// </summary>
		private void Simplify(int from, int to)
		{
			from = Math.Max(2, from);
			to = Math.Min(nPoints - 2, to);
			if (from <= to)
			{
				// n is the index of the last kept point, and each kept point is copied down to
				// n+1.
				int n = from - 1;
				for (int i = n + 1; i < to; i++)
				{
					if (1e-6 < Math.Abs((pointsX[i] - pointsX[n]) * (pointsY[i + 1] - pointsY[n]) - (pointsX[i + 1] - pointsX[n]) * (pointsY[i] - pointsY[n])))
					{
						if (n < i - 1)
						{
							pointsX[n + 1] = pointsX[i];
							pointsY[n + 1] = pointsY[i];
						}
						n++;
					}
					else if (!((pointsX[n] == pointsX[i] || pointsX[i] == pointsX[i + 1]) && (pointsY[n] == pointsY[i] || pointsY[i] == pointsY[i + 1]))
						&& Between(pointsX[n], pointsX[i + 1], pointsX[i])
						&& Between(pointsY[n], pointsY[i + 1], pointsY[i]))
					{
						Invalidate(i, i + 1);
					}
				}
				// If anything was dropped, the tail from `to` onward, including the target border
				// point and origin, moves down and the count shrinks.
				if (n != to - 1)
				{
					for (int i = to; i < nPoints; i++)
					{
						pointsX[n + 1] = pointsX[i];
						pointsY[n + 1] = pointsY[i];
						n++;
					}
					nPoints = n + 1;
				}
			}
		}

		/// <summary>
		/// Simplify clamps the range itself, so these helpers can pass loose bounds.
		/// </summary>
		private void SimplifyAll()
		{
			Simplify(0, nPoints - 1);
		}

		private void SimplifyTo(int to)
		{
			Simplify(0, to);
		}

		private void SimplifyFrom(int from)
		{
			Simplify(from, nPoints - 1);
		}

		public void Normalize()
		{
			// Trimming runs before Simplify, so points that the trim leaves collinear are also
			// removed. Bounds and length are refreshed last because both steps move points.
			TrimEnd(true);
			TrimEnd(false);
			SimplifyAll();
			UpdateBounds();
			UpdateLength();
		}

		/// <summary>
		/// Returns the smallest x greater than v among all points, or v itself
		/// when none is greater.
		/// </summary>
		public double NearestXAbove(double v)
		{
			double result = v;
			for (int i = 0; i < nPoints; i++)
			{
				if (pointsX[i] > v)
					result = (result > v) ? Math.Min(result, pointsX[i]) : pointsX[i];
			}
			return result;
		}

		public double NearestYAbove(double v)
		{
			double result = v;
			for (int i = 0; i < nPoints; i++)
			{
				if (pointsY[i] > v)
					result = (result > v) ? Math.Min(result, pointsY[i]) : pointsY[i];
			}
			return result;
		}

		/// <summary>
		/// Largest x below v among all points, origins included, or v when none is smaller.
		/// Example: x values 3, 8 and 12 with v = 10 give 8.
		/// </summary>
		public double NearestXBelow(double v)
		{
			double result = v;
			for (int i = 0; i < nPoints; i++)
			{
				if (pointsX[i] < v)
					result = (result < v) ? Math.Max(result, pointsX[i]) : pointsX[i];
			}
			return result;
		}

		public double NearestYBelow(double v)
		{
			double result = v;
			for (int i = 0; i < nPoints; i++)
			{
				if (pointsY[i] < v)
					result = (result < v) ? Math.Max(result, pointsY[i]) : pointsY[i];
			}
			return result;
		}

		/// <summary>
		/// Sums the measured segments from point max(1,k) up to point min(nPoints-2,n), so k = 0
		/// starts at the source border point. Example: segment lengths 10, 5 and 7 with n = 3 give
		/// 15.
		/// </summary>
		private double GetLength(int k, int n)
		{
			double W = 0.0;
			k = Math.Max(1, k);
			n = Math.Min(nPoints - 2, n);

			for (int i = k; i < n; i++)
			{
				double dx = pointsX[i+1] - pointsX[i];
				double dy = pointsY[i+1] - pointsY[i];
				double len = Math.Sqrt(dx*dx + dy*dy);
				W += len;
			}

			return W;
		}

		private void UpdateLength()
		{
			length = 0.0;
			// Only segments between the two border points count, which leaves out the stubs to the
			// origins.
			for (int i = 1; i < nPoints - 2; i++)
			{
				double dx = pointsX[i+1] - pointsX[i];
				double dy = pointsY[i+1] - pointsY[i];
				double len = Math.Sqrt(dx*dx + dy*dy);
				length += len;
			}
		}

		/// <summary>
		/// Updates the bounds of rectangular border.
		/// </summary>
		private void UpdateBounds()
		{
			double minX = 0.0;
			double maxX = 0.0;
			double minY = 0.0;
			double maxY = 0.0;
			// Covers indices 0 to nPoints-2 and pads the box by one unit on each side. With no
			// points the box is (-1,-1,2,2).
			for (int i = 0; i < nPoints - 1; i++)
			{
				if (i == 0)
				{
					minX = pointsX[i];
					maxX = pointsX[i];
					minY = pointsY[i];
					maxY = pointsY[i];
				}
				else
				{
					double v;
					v = pointsX[i];
					minX = Math.Min(minX, v);
					maxX = Math.Max(maxX, v);
					v = pointsY[i];
					minY = Math.Min(minY, v);
					maxY = Math.Max(maxY, v);
				}
			}
			bounds.SetX(minX - 1.0);
			bounds.SetY(minY - 1.0);
			bounds.SetWidth(maxX - minX + 2.0);
			bounds.SetHeight(maxY - minY + 2.0);
		}

		public SegmentCollection GetSegments()
		{
			return new SegmentCollection(this);
		}

		public VertexCollection GetVertices()
		{
			return new VertexCollection(this);
		}

		/// <summary>
		/// The segments of the path.
		/// </summary>
		public struct SegmentCollection : IEnumerable
		{
			private EditablePolyline l;
			internal SegmentCollection(EditablePolyline l)
			{
				this.l = l;
			}

			/// <summary>
			/// Returns record count.
			/// </summary>
			public int Count
			{
				get {
					// Origins and border stubs are excluded, so n points give n-3 measured
					// segments.
					return Math.Max(0, l.nPoints - 3);
				}
			}

			/// <summary>
			/// Get the specified segment.
			/// </summary>
			public LineSegment GetSegment(int k)
			{
				// Index k maps to the segment from point k+1 to point k+2, so 0 is the first
				// measured segment.
				PointD nextPoint = new PointD(l.pointsX[k + 1], l.pointsY[k + 1]);
				PointD vnext = new PointD(l.pointsX[k + 2], l.pointsY[k + 2]);
				return new LineSegment(nextPoint, vnext);
			}

			/// <summary>
			/// Returns an enumerator that iterates through the segment collection.
			/// </summary>
			public SegmentEnumerator GetEnumerator()
			{
				return new SegmentEnumerator(l);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return new SegmentEnumerator(l);
			}
		}

		/// <summary>
		/// The vertices of the path.
		/// </summary>
		public struct VertexCollection : IEnumerable
		{
			private EditablePolyline l;
			internal VertexCollection(EditablePolyline l)
			{
				this.l = l;
			}

			public int Count
			{
				get {
					return l.nPoints;
				}
			}

			public Anchor GetVertex(int k)
			{
				double X = l.pointsX[k], Y = l.pointsY[k];
				// Sorts vertices into four groups: the source origin and border point (k <= 1),
				// the target pair (k >= nPoints-2), the inner vertices that IsNearStart can drag
				// (4 to nPoints-5), and the rest.
				NotifyLevel cKind = (k <= 1 ? NotifyLevel.Off : k >= (l.nPoints - 2) ? NotifyLevel.off : ((k >= 4 && k < (l.nPoints - 4)) ? NotifyLevel.Info : NotifyLevel.info));
				return new Anchor(X, Y, cKind);
			}

			public VertexEnumerator GetEnumerator()
			{
				return new VertexEnumerator(l);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return new VertexEnumerator(l);
			}
		}

		/// <summary>
		/// Represents an enumerator of the segments.
		/// </summary>
		public struct SegmentEnumerator : IEnumerator
		{
			private EditablePolyline l;
			private int i;
			internal SegmentEnumerator(EditablePolyline l)
			{
				this.l = l;
				// Starts at 0 so the first MoveNext lands on segment 1-2. It reads the owner's
				// arrays on each access, so edits made during enumeration show up.
				i = 0;
			}

			/// <summary>
			/// Returns to the position before the first segment.
			/// </summary>
			public void Reset()
			{
				i = 0;
			}

			/// <summary>
			/// Advances the enumerator to the next element of the collection.
			/// </summary>
			public bool MoveNext()
			{
				// Stops when i reaches nPoints-2, which matches SegmentCollection.Count.
				return ++i < l.nPoints - 2;
			}

			/// <summary>
			/// Gets the current segment.
			/// </summary>
			public LineSegment CurrentSegment
			{
				get {
					PointD nextPoint = new PointD(l.pointsX[i], l.pointsY[i]);
					PointD vnext = new PointD(l.pointsX[i + 1], l.pointsY[i + 1]);
					return new LineSegment(nextPoint, vnext);
				}
			}

			object IEnumerator.Current
			{
				get {
					return CurrentSegment;
				}
			}
		}

		/// <summary>
		/// Represents an enumerator of the collection of graphical control points.
		/// </summary>
		public struct VertexEnumerator : IEnumerator
		{
			private EditablePolyline l;
			private int i;
			internal VertexEnumerator(EditablePolyline l)
			{
				this.l = l;
				// Starts before point 0; unlike the segments, the vertices include both origins.
				i = -1;
			}

			/// <summary>
			/// Returns to the position before the first point.
			/// </summary>
			public void Reset()
			{
				i = -1;
			}

			/// <summary>
			/// Advances the enumerator to the next element of the collection.
			/// </summary>
			public bool MoveNext()
			{
				return ++i < l.nPoints;
			}

			/// <summary>
			/// Gets the graphical control point in collection.
			/// </summary>
			public Anchor CurrentVertex
			{
				get {
					double X = l.pointsX[i], Y = l.pointsY[i];
					NotifyLevel cKind = (i <= 1 ? NotifyLevel.Off : i >= (l.nPoints - 2) ? NotifyLevel.off : ((i >= 4 && i < (l.nPoints - 4)) ? NotifyLevel.Info : NotifyLevel.info));
					return new Anchor(X, Y, cKind);
				}
			}

			object IEnumerator.Current
			{
				get {
					return CurrentVertex;
				}
			}
		}

		private struct NullHandle : INotifyHandle
		{
			private EditablePolyline owner;
			internal NullHandle(EditablePolyline owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// A press that hit no handle gives drags that change nothing.
			/// </summary>
			public void Notify(PointD point)
			{
			}

			public BoundsList Handle
			{
				get {
					return owner.dirtyRegions;
				}
			}

			public NotifyPriority Dispatcher
			{
				get {
					return NotifyPriority.Low;
				}
			}
		}

		private struct HorizontalHandle : INotifyHandle
		{
			private EditablePolyline owner;
			private int index;
			internal HorizontalHandle(EditablePolyline owner, int index)
			{
				this.owner = owner;
				this.index = index;
			}

			/// <summary>
			/// Moves a vertical segment sideways by giving both its points the pointer's x. A
			/// segment starting at the source border point is kept within the source box's x range,
			/// and one ending at the target border point within the target box's. Example: source
			/// box x 0..40 and pointer x 55 give x = 40.
			/// </summary>
			public void Notify(PointD point)
			{
				double x = point.GetX();
				if (index <= 1)
					x = Math.Max(owner.sourcePointBoundsWestEnd, Math.Min(owner.sourcePointBoundsEastEnd, x));
				else if (index >= owner.nPoints - 3)
					x = Math.Max(owner.targetPointBoundsWestEnd, Math.Min(owner.targetPointBoundsEastEnd, x));
				if (x != owner.pointsX[index])
				{
					// The neighbouring segments are invalidated as well, since both of them
					// stretch when this segment moves.
					int from = Math.Max(0, index - 1);
					int to = Math.Min(owner.nPoints - 1, index + 2);
					owner.Invalidate(from, to);
					owner.pointsX[index] = x;
					owner.pointsX[index + 1] = x;
					owner.UpdateBounds();
					owner.UpdateLength();
					owner.Invalidate(from, to);
				}
			}

			public BoundsList Handle
			{
				get {
					return owner.dirtyRegions;
				}
			}

			public NotifyPriority Dispatcher
			{
				get {
					return NotifyPriority.low;
				}
			}
		}

		private struct VerticalHandle : INotifyHandle
		{
			private EditablePolyline owner;
			private int index;
			internal VerticalHandle(EditablePolyline owner, int index)
			{
				this.owner = owner;
				this.index = index;
			}

			/// <summary>
			/// Same as HorizontalHandle but on y, for horizontal segments, clamped to the saved
			/// boxes' y ranges.
			/// </summary>
			public void Notify(PointD point)
			{
				double y = point.GetY();
				if (index <= 1)
					y = Math.Max(owner.sourcePointBoundsNorthEnd, Math.Min(owner.sourcePointBoundsSouthEnd, y));
				else if (index >= owner.nPoints - 3)
					y = Math.Max(owner.targetPointBoundsNorthEnd, Math.Min(owner.targetPointBoundsSouthEnd, y));
				if (y != owner.pointsY[index])
				{
					int from = Math.Max(0, index - 1);
					int to = Math.Min(owner.nPoints - 1, index + 2);
					owner.Invalidate(from, to);
					owner.pointsY[index] = y;
					owner.pointsY[index + 1] = y;
					owner.UpdateBounds();
					owner.UpdateLength();
					owner.Invalidate(from, to);
				}
			}

			public BoundsList Handle
			{
				get {
					return owner.dirtyRegions;
				}
			}

			public NotifyPriority Dispatcher
			{
				get {
					return NotifyPriority.Normal;
				}
			}
		}

		private struct SegmentDragHandle : INotifyHandle
		{
			private EditablePolyline owner;
			private int index;
			private int xStep;
			private int yStep;
			private PointD origin;
			internal SegmentDragHandle(EditablePolyline owner, int index)
			{
				this.owner = owner;
				this.index = index;
				// If the segment after the vertex is vertical, the next point follows in x and the
				// previous point in y; otherwise the previous point follows in x and the next in
				// y. Either way both adjacent segments stay axis-aligned while the vertex moves.
				bool vertical = Math.Abs(owner.pointsX[index] - owner.pointsX[index + 1]) < 1e-6;
				xStep = vertical ? 1 : -1;
				yStep = vertical ? -1 : 1;
				origin = new PointD(owner.pointsX[index], owner.pointsY[index]);
			}

			public void Notify(PointD point)
			{
				// prev is segment index-2..index-1 and next is index+1..index+2. If the pointer
				// has crossed the lines of both segments, compared with the vertex's start
				// position, it is pulled back by projecting onto prev's line and then onto next's.
				int prev = index - 2;
				int next = index + 1;
				bool free = xStep * yStep != -1
					|| !(owner.Dist(point, prev) * owner.Dist(origin, prev) < 0d)
					|| !(owner.Dist(point, next) * owner.Dist(origin, next) < 0d);
				if (!free)
					point = owner.NearestPoint(owner.NearestPoint(point, prev), next);
				double dx = point.GetX() - owner.pointsX[index];
				double dy = point.GetY() - owner.pointsY[index];
				if (dx != 0d || dy != 0d)
				{
					// The range of two segments on each side covers every point the drag can move.
					owner.Invalidate(index - 2, index + 2);
					owner.pointsX[index] += dx;
					owner.pointsY[index] += dy;
					if (xStep != 0)
						owner.pointsX[index + xStep] += dx;
					if (yStep != 0)
						owner.pointsY[index + yStep] += dy;
					owner.UpdateBounds();
					owner.UpdateLength();
					owner.Invalidate(index - 2, index + 2);
				}
			}

			public BoundsList Handle
			{
				get {
					return owner.dirtyRegions;
				}
			}

			public NotifyPriority Dispatcher
			{
				get {
					return NotifyPriority.normal;
				}
			}
		}

		/// <summary>
		/// Holds what PathEditor.Restore needs after the points change: position, tolerance, mode,
		/// arc length from the source border point, and the path length at capture time.
		/// </summary>
		private struct EditSnapshot
		{
			private PathEditor editor;
			private PointD point;
			private double tolerance;
			private NotifyKind mode;
			private double arcLength;
			private double totalLength;
			internal EditSnapshot(PathEditor editor)
			{
				this.editor = editor;
				point = editor.GetPoint();
				tolerance = editor.Tolerance();
				mode = editor.GetMode();
				arcLength = editor.GetArcLength();
				totalLength = editor.GetTotalLength();
			}

			public double Distance
			{
				get {
					return tolerance;
				}
			}

			public NotifyKind Direction
			{
				get {
					return mode;
				}
			}

			public PointD Point
			{
				get {
					return point;
				}
			}

			public double PrevLength
			{
				get {
					return arcLength;
				}
			}

			public double NextLength
			{
				get {
					return totalLength;
				}
			}

			/// <summary>
			/// Replaces the position and arc length with the middle of the segment that holds the
			/// path's halfway point.
			/// </summary>
			public void Refresh()
			{
				point = editor.GetMidPoint();
				arcLength = editor.GetMidArcLength();
			}
		}

		/// <summary>
		/// Tracks one position on the path as a segment index plus a fraction along that segment,
		/// so the position follows that segment's points when they move. As the drag handle, Notify
		/// moves the position or the path according to mode.
		/// </summary>
		private class PathEditor : IContextProvider, INotifyHandle
		{
			private EditablePolyline owner;
			private double tolerance;
			private NotifyKind mode;
			private int segment;
			private double fraction;

			internal PathEditor(EditablePolyline owner)
			{
				this.owner = owner;
				tolerance = 0d;
				mode = NotifyKind.Plain;
				segment = 1;
				fraction = 0.5;
			}

			/// <summary>
			/// When set, TrySegment and the axis shifts extend their shift to the source end;
			/// MovesEnd does the same toward the target end.
			/// </summary>
			private bool MovesStart
			{
				get {
					return mode == NotifyKind.Rich;
				}
			}

			private bool MovesEnd
			{
				get {
					return mode == NotifyKind.rich;
				}
			}

			public NotifyKind GetMode()
			{
				return mode;
			}

			public void SetMode(NotifyKind value)
			{
				mode = value;
			}

			public BoundsList Handle
			{
				get {
					return owner.dirtyRegions;
				}
			}

			public NotifyPriority Dispatcher
			{
				get {
					return NotifyPriority.normal;
				}
			}

			public double Tolerance()
			{
				return tolerance;
			}

			public void SetTolerance(double value)
			{
				tolerance = value;
			}

			public PointD GetPoint()
			{
				if (owner.nPoints > 0)
				{
					// segment is clamped to 0..nPoints-2 so that k+1 is a valid index. Example:
					// segment (0,0)-(10,0) with fraction 0.3 gives (3,0).
					int k = Math.Max(0, Math.Min(owner.nPoints - 2, segment));
					double x0 = owner.pointsX[k];
					double x1 = owner.pointsX[k + 1];
					double y0 = owner.pointsY[k];
					double y1 = owner.pointsY[k + 1];
					double x = (1d - fraction) * x0 + fraction * x1;
					double y = (1d - fraction) * y0 + fraction * y1;
					return new PointD(x, y);
				}
				return PointD.Zero;
			}

			public void MoveTo(PointD point)
			{
				// With no measured segment, FindSegment returns -1 and the position stays
				// unchanged.
				int k = FindSegment(point);
				if (k > 0)
				{
					PointD nearest = owner.NearestPointOnSegment(point, k);
					SetPosition(nearest, k);
				}
			}

			/// <summary>
			/// Returns the middle of the segment holding the halfway point, not the halfway point
			/// itself. Example: segments of 10 and 30 put the halfway point at 20, on the second
			/// segment, so the point 25 along the path is returned.
			/// </summary>
			public PointD GetMidPoint()
			{
				double total = owner.Length();
				if (total > 0d)
				{
					PointD middle = owner.PointAtLength(total / 2d);
					int k = FindSegment(middle);
					double x = (owner.pointsX[k] + owner.pointsX[k + 1]) / 2d;
					double y = (owner.pointsY[k] + owner.pointsY[k + 1]) / 2d;
					return new PointD(x, y);
				}
				return PointD.Zero;
			}

			/// <summary>
			/// Arc length from the source border point: the segments before the current one plus
			/// the distance into it.
			/// </summary>
			public double GetArcLength()
			{
				if (owner.nPoints > 0)
				{
					int k = Math.Max(0, Math.Min(owner.nPoints - 2, segment));
					double x0 = owner.pointsX[k];
					double x1 = owner.pointsX[k + 1];
					double y0 = owner.pointsY[k];
					double y1 = owner.pointsY[k + 1];
					double x = (1d - fraction) * x0 + fraction * x1;
					double y = (1d - fraction) * y0 + fraction * y1;
					double dx = x - x0;
					double dy = y - y0;
					double d = Math.Sqrt(dx * dx + dy * dy);
					return owner.GetLength(0, k) + d;
				}
				return 0d;
			}

			/// <summary>
			/// Arc length of the point GetMidPoint returns, for example 25 for segments of 10 and
			/// 30.
			/// </summary>
			public double GetMidArcLength()
			{
				double total = owner.Length();
				if (total > 0d)
				{
					PointD middle = owner.PointAtLength(total / 2d);
					int k = FindSegment(middle);
					double x = (owner.pointsX[k] + owner.pointsX[k + 1]) / 2d;
					double y = (owner.pointsY[k] + owner.pointsY[k + 1]) / 2d;
					double dx = x - owner.pointsX[k];
					double dy = y - owner.pointsY[k];
					double d = Math.Sqrt(dx * dx + dy * dy);
					return owner.GetLength(0, k) + d;
				}
				return 0d;
			}

			public double GetTotalLength()
			{
				return owner.Length();
			}

			public PointD GetTangent()
			{
				if (owner.nPoints > 0)
				{
					int k = Math.Max(0, Math.Min(owner.nPoints - 2, segment));
					double dx = owner.pointsX[k + 1] - owner.pointsX[k];
					double dy = owner.pointsY[k + 1] - owner.pointsY[k];
					double len = Math.Sqrt(dx * dx + dy * dy);
					if (!(len > 1e-6))
						return PointD.Zero;
					return new PointD(dx / len, dy / len);
				}
				return PointD.Zero;
			}

			/// <summary>
			/// The tangent turned a quarter turn: (tx, ty) becomes (-ty, tx).
			/// </summary>
			public PointD GetNormal()
			{
				PointD tangent = GetTangent();
				return new PointD(-tangent.GetY(), tangent.GetX());
			}

			public EditSnapshot Capture()
			{
				return new EditSnapshot(this);
			}

			/// <summary>
			/// Reapplies tolerance and mode, then snaps to the saved point. If the snap lands
			/// elsewhere and the saved length was positive, the saved arc length is scaled to the
			/// new length instead, so 30 of 100 becomes 45 when the path is now 150.
			/// </summary>
			public void Restore(EditSnapshot snapshot)
			{
				SetTolerance(snapshot.Distance);
				SetMode(snapshot.Direction);
				MoveTo(snapshot.Point);
				if (GetPoint() != snapshot.Point && snapshot.NextLength > 0d)
				{
					double arcLength = snapshot.PrevLength * GetTotalLength() / snapshot.NextLength;
					MoveTo(owner.PointAtLength(arcLength));
				}
			}

			/// <summary>
			/// Nearest measured segment by squared distance to its clamped projection. On a tie,
			/// for example at a shared vertex, the segment closer in index to the current one wins.
			/// Returns -1 when there is no measured segment.
			/// </summary>
			private int FindSegment(PointD point)
			{
				int found = 0;
				double distance = 0d;
				for (int i = 1; i < owner.nPoints - 2; i++)
				{
					PointD nearest = owner.NearestPointOnSegment(point, i);
					double d = (point.GetX() - nearest.GetX()) * (point.GetX() - nearest.GetX()) + (point.GetY() - nearest.GetY()) * (point.GetY() - nearest.GetY());
					if ((found == 0) || (d < distance) || ((d == distance) && (Math.Abs(i - segment) < Math.Abs(found - segment))))
					{
						distance = d;
						found = i;
					}
				}
				if (found != 0)
					return found;
				return -1;
			}

			public void Notify(PointD point)
			{
				switch (mode)
				{
				case NotifyKind.plain:
					SlideTo(point);
					break;
				case NotifyKind.Urgent:
					DragAll(point);
					break;
				case NotifyKind.Rich:
					DragStart(point);
					break;
				case NotifyKind.rich:
					DragEnd(point);
					break;
				}
				// Each branch may move points, so bounds and length are refreshed after any mode,
				// including one that no case matches.
				owner.UpdateBounds();
				owner.UpdateLength();
			}

			/// <summary>
			/// Snaps to the target first, then steps while the squared gap exceeds 1e-6. Each pass
			/// tries the current segment, then the neighbour across the vertex the position sits
			/// on. If the position is not within tolerance of a vertex, it next shifts a horizontal
			/// or vertical run of points. The loop ends when no step applies.
			/// </summary>
			private void SlideTo(PointD target)
			{
				MoveTo(target);
				PointD current = GetPoint();
				double distance = DistanceSquared(current, target);
				while (distance > 1e-6)
				{
					bool free = !IsNearVertex;
					bool moved = TryCurrentSegment(current, target, ref distance);
					if (!moved)
						moved = TryPreviousSegment(current, target, ref distance);
					if (!moved)
						moved = TryNextSegment(current, target, ref distance);
					if (!moved && free)
						moved = TryShiftVertically(current, target, ref distance);
					if (!moved && free)
						moved = TryShiftHorizontally(current, target, ref distance);
					if (!moved)
						break;
					current = GetPoint();
				}
			}

			/// <summary>
			/// Moves every point, origins included, by the gap between the target and the current
			/// position, so the position lands on the target.
			/// </summary>
			private void DragAll(PointD target)
			{
				PointD current = GetPoint();
				if (target != current)
				{
					double dx = target.GetX() - current.GetX();
					double dy = target.GetY() - current.GetY();
					int from = 0;
					int to = owner.nPoints - 1;
					owner.Invalidate(from, to);
					for (int i = from; i <= to; i++)
					{
						owner.pointsX[i] += dx;
						owner.pointsY[i] += dy;
					}
					owner.Invalidate(from, to);
				}
			}

			/// <summary>
			/// Moves points 0 to segment+1 by the drag offset and rebuilds point segment+2 as an
			/// elbow to the unmoved point segment+3. Copies of point segment+1 are inserted first
			/// until segment+3 is at most the target border point. SimplifyFrom then removes points
			/// the move left collinear.
			/// </summary>
			private void DragStart(PointD target)
			{
				PointD current = GetPoint();
				if (target != current)
				{
					double dx = target.GetX() - current.GetX();
					double dy = target.GetY() - current.GetY();
					PointD offset = new PointD(dx, dy);
					while (segment + 3 >= owner.nPoints - 1)
					{
						PointD point = new PointD(owner.pointsX[segment + 1], owner.pointsY[segment + 1]);
						owner.Insert(point, segment + 1);
					}
					Shift(offset, 0, segment + 1);
					owner.Invalidate(segment + 1, segment + 3);
					// A horizontal current segment gives the elbow segment+1's x and segment+3's
					// y, otherwise segment+3's x and segment+1's y. Example: moved (10,20),
					// unmoved (40,60), horizontal: the elbow is (10,60).
					if (Math.Abs(owner.pointsY[segment] - owner.pointsY[segment + 1]) <= 1e-6)
					{
						owner.pointsX[segment + 2] = owner.pointsX[segment + 1];
						owner.pointsY[segment + 2] = owner.pointsY[segment + 3];
					}
					else
					{
						owner.pointsX[segment + 2] = owner.pointsX[segment + 3];
						owner.pointsY[segment + 2] = owner.pointsY[segment + 1];
					}
					owner.Invalidate(segment + 1, segment + 3);
					owner.SimplifyFrom(segment + 2);
				}
			}

			/// <summary>
			/// Mirror of DragStart: moves points from segment to the target origin and rebuilds
			/// point segment-1 between the unmoved point segment-2 and the moved point segment.
			/// Copies are inserted before segment, raising it each time, until segment-2 &gt;= 2,
			/// so neither the elbow nor its unmoved neighbour is a border point or origin.
			/// </summary>
			private void DragEnd(PointD target)
			{
				PointD current = GetPoint();
				if (target != current)
				{
					double dx = target.GetX() - current.GetX();
					double dy = target.GetY() - current.GetY();
					PointD offset = new PointD(dx, dy);
					while (segment - 2 < 2)
					{
						PointD point = new PointD(owner.pointsX[segment], owner.pointsY[segment]);
						owner.Insert(point, segment);
						segment++;
					}
					Shift(offset, segment, owner.nPoints - 1);
					owner.Invalidate(segment - 2, segment);
					if (Math.Abs(owner.pointsY[segment] - owner.pointsY[segment + 1]) <= 1e-6)
					{
						owner.pointsX[segment - 1] = owner.pointsX[segment];
						owner.pointsY[segment - 1] = owner.pointsY[segment - 2];
					}
					else
					{
						owner.pointsX[segment - 1] = owner.pointsX[segment - 2];
						owner.pointsY[segment - 1] = owner.pointsY[segment];
					}
					owner.Invalidate(segment - 2, segment);
					// SimplifyTo removes points before segment only, so segment is lowered by the
					// number removed to stay on the same points.
					int count = owner.nPoints;
					owner.SimplifyTo(segment);
					segment += owner.nPoints - count;
				}
			}

			private bool TryCurrentSegment(PointD current, PointD target, ref double distance)
			{
				bool moved = false;
				if (IsInnerSegment(segment))
				{
					int k = segment;
					moved = TrySegment(k, current, target, ref distance);
				}
				return moved;
			}

			private bool TryPreviousSegment(PointD current, PointD target, ref double distance)
			{
				bool moved = false;
				// Applies only when the position sits at the start of its segment. Zero-length
				// segments in between, such as the pairs OffsetEnds inserts, are skipped so that a
				// segment with length is tried.
				if (fraction <= 1e-6 && segment > 1)
				{
					int k = segment - 1;
					while (IsDegenerate(k) && IsInnerSegment(k - 1))
						k--;
					moved = TrySegment(k, current, target, ref distance);
				}
				return moved;
			}

			private bool TryNextSegment(PointD current, PointD target, ref double distance)
			{
				bool moved = false;
				if (fraction >= 0.999999 && segment < owner.nPoints - 3)
				{
					int k = segment + 1;
					while (IsDegenerate(k) && IsInnerSegment(k + 1))
						k++;
					moved = TrySegment(k, current, target, ref distance);
				}
				return moved;
			}

			/// <summary>
			/// Accepts segment k only if its nearest point beats the best squared distance, so each
			/// accepted step is strictly closer. With neither MovesStart nor MovesEnd, from is k+1
			/// and to is k, so no point moves and only the position moves onto segment k.
			/// MovesStart shifts points 0 to k, and MovesEnd shifts points k+1 to the target
			/// origin.
			/// </summary>
			private bool TrySegment(int k, PointD current, PointD target, ref double distance)
			{
				bool moved = false;
				PointD nearest = owner.NearestPointOnSegment(target, k);
				double d = DistanceSquared(nearest, target);
				if (d < distance)
				{
					PointD offset = new PointD(nearest.GetX() - current.GetX(), nearest.GetY() - current.GetY());
					int from = MovesStart ? 0 : k + 1;
					int to = MovesEnd ? owner.nPoints - 1 : k;
					Shift(offset, from, to);
					SetPosition(nearest, k);
					distance = d;
					moved = true;
				}
				return moved;
			}

			/// <summary>
			/// Moves the horizontal run holding the current segment to the target's y; false when
			/// the segment is not horizontal (to is not past segment) or the move is under 1e-6.
			/// Steps beyond the segment toward an end are taken only while the target's y lies
			/// inside that node's saved box. A run that reaches a border point is clamped into that
			/// box's y range.
			/// </summary>
			private bool TryShiftVertically(PointD current, PointD target, ref double distance)
			{
				bool moved = false;
				if (0 < segment && segment < owner.nPoints - 2)
				{
					double y0 = owner.pointsY[segment];
					double y = target.GetY();
					int from = SpanStartY(segment, target.GetY());
					int to = SpanEndY(segment, target.GetY());
					if (to > segment)
					{
						if (from == 1)
							y = Math.Max(owner.sourcePointBoundsNorthEnd, Math.Min(owner.sourcePointBoundsSouthEnd, y));
						if (to == owner.nPoints - 2)
							y = Math.Max(owner.targetPointBoundsNorthEnd, Math.Min(owner.targetPointBoundsSouthEnd, y));
						if (Math.Abs(y - y0) > 1e-6)
						{
							PointD offset = new PointD(0d, y - y0);
							if (MovesStart)
								from = 0;
							if (MovesEnd)
								to = owner.nPoints - 1;
							Shift(offset, from, to);
							distance = DistanceSquared(target, GetPoint());
							moved = true;
						}
					}
				}
				return moved;
			}

			/// <summary>
			/// Same as TryShiftVertically but in x, for a vertical run.
			/// </summary>
			private bool TryShiftHorizontally(PointD current, PointD target, ref double distance)
			{
				bool moved = false;
				if (0 < segment && segment < owner.nPoints - 2)
				{
					double x0 = owner.pointsX[segment];
					double x = target.GetX();
					int from = SpanStartX(segment, target.GetX());
					int to = SpanEndX(segment, target.GetX());
					if (to > segment)
					{
						if (from == 1)
							x = Math.Max(owner.sourcePointBoundsWestEnd, Math.Min(owner.sourcePointBoundsEastEnd, x));
						if (to == owner.nPoints - 2)
							x = Math.Max(owner.targetPointBoundsWestEnd, Math.Min(owner.targetPointBoundsEastEnd, x));
						if (Math.Abs(x - x0) > 1e-6)
						{
							PointD offset = new PointD(x - x0, 0d);
							if (MovesStart)
								from = 0;
							if (MovesEnd)
								to = owner.nPoints - 1;
							Shift(offset, from, to);
							distance = DistanceSquared(target, GetPoint());
							moved = true;
						}
					}
				}
				return moved;
			}

			/// <summary>
			/// Moves points from..to inclusive and invalidates one extra point on each side,
			/// because the segments into the run change too. An empty range (from &gt; to) moves
			/// nothing but still invalidates the segment between them.
			/// </summary>
			private void Shift(PointD offset, int from, int to)
			{
				owner.Invalidate(from - 1, to + 1);
				for (int i = from; i <= to; i++)
				{
					owner.pointsX[i] += offset.GetX();
					owner.pointsY[i] += offset.GetY();
				}
				owner.Invalidate(from - 1, to + 1);
			}

			/// <summary>
			/// True when the position is within tolerance of either end of its segment; SlideTo
			/// then skips the run shifts.
			/// </summary>
			private bool IsNearVertex
			{
				get {
					if (0 < segment && segment < owner.nPoints - 2)
					{
						PointD point = GetPoint();
						double x = point.GetX();
						double y = point.GetY();
						double x0 = owner.pointsX[segment];
						double y0 = owner.pointsY[segment];
						if ((x0 - x) * (x0 - x) + (y0 - y) * (y0 - y) <= tolerance * tolerance + 1e-6)
							return true;
						double x1 = owner.pointsX[segment + 1];
						double y1 = owner.pointsY[segment + 1];
						if ((x1 - x) * (x1 - x) + (y1 - y) * (y1 - y) <= tolerance * tolerance + 1e-6)
							return true;
					}
					return false;
				}
			}

			private bool IsInnerSegment(int k)
			{
				return 0 < k && k < owner.nPoints - 2;
			}

			/// <summary>
			/// Zero-length inner segment, meaning a squared length of at most 1e-12.
			/// </summary>
			private bool IsDegenerate(int k)
			{
				if (0 < k && k < owner.nPoints - 2)
				{
					double dx = owner.pointsX[k + 1] - owner.pointsX[k];
					double dy = owner.pointsY[k + 1] - owner.pointsY[k];
					return dx * dx + dy * dy <= 1e-12;
				}
				return false;
			}

			/// <summary>
			/// From index 3 or 2 it walks back over those points only, at most down to the source
			/// border point at 1. It steps only while y is inside the source box and the previous
			/// point is at the same level; any other index is returned as it is. Example: index 3,
			/// points 1 to 3 at level 10, y inside the box: returns 1.
			/// </summary>
			private int SpanStartY(int index, double y)
			{
				int k = index;
				double level = owner.pointsY[index];
				for (; k == 2 || k == 3; k--)
				{
					double top = owner.sourcePointBoundsNorthEnd;
					double bottom = owner.sourcePointBoundsSouthEnd;
					if (y < top || bottom < y || !(Math.Abs(owner.pointsY[k - 1] - level) <= 1e-6))
						break;
				}
				return k;
			}

			private int SpanStartX(int index, double x)
			{
				int k = index;
				double level = owner.pointsX[index];
				for (; k == 2 || k == 3; k--)
				{
					double left = owner.sourcePointBoundsWestEnd;
					double right = owner.sourcePointBoundsEastEnd;
					if (x < left || right < x || !(Math.Abs(owner.pointsX[k - 1] - level) <= 1e-6))
						break;
				}
				return k;
			}

			/// <summary>
			/// The first step, past the current segment's own end, has no box check. Further steps
			/// happen only at nPoints-4 and nPoints-3, while y is inside the target box and the
			/// next point is at the same level. Returns index when the current segment is not
			/// level.
			/// </summary>
			private int SpanEndY(int index, double y)
			{
				int k = index;
				double level = owner.pointsY[index];
				for (; k == index || k == owner.nPoints - 4 || k == owner.nPoints - 3; k++)
				{
					double top = owner.targetPointBoundsNorthEnd;
					double bottom = owner.targetPointBoundsSouthEnd;
					if ((y < top || bottom < y) && k != index || !(Math.Abs(owner.pointsY[k + 1] - level) <= 1e-6))
						break;
				}
				return k;
			}

			private int SpanEndX(int index, double x)
			{
				int k = index;
				double level = owner.pointsX[index];
				for (; k == index || k == owner.nPoints - 4 || k == owner.nPoints - 3; k++)
				{
					double left = owner.targetPointBoundsWestEnd;
					double right = owner.targetPointBoundsEastEnd;
					if ((x < left || right < x) && k != index || !(Math.Abs(owner.pointsX[k + 1] - level) <= 1e-6))
						break;
				}
				return k;
			}

			/// <summary>
			/// Records segment k and the point's fraction along it, measured on x when the segment
			/// has x extent, otherwise on y; a zero-length segment gets 0.5. Indices outside the
			/// measured segments are ignored. Example: (0,0)-(10,0) and point (4,0) give 0.4.
			/// </summary>
			private void SetPosition(PointD point, int k)
			{
				if (0 < k && k < owner.nPoints - 2)
				{
					segment = k;
					double x0 = owner.pointsX[k];
					double x1 = owner.pointsX[k + 1];
					double y0 = owner.pointsY[k];
					double y1 = owner.pointsY[k + 1];
					double dx = x1 - x0;
					double dy = y1 - y0;
					if (Math.Abs(dx) > 1e-6)
					{
						fraction = (point.GetX() - x0) / dx;
						return;
					}
					if (Math.Abs(dy) > 1e-6)
					{
						fraction = (point.GetY() - y0) / dy;
						return;
					}
					fraction = 0.5;
				}
			}

			private static double DistanceSquared(PointD p1, PointD p2)
			{
				double dx = p2.GetX() - p1.GetX();
				double dy = p2.GetY() - p1.GetY();
				return dx * dx + dy * dy;
			}
		}
	}
}
