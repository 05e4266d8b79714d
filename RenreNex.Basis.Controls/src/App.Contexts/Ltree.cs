using System;

using App.Core;
using Hosting;

namespace App.Contexts
{
    /// <summary>
	/// Represents the node that joins objects which cannot be split.
	/// </summary>
	public class Connector : TreeNode
	{
		/// <summary>
		/// Creates a data value.
		/// </summary>
        protected internal Connector () : base (NotifyChange.removed) {}

		/// <summary>
		/// Converts the value of this instance to a String.
		/// </summary>
		public override String ToString ()
		{
			// Connectors hold items whose bounds gave no usable split; they carry the node kind
			// the tree walks treat as a pure junction.
			return "Connector";
		}
	}
	
	/// <summary>
	/// Represents the head of the tree.
	/// </summary>
    public class HeadNode : TreeNode
	{
		/// <summary>
		/// Creates a data item.
		/// </summary>
        protected internal HeadNode () : base (NotifyChange.Added)
		{
			// An empty tree: the left link is a thread, and the right link points back to the
			// head, so in-order walks end when they return to the head.
			parentNode = null;
			leftNode = null;
			leftThreadFlag = true;
			rightNode = this;
			rightThreadFlag = false;
		}
		
		/// <summary>
		/// Converts the value of this instance to a String.
		/// </summary>
		public override String ToString ()
		{
			return "Head";
		}
	}

	/// <summary>
	/// Represents the leaf node that holds a spatial object.
	/// </summary>
	public class ItemNode : TreeNode
	{
		protected internal INotifySource storedItem;

		/// <summary>
		/// Gets the spatial object.
		/// </summary>
		public new INotifySource Kind {
			get { return storedItem; }
		}

		/// <summary>
		/// Creates a data item.
		/// </summary>
		protected internal ItemNode (INotifySource item) : base (NotifyChange.added)
		{
			// The item is held here; its bounds are read anew on each test, so a change in bounds
			// only moves the node when Reinsert is called.
			storedItem = item;
		}

		/// <summary>
		/// Converts the value of this instance to a String.
		/// </summary>
		public override String ToString ()
		{
			RectangleD bounds = storedItem.Bounds();
			return "(Depth:" + storedItem.Count().ToString () + ", Bounds:{(" + bounds.GetLeft ().ToString () + "; " + bounds.GetRight ().ToString () + ") x (" + bounds.GetTop ().ToString () + "; " + bounds.GetBottom ().ToString () + ")})";
		}

		/// <summary>
		/// Determines whether the spatial object intersects the bounds.
		/// </summary>
		public bool MatchesRect (RectangleD rect)
		{
			RectangleD bounds = storedItem.Bounds();
			// Same closed-range overlap as in the sorted list: shared edges count as a hit.
			double left = Math.Max (rect.GetLeft (), bounds.GetLeft ());
			if (Math.Min (rect.GetRight (), bounds.GetRight ()) < left)
				return false;
			double top = Math.Max (rect.GetTop (), bounds.GetTop ());
			if (Math.Min (rect.GetBottom (), bounds.GetBottom ()) < top)
				return false;
			IFormatter shape = storedItem as IFormatter;
			if (shape != null && !shape.Intersects (rect))
				return false;
			return true;
		}

		/// <summary>
		/// Determines whether the spatial object contains the point.
		/// </summary>
		public bool MatchesPoint (PointD point)
		{
			RectangleD bounds = storedItem.Bounds();
			// Closed bounds: a point on an edge is inside.
			if (point.GetX () < bounds.GetLeft ())
				return false;
			if (point.GetX () > bounds.GetRight ())
				return false;
			if (point.GetY () < bounds.GetTop ())
				return false;
			if (point.GetY () > bounds.GetBottom ())
				return false;
			IFormatter shape = storedItem as IFormatter;
			if (shape != null && !shape.Intersects (point))
				return false;
			return true;
		}
	}

	/// <summary>
	/// Represents the node that splits the space along an axis.
	/// </summary>
	public class SplitNode : TreeNode
	{
		protected internal SplitInfo splitInfo;

		/// <summary>
		/// Gets the split.
		/// </summary>
		public new SplitInfo Kind {
			get { return splitInfo; }
		}

		/// <summary>
		/// Creates a data item.
		/// </summary>
		protected internal SplitNode (SplitInfo split) : base (NotifyChange.Removed)
		{
			splitInfo = split;
		}

		/// <summary>
		/// Converts the value of this instance to a String.
		/// </summary>
		public override String ToString ()
		{
			return "(" + splitInfo.Axis.ToString () + ":" + splitInfo.Position.ToString () + ")";
		}

		/// <summary>
		/// Chooses the left subtree on insert. Each axis value compares a different edge of the
		/// rectangle against the split position.
		/// </summary>
		public bool IsRectBelow (RectangleD rect)
		{
			switch (splitInfo.Axis) {
			case NotifyScope.Global:
				return rect.GetLeft () <= splitInfo.Position;
			case NotifyScope.Local:
				return rect.GetTop () <= splitInfo.Position;
			case NotifyScope.global:
				return rect.GetRight () <= splitInfo.Position;
			case NotifyScope.local:
				return rect.GetBottom () <= splitInfo.Position;
			default:
				throw new InvalidOperationException ();
			}
		}

		/// <summary>
		/// For points, both values of an axis pair test the same coordinate.
		/// </summary>
		public bool IsPointBelow (PointD point)
		{
			switch (splitInfo.Axis) {
			case NotifyScope.Global:
			case NotifyScope.global:
				return point.GetX () <= splitInfo.Position;
			case NotifyScope.Local:
			case NotifyScope.local:
				return point.GetY () <= splitInfo.Position;
			default:
				throw new InvalidOperationException ();
			}
		}

		/// <summary>
		/// For the first value of each axis pair this is always false, so the left subtree is never
		/// pruned for those axes.
		/// </summary>
		public bool IsRectAbove (RectangleD rect)
		{
			switch (splitInfo.Axis) {
			case NotifyScope.Global:
				return false;
			case NotifyScope.global:
				return rect.GetLeft () > splitInfo.Position;
			case NotifyScope.Local:
				return false;
			case NotifyScope.local:
				return rect.GetTop () > splitInfo.Position;
			default:
				throw new InvalidOperationException ();
			}
		}

		public bool IsPointAbove (PointD point)
		{
			switch (splitInfo.Axis) {
			case NotifyScope.Global:
				return false;
			case NotifyScope.global:
				return point.GetX () > splitInfo.Position;
			case NotifyScope.Local:
				return false;
			case NotifyScope.local:
				return point.GetY () > splitInfo.Position;
			default:
				throw new InvalidOperationException ();
			}
		}

		/// <summary>
		/// True when the whole rectangle lies at or before the split on the first value of a pair,
		/// so the walk may skip the right subtree; the second value never allows a skip.
		/// </summary>
		public bool IsRectBelowOnSplit (RectangleD rect)
		{
			switch (splitInfo.Axis) {
			case NotifyScope.Global:
				return rect.GetRight () <= splitInfo.Position;
			case NotifyScope.global:
				return false;
			case NotifyScope.Local:
				return rect.GetBottom () <= splitInfo.Position;
			case NotifyScope.local:
				return false;
			default:
				throw new InvalidOperationException ();
			}
		}

		public bool IsPointBelowOnSplit (PointD point)
		{
			switch (splitInfo.Axis) {
			case NotifyScope.Global:
				return point.GetX () <= splitInfo.Position;
			case NotifyScope.global:
				return false;
			case NotifyScope.Local:
				return point.GetY () <= splitInfo.Position;
			case NotifyScope.local:
				return false;
			default:
				throw new InvalidOperationException ();
			}
		}
	}
}

namespace Hosting
{
	/// <summary>
	/// Represents the node of a threaded binary tree.
	/// </summary>
	public abstract class TreeNode
	{
		private NotifyChange kind;
		protected TreeNode parentNode;
		protected TreeNode leftNode;
		protected TreeNode rightNode;
		protected bool leftThreadFlag;
		protected bool rightThreadFlag;

		protected TreeNode (NotifyChange kind)
		{
			this.kind = kind;
		}

		/// <summary>
		/// Gets the kind of the node.
		/// </summary>
		public NotifyChange Kind {
			get { return kind; }
		}

		/// <summary>
		/// Gets the parent node.
		/// </summary>
		public TreeNode Parent {
			get { return parentNode; }
		}

		/// <summary>
		/// Gets the left child or thread.
		/// </summary>
		public TreeNode Left {
			get { return leftNode; }
		}

		/// <summary>
		/// Gets the right child or thread.
		/// </summary>
		public TreeNode Right {
			get { return rightNode; }
		}

		/// <summary>
		/// Gets a flag indicating whether the left link is a thread.
		/// </summary>
		public bool IsLeftThreaded {
			get { return leftThreadFlag; }
		}

		/// <summary>
		/// Gets a flag indicating whether the right link is a thread.
		/// </summary>
		public bool IsRightThreaded {
			get { return rightThreadFlag; }
		}

		/// <summary>
		/// Attaches the leaf as the left or right child.
		/// </summary>
		public TreeNode AttachChild (TreeNode child, bool right)
		{
			// Only a fresh leaf may be attached: a node that still has links would lose its
			// subtree.
			if (child.leftNode != null || child.rightNode != null)
				throw new InvalidOperationException ();
			if (right) {
				if (rightThreadFlag) {
					child.parentNode = this;
					// The child takes over the parent's right thread, so the in-order successor
					// stays the same after the attach.
					child.rightNode = rightNode;
					child.rightThreadFlag = rightThreadFlag;
					child.leftNode = null;
					child.leftThreadFlag = true;
					rightNode = child;
					rightThreadFlag = false;
				} else
					throw new InvalidOperationException ();
			} else if (leftThreadFlag) {
				child.parentNode = this;
				// A new left child's successor is its parent, so its right link is a thread to the
				// parent.
				child.rightNode = this;
				child.rightThreadFlag = true;
				child.leftNode = null;
				child.leftThreadFlag = true;
				leftNode = child;
				leftThreadFlag = false;
			} else
				throw new InvalidOperationException ();
			return child;
		}

		/// <summary>
		/// Detaches the left or right child that has at most one child of its own.
		/// </summary>
		public TreeNode DetachChild (bool right)
		{
			// There is no child where the link is a thread, so the call throws.
			if (right && rightThreadFlag || !right && leftThreadFlag)
				throw new InvalidOperationException ();
			TreeNode child = right ? rightNode : leftNode;
			if (right) {
				// A child with no left subtree is replaced by its right link, whether that is a
				// subtree or a thread.
				if (child.leftThreadFlag) {
					rightNode = child.rightNode;
					rightThreadFlag = child.rightThreadFlag;
					if (!rightThreadFlag)
						rightNode.parentNode = this;
				} else if (child.rightThreadFlag) {
					// With only a left subtree, the rightmost node of that subtree took the child
					// as its successor, so it must be rethreaded to the child's own successor.
					TreeNode first = child.leftNode;
					TreeNode last = first;
					while (!last.rightThreadFlag)
						last = last.rightNode;
					rightNode = first;
					rightThreadFlag = false;
					first.parentNode = this;
					last.rightNode = child.rightNode;
				} else
					throw new InvalidOperationException ();
			} else if (child.leftThreadFlag) {
				// Right-threaded with no left subtree means a leaf, so the parent's left link
				// becomes a thread.
				leftNode = child.rightThreadFlag ? null : child.rightNode;
				leftThreadFlag = child.rightThreadFlag;
				if (!leftThreadFlag)
					leftNode.parentNode = this;
			} else if (child.rightThreadFlag) {
				TreeNode first = child.leftNode;
				TreeNode last = first;
				while (!last.rightThreadFlag)
					last = last.rightNode;
				leftNode = first;
				leftThreadFlag = false;
				first.parentNode = this;
				last.rightNode = child.rightNode;
			} else
				throw new InvalidOperationException ();
			// Links are cleared so that AttachChild accepts the node again; Reinsert depends on
			// this.
			child.leftNode = child.rightNode = null;
			child.leftThreadFlag = child.rightThreadFlag = false;
			return child;
		}

		/// <summary>
		/// Detaches this node from its parent.
		/// </summary>
		public TreeNode DetachFromParent ()
		{
			// Throws on the head or on any node without a parent.
			bool right = parentNode.rightNode == this;
			return parentNode.DetachChild (right);
		}
	}

	/// <summary>
	/// Represents the axis and position of a split.
	/// </summary>
	public struct SplitInfo
	{
		private NotifyScope axis;
		private int position;

		/// <summary>
		/// Gets the axis.
		/// </summary>
		public NotifyScope Axis {
			get { return axis; }
		}

		/// <summary>
		/// Gets the position.
		/// </summary>
		public int Position {
			get { return position; }
		}

		/// <summary>
		/// Computes the split along the edge on which the bounds differ most.
		/// </summary>
		public static SplitInfo ComputeSplit (RectangleD first, RectangleD second)
		{
			double minLeft = Math.Min (first.GetLeft (), second.GetLeft ());
			double maxLeft = Math.Max (first.GetLeft (), second.GetLeft ());
			NotifyScope bestAxis = NotifyScope.Global;
			// The edge whose two values differ most wins. Left 0 and 10, right 20 and 60: the
			// right edges differ by 40, so the split is at 40 on that axis.
			double extent = maxLeft - minLeft;
			double middle = (maxLeft + minLeft) / 2d;
			double minRight = Math.Min (first.GetRight (), second.GetRight ());
			double maxRight = Math.Max (first.GetRight (), second.GetRight ());
			if (maxRight - minRight > extent) {
				bestAxis = NotifyScope.global;
				extent = maxRight - minRight;
				middle = (maxRight + minRight) / 2d;
			}
			double minTop = Math.Min (first.GetTop (), second.GetTop ());
			double maxTop = Math.Max (first.GetTop (), second.GetTop ());
			if (maxTop - minTop > extent) {
				bestAxis = NotifyScope.Local;
				extent = maxTop - minTop;
				middle = (maxTop + minTop) / 2d;
			}
			double minBottom = Math.Min (first.GetBottom (), second.GetBottom ());
			double maxBottom = Math.Max (first.GetBottom (), second.GetBottom ());
			if (maxBottom - minBottom > extent) {
				bestAxis = NotifyScope.local;
				extent = maxBottom - minBottom;
				middle = (maxBottom + minBottom) / 2d;
			}
			SplitInfo result = new SplitInfo ();
			// Differences of 2 or less give the value that marks no usable split, so nearly equal
			// bounds are joined under a connector.
			result.axis = extent > 2d ? bestAxis : NotifyScope.Shared;
			// Truncates toward zero, so a middle of 40.5 gives 40 and -0.5 gives 0.
			result.position = (int)middle;
			return result;
		}
	}
}
